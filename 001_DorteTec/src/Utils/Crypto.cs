using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Linq;

namespace DorteTec.Utils
{
    /// <summary>
    /// Encrypt and Decrypt derive the key and IV from the password and this salt, so both calls
    /// need the same password and salt for decryption to succeed.
    /// </summary>
    public static class Crypto
    {
        private static readonly byte[] salt = Encoding.ASCII.GetBytes("SALT_PLACEHOLDER_VALUE");
        private static Random random = new Random();

        /// <summary>
        /// Returns Base64 ciphertext. Null or empty text returns an empty string, but key
        /// derivation runs before that check.
        /// </summary>
        public static string Encrypt(string textToEncrypt, string encryptionPassword)
        {
            var rijndael = GetAlgorithm(encryptionPassword);
            if (textToEncrypt == null || textToEncrypt == "") return "";
            byte[] encrypted;
            using (var encryptor = rijndael.CreateEncryptor(rijndael.Key, rijndael.IV))
            {
                encrypted = InMemoryCrypt(Encoding.UTF8.GetBytes(textToEncrypt), encryptor);
            }
            return Convert.ToBase64String(encrypted);
        }
        /// <summary>
        /// Expects Base64 produced by Encrypt with the same password. Null or empty input returns
        /// an empty string.
        /// </summary>
        public static string Decrypt(string encryptedText, string encryptionPassword)
        {
            var rijndael = GetAlgorithm(encryptionPassword);
            if (encryptedText == null || encryptedText == "") return "";
            byte[] decrypted;
            using (var decryptor = rijndael.CreateDecryptor(rijndael.Key, rijndael.IV))
            {
                decrypted = InMemoryCrypt(Convert.FromBase64String(encryptedText), decryptor);
            }
            return Encoding.UTF8.GetString(decrypted);
        }

        /// <summary>
        /// ToArray must come after the using block, because disposing the CryptoStream writes the
        /// final padded block. Reading the buffer inside the block would drop it.
        /// </summary>
        private static byte[] InMemoryCrypt(byte[] data, ICryptoTransform transform)
        {
            MemoryStream memory = new MemoryStream();
            using (Stream stream = new CryptoStream(memory, transform, CryptoStreamMode.Write))
            {
                stream.Write(data, 0, data.Length);
            }
            return memory.ToArray();
        }

        /// <summary>
        /// Key and IV come from consecutive GetBytes calls on one derivation, so the IV is the
        /// bytes after the key. Changing the order or sizes changes both and breaks existing
        /// ciphertext.
        /// </summary>
        private static RijndaelManaged GetAlgorithm(string encryptionPassword)
        {
            // For Rijndael it's possible to use 128, 192 or 256 bit keys
            // Implementations are AES conform and therefore support exactly 128, 192 or 256 bit keys.
            // For simplicity we use 256 bit keys (32 bytes)
            // For the IV a random value should be used, but that requires that the IV is stored along with the
            // encrypted data, therefore we use a pseudo IV that is calculated from the password.
            var key = new Rfc2898DeriveBytes(encryptionPassword, salt);
            var algorithm = new RijndaelManaged();
            // With the default sizes this is 256 / 8 = 32 key bytes, and the IV is 128 / 8 = 16
            // bytes.
            int bytesForKey = algorithm.KeySize / 8;
            int bytesForIV = algorithm.BlockSize / 8;
            algorithm.Key = key.GetBytes(bytesForKey);
            algorithm.IV = key.GetBytes(bytesForIV);
            return algorithm;
        }

        /// <summary>
        /// Each character is drawn on its own from 36 uppercase letters and digits. A length of 0
        /// gives an empty string.
        /// </summary>
        public static string RandomString(int length)
        {
            return new string(Enumerable.Repeat("ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", length).Select(s => s[random.Next(s.Length)]).ToArray());
        }
    }
}
