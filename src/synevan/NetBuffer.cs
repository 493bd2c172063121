/*
 * Growable byte buffer for network data that stores numbers in big-endian order and strings as a
 * 2-byte length plus UTF-8. Data occupies [0, Length). Every write goes through PrepareWrite,
 * which grows the array via AdjustCapacity, zero-fills any gap between Length and the write start,
 * and extends Length. Every read is bounds-checked by CheckRead and advances Position. WriteNumber
 * and ReadNumber reverse BitConverter's bytes on little-endian hosts, and Arrangement moves unread
 * data to the front so the same buffer can keep taking in bytes.
 */
using System;
using System.Text;

namespace synevan
{
    /// <summary>
    /// 网络数据缓冲。数据占 [0, Length)；读从 Position 开始并向后移动；
    /// 写默认(position 为 -1)追加在 Length 处，给出 position 时写在该处，都不移动 Position。
    /// 所以写完的缓冲不用回退就能从头读(SendMessage、收到的消息体都是这样用的)。
    /// 数字一律按网络字节序(大端)存放，两端一致。
    /// </summary>
    public class NetBuffer
    {
        /// <summary>
        /// Growth floor: an empty buffer grows to at least 16 bytes on its first write.
        /// </summary>
        private const int MIN_CAPACITY = 16;

        protected byte[] m_buffer;
        protected int m_position;
        protected int m_length;

        /// <summary>
        /// 包住一个已有数组，整个数组都是数据；null 得到空缓冲
        /// </summary>
        public NetBuffer(byte[] buff)
        {
            if (buff == null)
            {
                m_buffer = new byte[0];
                m_length = 0;
            }
            else
            {
                // The caller's array is kept, not copied, so writes that fit change it; a write
                // that needs more room moves the data to a new array.
                m_buffer = buff;
                m_length = buff.Length;
            }
            m_position = 0;
        }

        /// <summary>
        /// 空缓冲，预留 capacity 字节
        /// </summary>
        public NetBuffer(int capacity)
        {
            // A negative capacity becomes 0, and the first write grows it.
            m_buffer = new byte[capacity < 0 ? 0 : capacity];
            m_length = 0;
            m_position = 0;
        }

        public int Capacity
        {
            get { return m_buffer.Length; }
        }

        /// <summary>
        /// 读位置
        /// </summary>
        public int Position
        {
            get { return m_position; }
            // Not checked here; a bad value makes the next read throw in CheckRead.
            set { m_position = value; }
        }

        /// <summary>
        /// 数据长度
        /// </summary>
        public int Length
        {
            get { return m_length; }
        }

        /// <summary>
        /// 还没读的字节数
        /// </summary>
        public int BytesAvailable
        {
            get { return m_length - m_position; }
        }

        /// <summary>
        /// 倒转数组(就地)并返回它，用来在本机字节序和网络字节序之间转换
        /// </summary>
        public static byte[] ReverseOrder(byte[] source)
        {
            // Reverses the given array itself, which is why the number helpers only pass arrays
            // they have just made.
            Array.Reverse(source);
            return source;
        }

        /// <summary>
        /// 字符串按 UTF-8 编码后的字节数
        /// </summary>
        public static int GetUTF8Length(string str)
        {
            // null and "" both count as 0 bytes, the same as WriteUTF8 writes for them.
            if (string.IsNullOrEmpty(str))
            {
                return 0;
            }
            return Encoding.UTF8.GetByteCount(str);
        }

        /// <summary>
        /// 改用 buffer 做存储(不复制)：前 length 字节算作数据，读位置回到 0。
        /// 写头用 Attach(arr, 0) 再依次写；读头用 Attach(arr, arr.Length) 再依次读。
        /// </summary>
        public void Attach(byte[] buffer, int length)
        {
            m_buffer = buffer != null ? buffer : new byte[0];
            // Clamped to [0, buffer.Length]: Attach(arr, 100) on a 40-byte array gives Length 40,
            // and a negative length gives 0.
            m_length = Math.Max(0, Math.Min(length, m_buffer.Length));
            m_position = 0;
        }

        public void Clear()
        {
            // Old bytes stay in the array but fall outside [0, Length); PrepareWrite and AddLength
            // zero any gap before it is counted as data again.
            m_position = 0;
            m_length = 0;
        }

        /// <summary>
        /// 保证容量至少 needLength，不够时扩大(至少翻倍)并保留已有数据
        /// </summary>
        public void AdjustCapacity(int needLength)
        {
            if (needLength <= m_buffer.Length)
            {
                return;
            }
            // Example: capacity 16 with need 17 gives max(17, 32, 16) = 32, and an empty array
            // needing 4 gets 16.
            int capacity = Math.Max(Math.Max(needLength, m_buffer.Length * 2), MIN_CAPACITY);
            byte[] newBuffer = new byte[capacity];
            // Only [0, Length) is copied, because that range holds all of the data.
            Array.Copy(m_buffer, 0, newBuffer, 0, m_length);
            m_buffer = newBuffer;
        }

