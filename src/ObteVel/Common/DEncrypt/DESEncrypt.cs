using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace ObteVel.Common.DEncrypt
{
    /// <summary>
    /// DES 解密：密钥与向量取密钥串 MD5（大写十六进制）的前 8 位，密文为大写十六进制
    /// </summary>
    public class DESEncrypt
    {
        /// <summary>
        /// 库的默认密钥
        /// </summary>
        private const string DefaultKey = "ObteVel";

        /// <summary>
        /// 用默认密钥解密
        /// </summary>
        public static string Decrypt(string text)
        {
            return Decrypt(text, DefaultKey);
        }

        internal static string Decrypt(string text, string key)
        {
            byte[] input = TextEncrypt.FromHex(text);
            byte[] keyBytes = Encoding.ASCII.GetBytes(TextEncrypt.MD5EncryptPassword(key).Substring(0, 8));
            using (DES des = DES.Create())
            using (MemoryStream ms = new MemoryStream())
            {
                using (CryptoStream cs = new CryptoStream(ms, des.CreateDecryptor(keyBytes, keyBytes), CryptoStreamMode.Write))
                {
                    cs.Write(input, 0, input.Length);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }
    }
}
