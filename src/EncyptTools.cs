/*
 * Applies RC4 in place to a whole buffer and caches one key-scheduled RC4Encypt per key string, so
 * each distinct key is scheduled only once; since RC4 XORs a keystream, the same call both
 * encrypts and decrypts.
 */
using System.Collections.Generic;

class EncyptTools
{
    static Dictionary<string, RC4Encypt> m_mapkey;

    /// <summary>
    /// RC4加密
    /// </summary>
    /// <param name="key">秘钥kay</param>
    /// <param name="buffer">必加密的数据</param>
    public static void DoRC4Encypt(string key, byte[] buffer)
    {
        if (m_mapkey == null)
        {
            m_mapkey = new Dictionary<string, RC4Encypt>();
        }

        RC4Encypt enypt;
        m_mapkey.TryGetValue(key, out enypt);
        if (enypt == null)
        {
            enypt = new RC4Encypt();
            enypt.GenKey(key);
            m_mapkey[key] = enypt;
        }
        enypt.Encypt(buffer, 0, buffer.Length);
    }
}
