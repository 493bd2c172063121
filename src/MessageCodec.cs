/*
 * Reassembles framed packets from a TCP byte stream. Callers append received bytes with AddBuffer,
 * then call GetMsg, which reads the length from the header and waits until the whole packet is
 * buffered. It then transforms the body, copies it out and moves any trailing bytes to the front
 * of a fresh buffer. Each GetMsg call extracts at most one packet, so a read that holds several
 * packets needs repeated calls until GetMsg returns false.
 */
using System;
using UnityEngine;
using synevan;

public struct MessageData
{
    public ClientHead head;  //消息的头部
    public uint cmdid;     //消息的ID
    public NetBuffer body;   //消息的包体
}

public class MessageCodec
{
    private static int MIN_BUFF_LENGTH = 1024 * 2;
    private byte[] m_buff;   //存放网络收到数据的BUFF

    /// <summary>
    /// Count of buffered bytes, and also the index where AddBuffer writes next.
    /// </summary>
    private int m_curPosition;    //以接收到的数据的长度

    /// <summary>
    /// Total length of the packet being assembled, taken from its header; zero means the header has
    /// not been read yet.
    /// </summary>
    private int m_netBuffLength;  //期望收到数据的长度
    public int id;
    public MessageCodec()
    {
        m_buff = new byte[MIN_BUFF_LENGTH];
    }

    public void AddBuffer(byte[] data, int length)
    {
        // The buffer grows to exactly the needed size, and only when the new bytes do not fit
        // after the existing ones.
        if (length > m_buff.Length - m_curPosition)
        {
            byte[] newbytes = new byte[m_curPosition + length];
            Array.Copy(m_buff, 0, newbytes, 0, m_curPosition);
            Array.Copy(data, 0, newbytes, m_curPosition, length);
            m_buff = newbytes;
            newbytes = null;
        }
        else
        {
            Array.Copy(data, 0, m_buff, m_curPosition, length);
        }
        m_curPosition += length;
    }

    public void UpdateNetBuffLength()
    {
        if (m_netBuffLength <= 0 && m_curPosition >= ClientHead.HeadLength)
        {
            ClientHead headTemp = ClientHead.ConvertFromByte(m_buff);
            // A length below six cannot even cover the header, so the buffered stream is dropped
            // and the error is thrown; msgLength is a short, so negative values also land here.
            if (headTemp.msgLength < ClientHead.HeadLength)
            {
                Reset();
                throw new FormatException(string.Format("invalid message length:{0} socketID:{1}", headTemp.msgLength, id));
            }
            m_netBuffLength = headTemp.msgLength;
        }
    }

    public bool GetMsg(out MessageData msg)
    {
        if (m_netBuffLength <= 0)
        {
            UpdateNetBuffLength();
        }
        msg = new MessageData();
        if (m_netBuffLength > 0 && m_curPosition >= m_netBuffLength)
        {
            int bodyLength = m_netBuffLength - ClientHead.HeadLength;
            msg.head = ClientHead.ConvertFromByte(m_buff);
            msg.cmdid = msg.head.cmdid;
            msg.body = new NetBuffer(bodyLength);
            if (Global.TCPLOGOPEN)
            {
                Debug.Log(string.Format("s--------------------------->c: cmdid:0x{0:X} curPosition:{1} netBuffLen:{2} socketID:{3} buff:{4} ", msg.cmdid, m_curPosition,m_netBuffLength,id,ByteTool.BytesToHexStr(m_buff,0,m_netBuffLength)));
            }                       
            // Runs before the body is copied, so the NetBuffer receives the transformed bytes; the
            // header's checkCode is passed in for it.
            BufferEncrypt.CrevasseBuffer(m_buff, ClientHead.HeadLength, m_netBuffLength, msg.head.checkCode, BufferEncrypt.recvMap);
            msg.body.WriteBytes(m_buff, ClientHead.HeadLength, bodyLength);
            m_curPosition -= m_netBuffLength;
            // Leftover bytes belong to the next packet: with 30 bytes buffered and a 20-byte
            // packet, 10 bytes move to a new 2048-byte array and m_curPosition becomes 10.
            byte[] newbytes = new byte[m_curPosition < MIN_BUFF_LENGTH ? MIN_BUFF_LENGTH : m_curPosition];

            Array.Copy(m_buff, m_netBuffLength, newbytes, 0, m_curPosition);
            m_buff = newbytes;
            m_netBuffLength = 0;
            return true;
        }
        else
        {
            return false;
        }
    }

    public void Reset()
    {
        m_curPosition = 0;
        m_netBuffLength = 0;
    }
}