        /// <summary>
        /// 数据 [0, Length) 的拷贝
        /// </summary>
        public byte[] GetBytes()
        {
            byte[] bytes = new byte[m_length];
            Array.Copy(m_buffer, 0, bytes, 0, m_length);
            return bytes;
        }

        public void SetPositionToLength()
        {
            m_position = m_length;
        }

        /// <summary>
        /// 整理：丢掉已读部分，没读的数据移到开头，读位置归零；
        /// minLength 大于 0 时再保证后面至少空出 minLength 字节
        /// </summary>
        public void Arrangement(int minLength)
        {
            int remain = BytesAvailable;
            if (remain > 0 && m_position > 0)
            {
                // Array.Copy treats an overlapping source and destination as if it copied through
                // a temporary, so shifting left in place is correct.
                Array.Copy(m_buffer, m_position, m_buffer, 0, remain);
            }
            // Example: Length 10 and Position 7 move 3 bytes to index 0, giving Length 3 and
            // Position 0; with Position at or past Length, everything is dropped.
            m_length = remain > 0 ? remain : 0;
            m_position = 0;
            if (minLength > 0)
            {
                // Measured from the new Length, so minLength is free space after the kept data.
                AdjustCapacity(m_length + minLength);
            }
        }

        /// <summary>
        /// 把 bytes 从 offset 起的 length 字节追加到末尾；length 为 0 表示到数组末尾。返回追加的字节数
        /// </summary>
        public int AddBytes(byte[] bytes, int offset, int length)
        {
            if (length == 0)
            {
                // Only an exact 0 means "to the end": offset 2 on a 10-byte array appends 8 bytes.
                length = bytes.Length - offset;
            }
            return WriteBytes(bytes, offset, length, -1);
        }

        /// <summary>
        /// 把另一个缓冲的全部数据追加到末尾。返回追加的字节数
        /// </summary>
        public int AddBuffer(NetBuffer buffer)
        {
            // Takes the other buffer's whole [0, Length), whatever its Position.
            return WriteBytes(buffer.m_buffer, 0, buffer.m_length, -1);
        }

        /// <summary>
        /// 把从 position(-1 为末尾)起的 length 字节算进数据，不够的部分补 0
        /// </summary>
        public void AddLength(int length, int position)
        {
            int start = position < 0 ? m_length : position;
            int end = start + length;
            // If the range already lies inside the data, nothing happens and existing bytes are
            // not cleared.
            if (end > m_length)
            {
                AdjustCapacity(end);
                // Clearing from the old Length zeroes both any gap before start and the new range.
                Array.Clear(m_buffer, m_length, end - m_length);
                m_length = end;
            }
        }

        /// <summary>
        /// 写入前准备：position 为 -1 时写在末尾；返回真正的写入位置，并把数据长度延到写完处
        /// </summary>
        private int PrepareWrite(int count, int position)
        {
            int start = position < 0 ? m_length : position;
            int end = start + count;
            AdjustCapacity(end);
            // Example: Length 4, position 8 and count 2 zero bytes 4..7 and make Length 10.
            if (start > m_length)
            {
                Array.Clear(m_buffer, m_length, start - m_length);
            }
            // A write inside the data keeps Length, so a field can be patched at a fixed position
            // after the rest is written.
            if (end > m_length)
            {
                m_length = end;
            }
            return start;
        }

        private int WriteNumber(byte[] bytes, int position)
        {
            if (BitConverter.IsLittleEndian)
            {
                // BitConverter gives host order, and reversing on little-endian hosts gives
                // big-endian, so WriteInt(1) stores 00 00 00 01.
                ReverseOrder(bytes);
            }
            return WriteBytes(bytes, 0, bytes.Length, position);
        }

        public int WriteByte(byte value, int position = -1)
        {
            int start = PrepareWrite(1, position);
            m_buffer[start] = value;
            return 1;
        }

        public int WriteShort(short value, int position = -1)
        {
            return WriteNumber(BitConverter.GetBytes(value), position);
        }

        public int WriteInt(int value, int position = -1)
        {
            return WriteNumber(BitConverter.GetBytes(value), position);
        }

        public int WriteUShort(ushort value, int position = -1)
        {
            return WriteNumber(BitConverter.GetBytes(value), position);
        }

        public int WriteUInt(uint value, int position = -1)
        {
            return WriteNumber(BitConverter.GetBytes(value), position);
        }

        public int WriteDouble(double value, int position = -1)
        {
            return WriteNumber(BitConverter.GetBytes(value), position);
        }

        public int WriteFloat(float value, int position = -1)
        {
            return WriteNumber(BitConverter.GetBytes(value), position);
        }

        public void WriteLong(long value, int position = -1)
        {
            WriteNumber(BitConverter.GetBytes(value), position);
        }

        public void WriteULong(ulong value, int position = -1)
        {
            WriteNumber(BitConverter.GetBytes(value), position);
        }

