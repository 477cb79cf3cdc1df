using System;
using System.Security.Cryptography;
using System.Text;

namespace ObteVel.Common.DEncrypt
{
    /// <summary>
    /// 文本加解密
    /// </summary>
    public class TextEncrypt
    {
        /// <summary>
        /// 按密钥解密（DES，见 DESEncrypt）
        /// </summary>
        public static string Decrypt(string text, string key)
        {
            return DESEncrypt.Decrypt(text, key);
        }

        /// <summary>
        /// MD5，32 位大写十六进制
        /// </summary>
        public static string MD5EncryptPassword(string password)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(password));
                return BitConverter.ToString(hash).Replace("-", "");
            }
        }

        /// <summary>
        /// MD5，16 位（32 位结果的第 9 至 24 位）
        /// </summary>
        public static string MD5EncryptPassword(string password, int length)
        {
            string md5 = MD5EncryptPassword(password);
            return length == 16 ? md5.Substring(8, 16) : md5;
        }

        /// <summary>
        /// 十六进制文本转字节
        /// </summary>
        internal static byte[] FromHex(string hex)
        {
            byte[] bytes = new byte[hex.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            }
            return bytes;
        }

        /// <summary>
        /// Base64 解码（UTF-8）
        /// </summary>
        public static string Base64Decode(string text)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(text));
        }
    }
}
