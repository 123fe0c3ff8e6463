/*
 * Stores data in files through FileUtility, encrypted with Triple DES in CBC mode with PKCS7
 * padding. Each write draws a fresh random 8-byte IV and prepends it to the ciphertext. Each read
 * takes the IV back from the first 8 bytes and decrypts with the same fixed file key. A separate
 * pair of methods encrypts a string with a caller-supplied IV under a second key.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

namespace Jalsato.Ville {

	public class TripleDESUtility
	{
		private static readonly byte[] FILE_KEY = Encoding.ASCII.GetBytes("REPLACE_WITH_24BYTE_KEY!");
		
		private const string OTA_KEY = "OTA_KEY_PLACEHOLDER_24CH";
		
		public const int IV_BYTE_LENGTH = 8;
		
		public static void WriteEncryptedString(string pPath, string pData)
		{
			// These are the plain UTF-8 bytes; encryption happens in WriteEncryptedBytes.
			byte[] encryptedBytes = Encoding.UTF8.GetBytes (pData);
			WriteEncryptedBytes (pPath, encryptedBytes);
		}
		
		public static string ReadEncryptedString(string pPath)
		{
			byte[] bytes = ReadEncryptedBytes(pPath);
			if (bytes == null)
			{
				return null;
			}
			return new UTF8Encoding().GetString(bytes);
		}
		
		public static void WriteEncryptedBytes(string pPath, byte[] pData)
		{
			FileUtility.WriteBytes(pPath, encryptFile(pData));
		}
		
		/// <summary>
		/// When decryption throws, the raw file bytes are returned unchanged, so content written
		/// without encryption passes through as it is.
		/// </summary>
		public static byte[] ReadEncryptedBytes(string pPath)
		{
			byte[] rawBytes = FileUtility.ReadBytes(pPath);
			try
			{
				if (rawBytes != null)
					return decryptFile(FileUtility.ReadBytes(pPath));
				else
					return null;
			}
			catch (Exception)
			{
				return rawBytes;
			}
		}
		
		private static byte[] encryptFile(byte[] pData)
		{
			var tripleDES = new TripleDESCryptoServiceProvider();
			tripleDES.GenerateIV();
			tripleDES.KeySize = 192;
			tripleDES.Key = FILE_KEY;
			tripleDES.Mode = CipherMode.CBC;
			tripleDES.Padding = PaddingMode.PKCS7;
		
			ICryptoTransform ic = tripleDES.CreateEncryptor();
			byte[] encryptedData = ic.TransformFinalBlock(pData, 0, pData.Length);
			
			int encryptedLength = encryptedData.Length;
			// The layout is the 8-byte IV followed by the ciphertext; 10 input bytes pad to 16,
			// giving a 24-byte file.
			byte[] ivandencrypt = new byte[encryptedLength + IV_BYTE_LENGTH];
			Array.Copy(tripleDES.IV, 0, ivandencrypt, 0, IV_BYTE_LENGTH);
			Array.Copy(encryptedData, 0, ivandencrypt, IV_BYTE_LENGTH, encryptedLength);
			
			return ivandencrypt;
		}
		
		private static byte[] decryptFile(byte[] pEncryptedData)
		{
			var tripleDES = new TripleDESCryptoServiceProvider();
			tripleDES.KeySize = 192;
			tripleDES.Key = FILE_KEY;
			tripleDES.Mode = CipherMode.CBC;
			tripleDES.Padding = PaddingMode.PKCS7;
			
			// IV byte_lengthを 復号化 先頭から読み飛ばす
			byte[] iv = new byte[IV_BYTE_LENGTH];
			Array.Copy(pEncryptedData, 0, iv, 0, IV_BYTE_LENGTH);
			tripleDES.IV = iv;
			
			ICryptoTransform ic = tripleDES.CreateDecryptor();
			return ic.TransformFinalBlock(pEncryptedData, IV_BYTE_LENGTH, pEncryptedData.Length - IV_BYTE_LENGTH); 
		}
		
		/// <summary>
		/// Any exception from reading or comparing yields false.
		/// </summary>
		public static bool AreDecryptedFileBytesEqual(byte[] pDecryptedBytes, string pPath)
		{
			try
			{
				return FileUtility.AreBytesEqual(pDecryptedBytes, ReadEncryptedBytes(pPath));
			}
			catch (Exception)
			{
				return false;
			}
		}
		
		/// <summary>
		/// Supplies a random 8-byte IV for EncryptOta, which does not store the IV itself.
		/// </summary>
		public static byte[] GenerateOtaIV()
		{
			var tripleDES = new TripleDESCryptoServiceProvider();
			tripleDES.GenerateIV();
			return tripleDES.IV;
		}
		
		public static byte[] EncryptOta(string pData, byte[] pIV)
		{
			var utf8 = new UTF8Encoding(false);
			var tripleDES = new TripleDESCryptoServiceProvider();
			byte[] after = utf8.GetBytes(pData);
		
			tripleDES.IV = pIV; 
			tripleDES.KeySize = 192;
			tripleDES.Key = utf8.GetBytes(OTA_KEY);
			tripleDES.Mode = CipherMode.CBC;
			tripleDES.Padding = PaddingMode.PKCS7;
		
			ICryptoTransform ic = tripleDES.CreateEncryptor();
			byte[] encryptedData = ic.TransformFinalBlock(after, 0, after.Length);
			// Each call also overwrites this fixed ext file with the bare ciphertext, without the
			// IV.
			FileUtility.WriteBytes("ext://save/testdesota.txt",encryptedData);
			return encryptedData;
		}
	}
}