        /// <summary>
        /// 整个数组写在 position(-1 为末尾)。返回写入的字节数
        /// </summary>
        public int WriteBytes(byte[] bytes, int position)
        {
            return WriteBytes(bytes, 0, bytes.Length, position);
        }

        /// <summary>
        /// bytes 从 offset 起的 length 字节写在 position(-1 为末尾)。返回写入的字节数
        /// </summary>
        public int WriteBytes(byte[] bytes, int offset, int length, int position = -1)
        {
            // Checked before PrepareWrite, so a bad range throws with Length and capacity
            // unchanged.
            if (offset < 0 || length < 0 || offset + length > bytes.Length)
            {
                throw new ArgumentOutOfRangeException("length", string.Format("offset:{0} length:{1} source length:{2}", offset, length, bytes.Length));
            }
            int start = PrepareWrite(length, position);
            Array.Copy(bytes, offset, m_buffer, start, length);
            return length;
        }

        /// <summary>
        /// 字符串：2 字节无符号长度(UTF-8 字节数) + UTF-8 字节。返回写入的字节数
        /// </summary>
        public int WriteUTF8(string str, int position = -1)
        {
            byte[] bytes = string.IsNullOrEmpty(str) ? new byte[0] : Encoding.UTF8.GetBytes(str);
            // The prefix is a ushort, so more than 65535 UTF-8 bytes cannot be framed.
            if (bytes.Length > ushort.MaxValue)
            {
                throw new ArgumentOutOfRangeException("str", "utf8 string too long:" + bytes.Length);
            }
            // Resolved once so the body lands right after the prefix, whether appending or writing
            // at a given position: "ab" gives 00 02 61 62 and returns 4, and an empty string gives
            // 00 00 and returns 2.
            int start = position < 0 ? m_length : position;
            WriteUShort((ushort)bytes.Length, start);
            WriteBytes(bytes, 0, bytes.Length, start + 2);
            return bytes.Length + 2;
        }

        /// <summary>
        /// 读位置后移 count 字节，返回新的读位置
        /// </summary>
        public int Skip(int count)
        {
            CheckRead(count);
            m_position += count;
            return m_position;
        }

        private void CheckRead(int count)
        {
            // Throws before Position moves, so a failed read leaves the buffer as it was.
            if (count < 0 || m_position < 0 || m_position + count > m_length)
            {
                throw new IndexOutOfRangeException(string.Format("read {0} bytes at position:{1} length:{2}", count, m_position, m_length));
            }
        }

        public byte[] ReadBytes(int length)
        {
            byte[] bytes = new byte[length];
            ReadBytes(bytes, 0, length);
            return bytes;
        }

        /// <summary>
        /// 读 length 字节放进 buffer 的 start 处
        /// </summary>
        public void ReadBytes(byte[] buffer, int start, int length)
        {
            CheckRead(length);
            Array.Copy(m_buffer, m_position, buffer, start, length);
            m_position += length;
        }

        private byte[] ReadNumber(int size)
        {
            byte[] bytes = ReadBytes(size);
            // Back to host order: the four bytes 00 00 00 01 read by ReadInt give 1.
            if (BitConverter.IsLittleEndian)
            {
                ReverseOrder(bytes);
            }
            return bytes;
        }

        public bool ReadBool()
        {
            // Any nonzero byte is true.
            return ReadByte() != 0;
        }

        public byte ReadByte()
        {
            CheckRead(1);
            return m_buffer[m_position++];
        }

        public byte ReadUint8()
        {
            return ReadByte();
        }

        public sbyte ReadInt8()
        {
            // The same bits read as signed: 0xFF gives -1.
            return (sbyte)ReadByte();
        }

        public double ReadDouble()
        {
            return BitConverter.ToDouble(ReadNumber(8), 0);
        }

        public float ReadFloat()
        {
            return BitConverter.ToSingle(ReadNumber(4), 0);
        }

        public int ReadInt()
        {
            return BitConverter.ToInt32(ReadNumber(4), 0);
        }

        public uint ReadUInt()
        {
            return BitConverter.ToUInt32(ReadNumber(4), 0);
        }

        public long ReadLong()
        {
            return BitConverter.ToInt64(ReadNumber(8), 0);
        }

        public ulong ReadULong()
        {
            return BitConverter.ToUInt64(ReadNumber(8), 0);
        }

        public short ReadShort()
        {
            return BitConverter.ToInt16(ReadNumber(2), 0);
        }

        public ushort ReadUShort()
        {
            return BitConverter.ToUInt16(ReadNumber(2), 0);
        }

        /// <summary>
        /// 读 WriteUTF8 写的字符串
        /// </summary>
        public string ReadUTF8()
        {
            int length = ReadUShort();
            // The 2-byte prefix has already been consumed when this check throws on a short body.
            CheckRead(length);
            // Decoded directly from the internal array without an extra copy.
            string str = Encoding.UTF8.GetString(m_buffer, m_position, length);
            m_position += length;
            return str;
        }
    }
}
