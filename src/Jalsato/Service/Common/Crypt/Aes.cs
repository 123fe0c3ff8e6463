/*
 * Encrypts bytes or UTF-8 text with AES in CBC mode with zero padding and a new initial vector on
 * each call, and decrypts with a vector supplied as hex. Encrypt hands the vector back through its
 * out parameter. Decrypt expects that vector hex-encoded and turns it back into bytes with
 * Hex2Bin. In both directions the password's UTF-8 bytes serve as the key.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Jalsato.Service.Common.Crypt
{
    public sealed class Aes
    {
        /// <summary>
        /// AES暗号化(ランダム初期ベクトル)
        /// </summary>
        /// <param name="plainText">プレーンテキスト</param>
        /// <param name="password">暗号化パスワード</param>
        /// <param name="initialVectorBytes">初期ベクトル</param>
        /// <returns>byte[] 暗号文</returns>
        public static byte[] Encrypt(string plainText, string password, out byte[] initialVectorBytes)
        {
            var bytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return Encrypt(bytes, password, out initialVectorBytes);
        }

        /// <summary>
        /// AES暗号化(ランダム初期ベクトル)
        /// </summary>
        /// <param name="plainTextBytes">プレーンテキスト</param>
        /// <param name="password">暗号化パスワード</param>
        /// <param name="initialVectorBytes">初期ベクトル</param>
        /// <returns>byte[] 暗号文</returns>
        public static byte[] Encrypt(byte[] plainTextBytes, string password, out byte[] initialVectorBytes)
        {
            // Guid format "N" gives 32 hex digits with no dashes; the first 16 characters, taken
            // as UTF-8, make a 16-byte vector whose bytes are the character codes of those digits.
            string vector16 = Guid.NewGuid().ToString("N").Substring(0, 16);

            initialVectorBytes = System.Text.Encoding.UTF8.GetBytes(vector16);
            // These bytes are the key, so the password must encode to 16, 24 or 32 bytes.
            byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);

            using (RijndaelManaged managed = new RijndaelManaged())
            {
                managed.Mode = CipherMode.CBC;
                managed.Padding = PaddingMode.Zeros;

                using (ICryptoTransform encryptor = managed.CreateEncryptor(passwordBytes, initialVectorBytes))
                using (MemoryStream memory = new MemoryStream())
                using (CryptoStream crypt = new CryptoStream(memory, encryptor, CryptoStreamMode.Write))
                {
                    crypt.Write(plainTextBytes, 0, plainTextBytes.Length);
                    // Flushing pads the last block and writes it before ToArray reads the stream;
                    // without this step the final block would be missing from the result.
                    crypt.FlushFinalBlock();
                    return memory.ToArray();
                }
            }
        }
        
        static private byte[] Hex2Bin(string str){
            int msgLength = str.Length / 2;
            byte[] bin = new byte[msgLength];
            int i = 0;
            for(int j=0;j<msgLength;j++){
                // Each pair of characters becomes one byte, and either letter case is accepted; a
                // trailing odd character is ignored and a non-hex pair throws.
                bin[j] = Convert.ToByte(str.Substring(i,2), 16);
                i += 2;
            }
            return bin;
        }

        /// <summary>
        /// AES復号化
        /// </summary>
        public static byte[] Decrypt(byte[] cipherTextBytes, string password, string initialVector)
        {
            byte[] vector16 = Hex2Bin(initialVector);
            byte[] passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);
            // The output buffer is as long as the ciphertext, so zero padding added at encryption
            // stays at the end of the returned bytes.
            byte[] plainTextBytes = new byte[cipherTextBytes.Length];

            using (RijndaelManaged managed = new RijndaelManaged())
            {
                managed.Mode = CipherMode.CBC;
                managed.Padding = PaddingMode.Zeros;

                using (ICryptoTransform decryptor = managed.CreateDecryptor(passwordBytes, vector16))
                using (MemoryStream memory = new MemoryStream(cipherTextBytes))
                using (CryptoStream crypt = new CryptoStream(memory, decryptor, CryptoStreamMode.Read))
                {
                    crypt.Read(plainTextBytes, 0, plainTextBytes.Length);
                    return plainTextBytes;
                }
            }
        }
    }
}
