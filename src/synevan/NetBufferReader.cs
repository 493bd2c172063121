namespace synevan
{
    /// <summary>
    /// 读数据用的缓冲(ClientHead 读消息头时用)，读写规则同 NetBuffer
    /// </summary>
    public class NetBufferReader : NetBuffer
    {
        public NetBufferReader(byte[] buff = null) : base(buff)
        {
        }
    }
}
