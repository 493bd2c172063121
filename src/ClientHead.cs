/*
 * Defines the fixed 6-byte header that precedes each protocol packet and converts it to and from
 * bytes through the synevan writer and reader, always in the field order msgLength, appid, cmdid,
 * version, checkCode.
 */
using synevan;

/// <summary>
/// 与服务器通信协议数据头
/// </summary>
public struct ClientHead
{
    /// <summary>
    /// 整个数据包的长度 包括消息头和消息体
    /// </summary>
    public short msgLength;

    /// <summary>
    /// 这里遵照1-10的规则来区分系统(玩家、斗地主、武将)
    /// </summary>
    public byte appid;

    /// <summary>
    /// 消息类型。 应用之间的数据传送方式
    /// </summary>
    public byte cmdid;

    /// <summary>
    /// 版本号
    /// </summary>
    public byte version;

    /// <summary>
    /// 编码信息
    /// </summary>
    public byte checkCode;
    /// <summary>
    /// Six bytes: two for the short msgLength plus four single-byte fields; MessageCodec waits for
    /// this many buffered bytes before it parses a header.
    /// </summary>
    public static int HeadLength { get { return 6; } }

    /// <summary>
    /// 转换成字节数组
    /// </summary>
    /// <returns></returns>
    public byte[] ConvertToByte()
    {
        byte[] bytes = new byte[HeadLength];
        WriteBytes(bytes);
        return bytes;
    }

    /// <summary>
    /// Writes the header through a writer attached to the caller's array, which must hold at least
    /// HeadLength bytes.
    /// </summary>
    public void WriteBytes(byte[] result)
    {
        NetBufferWriter writer = new NetBufferWriter(null);
        writer.Attach(result, 0);
        writer.WriteShort(msgLength);
        writer.WriteByte(appid);
        writer.WriteByte(cmdid);
        writer.WriteByte(version);
        writer.WriteByte(checkCode);
    }

    /// <summary>
    /// Reads the fields in the same order WriteBytes writes them, so the two stay symmetric; only
    /// the first six bytes of source are consumed.
    /// </summary>
    public static ClientHead ConvertFromByte(byte[] source)
    {
        ClientHead head = new ClientHead();
        NetBufferReader reader = new NetBufferReader(null);
        reader.Attach(source, source.Length);
        head.msgLength = reader.ReadShort();
        head.appid = reader.ReadByte();
        head.cmdid = reader.ReadByte();
        head.version = reader.ReadByte();
        head.checkCode = reader.ReadByte();
        return head;
    }
}
