/*
 * Encrypts UTF-8 text with DES to an uppercase hex string, and decrypts that string back. Both
 * directions build their cipher through CreateDes from the same passphrase, so Decrypt can only
 * recover text that was encrypted with an identical key string.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Common
{
    /// <summary>
    /// DES加密/解密。密钥和向量都取key的MD5（十六进制大写）的前8个字符；密文为十六进制大写字符串
    /// </summary>
    public class DESEncrypt
    {
        /// <summary>
        /// 加密（UTF-8文本）
        /// </summary>
        public static string Encrypt(string text, string key)
        {
            byte[] input = Encoding.UTF8.GetBytes(text);
            using (DES des = CreateDes(key))
            using (ICryptoTransform transform = des.CreateEncryptor())
            {
                byte[] output = transform.TransformFinalBlock(input, 0, input.Length);
                StringBuilder hex = new StringBuilder(output.Length * 2);
                foreach (byte b in output)
                {
                    hex.Append(b.ToString("X2"));
                }
                return hex.ToString();
            }
        }

        /// <summary>
        /// 解密Encrypt的结果
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            // Each pair of hex digits becomes one byte, so "0A1B" gives {0x0A, 0x1B}. The integer
            // division drops an odd trailing digit, and a pair that is not hex throws
            // FormatException.
            byte[] input = new byte[text.Length / 2];
            for (int i = 0; i < input.Length; i++)
            {
                input[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            }
            using (DES des = CreateDes(key))
            using (ICryptoTransform transform = des.CreateDecryptor())
            {
                byte[] output = transform.TransformFinalBlock(input, 0, input.Length);
                return Encoding.UTF8.GetString(output);
            }
        }

        private static DES CreateDes(string key)
        {
            // Utils.MD5 yields 32 hex characters, and the first 8 taken as ASCII give exactly the
            // 8 bytes DES needs. The ToUpper call matters, because changing the case of the
            // letters changes these bytes and the key no longer matches earlier ciphertext.
            byte[] keyBytes = Encoding.ASCII.GetBytes(Utils.MD5(key).ToUpper().Substring(0, 8));
            DES des = DES.Create();
            des.Key = keyBytes;
            des.IV = keyBytes;
            return des;
        }
    }
}
