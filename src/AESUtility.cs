/*
 * Encrypts strings with AES in ECB mode with zero padding and returns uppercase hex, and reverses
 * the process. Encrypt turns UTF-8 text into cipher bytes and then hex through toHex. Decrypt
 * turns hex back into bytes through toBin, decrypts them and strips trailing zero bytes.
 * FoxEncrypt runs Encrypt with the class's fixed key.
 */
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// AES暗号群
/// </summary>
public class AESUtility {

	private const string SECRET_KEY = "PLACEHOLDER_KEY!";
	private const string HEX = "0123456789ABCDEF";

    /// <summary>
    /// ユーザーIDをFOX暗号に通す
    /// </summary>
    public static string FoxEncrypt(string userId) {
        return Encrypt(SECRET_KEY, userId);
    }

	/// <summary>
	/// 暗号化
	/// </summary>
	public static string Encrypt(string key, string message) {
		var buffer = Encoding.UTF8.GetBytes(message);
		var rm = new RijndaelManaged();
		// The key string's UTF-8 bytes become the AES key, so it must encode to 16, 24 or 32 bytes
		// or the assignment throws.
		rm.Key = Encoding.UTF8.GetBytes(key);
		rm.Mode = CipherMode.ECB;
		// Zero padding fills the last 16-byte block with zeros, so a 20-byte message gives 32
		// cipher bytes and 64 hex characters.
		rm.Padding = PaddingMode.Zeros;
		var ict = rm.CreateEncryptor();
		var data = ict.TransformFinalBlock(buffer, 0, buffer.Length);

		return toHex(data);
	}

	/// <summary>
	/// 復号化
	/// </summary>
	public static string Decrypt(string key, string message) {
		var buffer = toBin(message);
		var rm = new RijndaelManaged();
		rm.Key = Encoding.UTF8.GetBytes(key);
		rm.Mode = CipherMode.ECB;
		rm.Padding = PaddingMode.Zeros;
		var ict = rm.CreateDecryptor();
		var data = ict.TransformFinalBlock(buffer, 0, buffer.Length);

		// Trimming removes the zero padding, and it also removes any NUL characters that really
		// ended the message.
		return Encoding.UTF8.GetString(data).TrimEnd('\0');
	}
    
	/// <summary>
	/// バイナリを16進数に変換
	/// </summary>
	private static string toHex(byte[] buf) {
		if (buf.Length <= 0) return string.Empty;

		var hex = HEX.ToCharArray();
		var code = string.Empty;
		for (var i = 0; i < buf.Length; i++) {
			// The high nibble comes first: byte 0xA7 gives hex[10] then hex[7], which is "A7".
			code = code + hex[(buf[i] >> 4) & 15] + hex[buf[i] & 15];
		}

		return code;
	}

	/// <summary>
	/// 16進数をバイナリに変換
	/// </summary>
	private static byte[] toBin(string str) {
		if (str == string.Empty) return null;
        
		var hex = HEX.ToCharArray();
		var buf = new byte[str.Length / 2];
		for (int i = 0; i < str.Length; i += 2) {
			for (byte j = 0; j < hex.Length; j++) {
				// Only characters in HEX match, so input should be uppercase hex of even length;
				// "3F" sets 0x30 from '3' and 0x0F from 'F'.
				if (str[i] == hex[j]) buf[i / 2] |= (byte)(j << 4);
				if (str[i + 1] == hex[j]) buf[i / 2] |= j;
			}
		}

		return buf;
	}
}
