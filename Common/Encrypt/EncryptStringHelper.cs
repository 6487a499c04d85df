using System.Security.Cryptography;
using System.Text;

namespace Common.Encrypt
{
    public static class EncryptStringHelper
    {
        /// <summary>
        /// SHA-1 of the UTF-8 bytes, as 40 upper-case hex digits (the form stored for passwords).
        /// </summary>
        public static string EncryptStringBySHA1(string text)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                byte[] hash = sha1.ComputeHash(Encoding.UTF8.GetBytes(text));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
