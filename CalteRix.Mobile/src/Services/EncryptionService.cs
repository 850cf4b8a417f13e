using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using CalteRix.Mobile.Models;
using Newtonsoft.Json;

namespace CalteRix.Mobile.Services
{
    public static class EncryptionService
    {
        /// <summary>
        /// AES-CBC with PKCS7 padding of the JSON of login and password, under the Base64 key from
        /// the receiver's link; the random IV comes before the ciphertext, and the result is Base64.
        /// </summary>
        public static string EncryptData(CredentialModel credential, string key)
        {
            var plaintext = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { credential.Login, credential.Password }));

            using var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Convert.FromBase64String(key);
            aes.GenerateIV();

            using var output = new MemoryStream();
            output.Write(aes.IV, 0, aes.IV.Length);
            using (var encryptor = aes.CreateEncryptor())
            using (var crypto = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
            {
                crypto.Write(plaintext, 0, plaintext.Length);
            }

            return Convert.ToBase64String(output.ToArray());
        }
    }
}
