/*
 * Encodes message bytes in place by passing each one through a 256-entry substitution table, and
 * guards them with an 8-bit sum of the plaintext. The static constructor builds sendMap as a fixed
 * permutation and recvMap as its inverse. EncryptBuffer with sendMap followed by CrevasseBuffer
 * with recvMap therefore restores the original bytes and yields the same check code.
 */
using System;

namespace synevan
{
    /// <summary>
    /// 消息体编码：逐字节查表替换。发送方用 sendMap 编码，接收方用 recvMap(sendMap 的逆表)还原，
    /// 客户端和服务器两端一样。校验码是明文各字节之和的低 8 位，放在消息头的 checkCode 里。
    /// </summary>
    public static class BufferEncrypt
    {
        public static readonly byte[] sendMap;
        public static readonly byte[] recvMap;

        static BufferEncrypt()
        {
            // 固定的 0..255 置换：用固定种子的线性同余序列洗牌，每次运行都一样
            sendMap = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                sendMap[i] = (byte)i;
            }
            uint seed = 0x5EED1234;
            for (int i = 255; i > 0; i--)
            {
                seed = seed * 1103515245 + 12345;
                // j stays in [0, i], so each step swaps within the table and the result is a
                // permutation of 0..255.
                int j = (int)((seed >> 16) % (uint)(i + 1));
                byte t = sendMap[i];
                sendMap[i] = sendMap[j];
                sendMap[j] = t;
            }
            recvMap = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                recvMap[sendMap[i]] = (byte)i;
            }
        }

        /// <summary>
        /// 就地编码 buffer[offset, offset + length)，返回明文的校验码
        /// </summary>
        public static int EncryptBuffer(byte[] buffer, int offset, int length, byte[] map)
        {
            byte checkCode = 0;
            for (int i = offset; i < offset + length; i++)
            {
                // Summed before substitution, in byte arithmetic that wraps: bytes 200 and 100
                // give 44.
                checkCode += buffer[i];
                buffer[i] = map[buffer[i]];
            }
            return checkCode;
        }

        /// <summary>
        /// 就地还原 buffer[offset, end)(end 是结束下标：MessageCodec 传的是消息头起算的整包长度)，
        /// 还原后的校验码与 checkCode 不符时抛 FormatException，这条消息不能用
        /// </summary>
        public static void CrevasseBuffer(byte[] buffer, int offset, int end, byte checkCode, byte[] map)
        {
            byte code = 0;
            for (int i = offset; i < end; i++)
            {
                // Mapped back first, so the sum covers the plaintext just as in EncryptBuffer.
                buffer[i] = map[buffer[i]];
                code += buffer[i];
            }
            if (code != checkCode)
            {
                throw new FormatException(string.Format("check code mismatch: head:{0} body:{1}", checkCode, code));
            }
        }
    }
}
