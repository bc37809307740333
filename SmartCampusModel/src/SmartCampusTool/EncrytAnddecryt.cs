/*
 * Hashes the UTF-8 bytes of the text with MD5 and returns 32 lowercase hex characters; null is
 * hashed as the empty string.
 */
using System.Security.Cryptography;
using System.Text;

namespace SmartCampusTool
{
    /// <summary>
    /// 加密
    /// </summary>
    public static class EncrytAnddecryt
    {
        /// <summary>
        /// MD5，十六进制小写
        /// </summary>
        public static string MD5Encrypt(string text)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? ""));
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hash)
                sb.Append(b.ToString("x2"));
            return sb.ToString();
        }
    }
}
