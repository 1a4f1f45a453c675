// Stand-in for the maker's Zendeza.Common.Crypting: AES-128-CBC with PKCS7 padding,
// text as base64. Key and IV are the ASCII bytes of 16-character strings.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Zendeza.Common
{
    public static class Crypting
    {
        public static string EncryptToStringBase64(byte[] data, string key, string iv)
        {
            using (Aes aes = CreateAes(key, iv))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                byte[] encrypted = encryptor.TransformFinalBlock(data, 0, data.Length);
                return Convert.ToBase64String(encrypted);
            }
        }

        public static byte[] DecryptFromStringBase64(string base64, string key, string iv)
        {
            byte[] encrypted = Convert.FromBase64String(base64);
            using (Aes aes = CreateAes(key, iv))
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return decryptor.TransformFinalBlock(encrypted, 0, encrypted.Length);
            }
        }

        private static Aes CreateAes(string key, string iv)
        {
            Aes aes = Aes.Create();
            aes.KeySize = 128;
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.ASCII.GetBytes(key);
            aes.IV = Encoding.ASCII.GetBytes(iv);
            return aes;
        }
    }
}
