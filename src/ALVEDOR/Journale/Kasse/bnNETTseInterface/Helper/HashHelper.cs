/*
 * Encrypts and decrypts PINs with AES under one fixed key derived when the type loads, so any
 * instance can read what another wrote. The stored form is Base64 of a 16-byte IV followed by the
 * ciphertext, and DecryptPin splits it at that boundary.
 */
namespace ALVEDOR.Journale.Kasse.bnNETTseInterface.Helper
{
    using System;
    using System.Linq;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Encrypts the PINs for the configuration file (AES, a new IV in front of each value, Base64).
    /// </summary>
    public static class HashHelper
    {
        /// <summary>
        /// SHA-256 yields 32 bytes, a 256-bit AES key.
        /// </summary>
        private static readonly byte[] Schluessel = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("bnNETTseInterface.Pins"));

        public static string EncryptPin(string pin)
        {
            using (var aes = Aes.Create())
            {
                aes.Key = Schluessel;
                // A fresh IV per call makes the same PIN encrypt to different text each time.
                aes.GenerateIV();
                var daten = Encoding.UTF8.GetBytes(pin);
                using (var verschluesseler = aes.CreateEncryptor())
                {
                    // With the default CBC mode and PKCS7 padding, a 4-digit PIN fills one 16-byte
                    // block; with the 16 IV bytes that makes 32 bytes, 44 Base64 characters.
                    return Convert.ToBase64String(aes.IV.Concat(verschluesseler.TransformFinalBlock(daten, 0, daten.Length)).ToArray());
                }
            }
        }

        /// <summary>
        /// No stored PIN (null or empty) gives string.Empty.
        /// </summary>
        public static string DecryptPin(string encryptedPin)
        {
            if (string.IsNullOrEmpty(encryptedPin))
                return string.Empty;

            var daten = Convert.FromBase64String(encryptedPin);
            using (var aes = Aes.Create())
            {
                aes.Key = Schluessel;
                // The first 16 bytes are the IV and the rest is the ciphertext.
                aes.IV = daten.Take(16).ToArray();
                using (var entschluesseler = aes.CreateDecryptor())
                {
                    return Encoding.UTF8.GetString(entschluesseler.TransformFinalBlock(daten, 16, daten.Length - 16));
                }
            }
        }
    }
}
