/*
 * Encrypts and decrypts byte arrays with DES, and compresses them with gzip through Ionic.Zlib;
 * all methods are static and keep no state.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Ionic.Zlib;

namespace Izanagi.Common
{
	public class IzanagiUtil
	{
		public IzanagiUtil ()
		{
		}
		/// <summary>
		/// Key and IV are both the UTF-8 bytes of token, which must come to 8 bytes for DES. Zero
		/// padding rounds the output up to a multiple of 8: 10 input bytes give 16.
		/// </summary>
		public static byte[] Encrypt(byte[] data, string token)
		{
			byte[] rgbKey = Encoding.UTF8.GetBytes(token);

			DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
			DES.Mode = CipherMode.ECB;
			DES.Padding = PaddingMode.Zeros;

			ICryptoTransform DESEncrypt = DES.CreateEncryptor(rgbKey,rgbKey);

			CryptoStreamMode csMode = CryptoStreamMode.Write;

			MemoryStream memStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memStream, DESEncrypt, csMode);

			cryptoStream.Write(data, 0, data.Length); cryptoStream.FlushFinalBlock();

			byte[] ret = new byte[memStream.Length];
			memStream.Position = 0;
			memStream.Read(ret, 0, ret.Length);

			return ret;
		}

		/// <summary>
		/// Uses the same key, IV and mode as Encrypt. Padding zeros are not stripped, so they stay
		/// at the end of the result.
		/// </summary>
		public static byte[] Decrypt(byte[] encryptedData, string token){
		
			byte[] rgbKey = Encoding.UTF8.GetBytes(token);

			DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
			DES.Mode = CipherMode.ECB;
			DES.Padding = PaddingMode.Zeros;

			ICryptoTransform DESDecrypt = DES.CreateDecryptor(rgbKey,rgbKey);

			CryptoStreamMode csMode = CryptoStreamMode.Write;
			MemoryStream memStream = new MemoryStream();
			CryptoStream cryptoStream = new CryptoStream(memStream, DESDecrypt, csMode);

			cryptoStream.Write(encryptedData, 0, encryptedData.Length);
			cryptoStream.FlushFinalBlock();

			byte[] ret = new byte[memStream.Length];
			memStream.Position = 0;
			memStream.Read(ret, 0, ret.Length);
		
			return ret;
		}

		/// <summary>
		/// CompressBuffer and UncompressBuffer work on whole arrays in memory.
		/// </summary>
		static public byte[] Gzip(byte[] data){
			return GZipStream.CompressBuffer(data);
		}
		static public byte[] Gunzip(byte[] data){
			return GZipStream.UncompressBuffer(data);
		}
	}
}
