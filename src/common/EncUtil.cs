/*
 * Encrypts and decrypts text with SM4 in ECB mode with PKCS5 padding via BouncyCastle, carrying
 * ciphertext as Base64. String overloads convert text and key to UTF-8 bytes and delegate to the
 * byte-array overloads, which run the cipher.
 */
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using System;
using System.Text;
using Org.BouncyCastle.Crypto;
using file_runner.vo;

namespace file_runner.common
{
    public class EncUtil
    {
        /// <summary>
        /// Encoded once at type initialization and shared by both DefaultKey methods.
        /// </summary>
        private static readonly byte[] DEFAULT_SM4_KEY = Encoding.UTF8.GetBytes(SecretConfig.DEFAULT_SM4_KEY);

        public static string sm4Encrypt(string plaintext, string sm4Key)
        {
            byte[] sourceData = Encoding.UTF8.GetBytes(plaintext);
            // SM4 needs a 128-bit key, so this string must encode to 16 bytes.
            byte[] keyBytes = Encoding.UTF8.GetBytes(sm4Key);
            return sm4Encrypt(sourceData, keyBytes);
        }

        public static string sm4EncryptByDefaultKey(string plaintext)
        {
            byte[] sourceData = Encoding.UTF8.GetBytes(plaintext);
            return sm4Encrypt(sourceData, DEFAULT_SM4_KEY);
        }

        public static string sm4Encrypt(Byte[] sourceData, Byte[] keyBytes)
        {
            var param = ParameterUtilities.CreateKeyParameter("SM4", keyBytes);
            var cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS5Padding");
            cipher.Init(true, param);
            // Padding always adds bytes: a 5-byte input pads to one 16-byte block, giving 24
            // Base64 characters.
            Byte[] outputBytes = cipher.DoFinal(sourceData);
            string base64Str = Convert.ToBase64String(outputBytes);
            return base64Str;
        }

        public static string sm4Decrypt(string base64Str, string sm4Key)
        {
            // Throws FormatException unless the input is valid Base64.
            Byte[] sourceData = Convert.FromBase64String(base64Str);
            byte[] keyBytes = Encoding.UTF8.GetBytes(sm4Key);
            return sm4Decrypt(sourceData, keyBytes);
        }

        public static string sm4DecryptByDefaultKey(string base64Str)
        {
            Byte[] sourceData = Convert.FromBase64String(base64Str);
            return sm4Decrypt(sourceData, DEFAULT_SM4_KEY);
        }

        public static string sm4Decrypt(Byte[] sourceData, Byte[] keyBytes)
        {
            var param = ParameterUtilities.CreateKeyParameter("SM4", keyBytes);
            var cipher = CipherUtilities.GetCipher("SM4/ECB/PKCS5Padding");
            cipher.Init(false, param);
            // Padding is stripped here; a wrong key usually fails the padding check and throws
            // rather than returning text.
            Byte[] outputBytes = cipher.DoFinal(sourceData);
            string plaintext = Encoding.UTF8.GetString(outputBytes);
            return plaintext;
        }
    }
}
