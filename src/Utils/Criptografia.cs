/*
 * Turns strings into Base64 cipher text and back with Rijndael in CBC mode with PKCS7 padding. The
 * key and IV are read once from Constantes as UTF-8 bytes and shared by every call. Encriptar
 * writes the text through a CryptoStream into memory. Desencriptar reverses it, so a string
 * round-trips only with the same key and IV.
 */
using System.Security.Cryptography;
using System.Text;
using TalsaVan.Mobile.App.Models;

namespace TalsaVan.Mobile.App.Utils
{
    internal static class Criptografia
    {
        private static readonly byte[] key;
        private static readonly byte[] iv;

        /// <summary>
        /// Runs once before first use. The key length must be one Rijndael accepts and the IV must
        /// be 16 bytes, or assigning them in each method throws.
        /// </summary>
        static Criptografia()
        {
            var encoding = new UTF8Encoding();
            key = encoding.GetBytes(Constantes.EncryptionKey);
            iv = encoding.GetBytes(Constantes.EncryptionIV);
        }

        internal static string Encriptar(string textoPlano)
        {
            MemoryStream memoryStream = null;

            RijndaelManaged algoritmo = null;
            try
            {
                algoritmo = new RijndaelManaged();
                algoritmo.Padding = PaddingMode.PKCS7;
                algoritmo.Mode = CipherMode.CBC;
                // Assigning Key below resets the key size to the key's own length, so this value
                // is overridden.
                algoritmo.KeySize = 256;
                // A 128-bit block means output comes in 16-byte blocks: a 5-byte input pads to 16
                // bytes, which is 24 Base64 characters.
                algoritmo.BlockSize = 128;

                // LLAVES E IV
                algoritmo.Key = key;
                algoritmo.IV = iv;

                //Encriptar transformacion.
                ICryptoTransform _Encryptor;
                _Encryptor = algoritmo.CreateEncryptor(algoritmo.Key, algoritmo.IV);

                memoryStream = new MemoryStream();
                // Disposing the writer flushes the text into the CryptoStream, and disposing that
                // writes the final padded block; reading memoryStream before both close would drop
                // that block.
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, _Encryptor, CryptoStreamMode.Write))
                {
                    using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                    {
                        streamWriter.Write(textoPlano);
                    }
                }
            }
            finally
            {
                // Clear runs even when encryption throws, and the exception still propagates.
                algoritmo?.Clear();
            }

            // ToArray still returns the bytes after the CryptoStream has closed the memory stream.
            return Convert.ToBase64String(memoryStream.ToArray());
        }

        internal static string Desencriptar(string textoCifrado)
        {
            RijndaelManaged algoritmo = null;
            string textoPlano = null;
            try
            {
                algoritmo = new RijndaelManaged();
                algoritmo.Padding = PaddingMode.PKCS7;
                algoritmo.Mode = CipherMode.CBC;
                algoritmo.KeySize = 256;
                algoritmo.BlockSize = 128;

                // LLAVES E IV
                algoritmo.Key = key;
                algoritmo.IV = iv;

                // Desencriptar transformacion.
                ICryptoTransform _Decryptor;
                _Decryptor = algoritmo.CreateDecryptor(algoritmo.Key, algoritmo.IV);

                // Input that is not valid Base64 throws FormatException here, before any
                // decryption.
                using (var memoryStream = new MemoryStream(Convert.FromBase64String(textoCifrado)))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, _Decryptor, CryptoStreamMode.Read))
                    {
                        using (StreamReader streamReader = new StreamReader(cryptoStream))
                        {
                            // A wrong key or IV or altered data usually surfaces here as a
                            // CryptographicException when the padding is checked.
                            textoPlano = streamReader.ReadToEnd();
                        }
                    }
                }
            }
            finally
            {
                algoritmo?.Clear();
            }

            return textoPlano;
        }
    }
}
