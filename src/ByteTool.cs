/*
 * Converts between hexadecimal text and byte arrays, two characters per byte.
 */
using System;

public class ByteTool
{
    public static byte[] HexStrToBytes(string hexstr) {
		byte[] bytes = new byte[hexstr.Length / 2];
		for (int i = 0; i < bytes.Length; ++i) {
			//截取2位的字符串转为十六进制数。再强转为byte类型
			bytes[i] = (byte)Convert.ToInt32(hexstr.Substring(i * 2, 2), 16);
		}
		return bytes;
	}

	public static string BytesToHexStr(byte[] buff, int start, int length) {
		if (buff == null) {
			return String.Empty;
		}

        string str = string.Empty;
        // The loop ends at index length, not start plus length, so length acts as an exclusive end
        // index.
        for (int i = start; i < length; ++i) {
            str += buff[i].ToString("x2");
        }
        return str;
	}
}
