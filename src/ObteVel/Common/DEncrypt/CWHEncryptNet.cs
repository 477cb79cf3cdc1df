using System;
using System.Text;

namespace ObteVel.Common.DEncrypt
{
    /// <summary>
    /// 异或加解密（结果为十六进制文本，可放入 Cookie）
    /// </summary>
    public class CWHEncryptNet
    {
        private const string XorKey = "CWH@ObteVel";

        /// <summary>
        /// 加密
        /// </summary>
        public static string XorEncrypt(string source)
        {
            byte[] bytes = Xor(Encoding.UTF8.GetBytes(source));
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        /// <summary>
        /// 解密（XorEncrypt 的逆运算）
        /// </summary>
        public static string XorCrevasse(string source)
        {
            return Encoding.UTF8.GetString(Xor(TextEncrypt.FromHex(source)));
        }

        private static byte[] Xor(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] ^= (byte)XorKey[i % XorKey.Length];
            }
            return bytes;
        }
    }
}
