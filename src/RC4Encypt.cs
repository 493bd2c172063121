/*
 * Implements RC4: GenKey runs the key schedule into a 256-byte permutation, and Encypt XORs a
 * buffer range with the keystream generated from it. Encypt works on a copy of the scheduled
 * state, so every call restarts the keystream from the beginning, and applying it twice restores
 * the data.
 */
using System;
using System.Text;

class RC4Encypt
{
    private byte[] m_keystream;
    private string m_key;
    public RC4Encypt()
    {
    }

    /// <summary>
    /// end is exclusive: start 0 with end buffer.Length covers the whole array.
    /// </summary>
    public void Encypt(byte[] buffer, int start, int end)
    {
        int x = 0, y = 0, t;
        byte[] keystream = CopyOf(m_keystream, m_keystream.Length);
        for (int index = start; index < end; index++)
        {
            x = (x + 1) & 0xff;
            y = ((keystream[x] & 0xff) + y)&0xff;

            byte temp = keystream[x];
            keystream[x] = keystream[y];
            keystream[y] = temp;

            t = ((keystream[x] & 0xff) + (keystream[y] & 0xff))&0xff;

            buffer[index] = (byte)(buffer[index] ^ keystream[t]);
        }
    }

    public byte[] GenKey(string key)
    {
        // The schedule is rebuilt only on the first call or when the key changes; a null key is
        // treated as empty.
        if (m_keystream == null || m_key != key)
        {
            m_key = key;
            byte[] _key = Encoding.UTF8.GetBytes(key == null ? string.Empty : key);
            m_keystream = new byte[256];
            for (int i = 0; i < 256; i++)
            {
                m_keystream[i] = (byte)i;
            }
            int x = 0, y = 0;
            if (_key == null || _key.Length == 0)
            {
                return null;
            }
            for (int i = 0; i < 256; i++)
            {
                y = ((_key[x] & 0xff) + (m_keystream[i] & 0xff) + y) & 0xff;
                byte temp = m_keystream[i];
                m_keystream[i] = m_keystream[y];
                m_keystream[y] = temp;

                // x cycles through the key bytes, so a key shorter than 256 bytes repeats across
                // the schedule.
                x = (x + 1) % _key.Length;

            }
        }
        return CopyOf(m_keystream, m_keystream.Length);
    }


    public byte[] CopyOf(byte[] src, int length)
    {
        byte[] rst = new byte[length];
        Buffer.BlockCopy(src, 0, rst, 0, length < src.Length ? length : src.Length);
        return rst;
    }
}
