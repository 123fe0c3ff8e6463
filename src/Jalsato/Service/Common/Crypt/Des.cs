/*
 * Encrypts and decrypts bytes with DES in ECB mode with zero padding, using the token's UTF-8
 * bytes as the key. Both directions push the data through a write-mode CryptoStream into a
 * MemoryStream, then rewind that stream and copy the result out.
 */
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Jalsato.Service.Common.Crypt
{
    public sealed class Des
    {
        public static byte[] Encrypt(byte[] data, string token)
        {
            byte[] encdata = System.Text.Encoding.UTF8.GetBytes(token);

            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            DES.Mode = CipherMode.ECB;
            DES.Padding = PaddingMode.Zeros;
            // The token bytes are also passed as the vector, which ECB mode does not use; a DES
            // key must be 8 bytes.
            ICryptoTransform desEncrypt = DES.CreateEncryptor(encdata, encdata);

            CryptoStreamMode mode = CryptoStreamMode.Write;
            MemoryStream memStream = new MemoryStream();
            CryptoStream cryptStream = new CryptoStream(memStream, desEncrypt, mode);
            cryptStream.Write(data, 0, data.Length);
            cryptStream.FlushFinalBlock();

            // Padding rounds the output up to whole 8-byte blocks, so 10 input bytes give 16.
            byte[] resultByte = new byte[memStream.Length];
            memStream.Position = 0;
            memStream.Read(resultByte, 0, resultByte.Length);

            return resultByte;
        }

        public static byte[] Decrypt(byte[] encryptedData, string token)
        {
            byte[] desDecode = System.Text.Encoding.UTF8.GetBytes(token);

            DESCryptoServiceProvider DES = new DESCryptoServiceProvider();
            DES.Mode = CipherMode.ECB;
            DES.Padding = PaddingMode.Zeros;
            ICryptoTransform desDecrypt = DES.CreateDecryptor(desDecode, desDecode);

            CryptoStreamMode mode = CryptoStreamMode.Write;
            MemoryStream memStream = new MemoryStream();
            CryptoStream cryptStream = new CryptoStream(memStream, desDecrypt, mode);
            cryptStream.Write(encryptedData, 0, encryptedData.Length);
            cryptStream.FlushFinalBlock();

            // Padding zeros from encryption remain at the end of the result.
            byte[] resultByte = new byte[memStream.Length];
            memStream.Position = 0;
            memStream.Read(resultByte, 0, resultByte.Length);
            return resultByte;
        }
    }
}
