using System;
using System.Security.Cryptography;
using System.Text;

namespace Cyvanix.AppSteroid.Util
{
    /// <summary>
    /// AES with a key made from a passphrase (its SHA-256); the cipher text is Base64 of a random IV
    /// followed by the encrypted UTF-8 text.
    /// </summary>
    public class Cipher
    {
        public static string Encrypt(string plain, string key)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                aes.GenerateIV();
                byte[] data = aes.EncryptCbc(Encoding.UTF8.GetBytes(plain), aes.IV);
                byte[] all = new byte[aes.IV.Length + data.Length];
                aes.IV.CopyTo(all, 0);
                data.CopyTo(all, aes.IV.Length);
                return Convert.ToBase64String(all);
            }
        }

        /// <summary>
        /// The plain text, or an empty string when the text was not encrypted with this key.
        /// </summary>
        public static string Decrypt(string cipher, string key)
        {
            try
            {
                byte[] all = Convert.FromBase64String(cipher);
                using (Aes aes = Aes.Create())
                {
                    aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(key));
                    byte[] iv = new byte[aes.BlockSize / 8];
                    Array.Copy(all, iv, iv.Length);
                    return Encoding.UTF8.GetString(aes.DecryptCbc(new ReadOnlySpan<byte>(all, iv.Length, all.Length - iv.Length), iv));
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
