/*
 * Stores a string encrypted and authenticated. Write encrypts its UTF-8 bytes with AES-CBC under a
 * fresh random IV and appends an HMAC-SHA256 tag over the IV and ciphertext; Read checks that tag
 * before decrypting. Both keys come from the two delegates, which must be set before any call.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace LegacyUserdataNamespace
{
    // Userdata file: IV, AES-CBC ciphertext, then an HMAC-SHA256 of both.
    public static class AESThenHMACUserdataIO
    {
        public static Func<byte[]> GetCryptKey;
        public static Func<byte[]> GetAuthKey;

        const int TagLength = 32;

        public static void Write(string path, string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = GetCryptKey();
                aes.GenerateIV();
                byte[] cipher = aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV);

                // The layout is a 16-byte IV, the ciphertext, then a 32-byte tag; a 5-byte text
                // pads to one 16-byte block, giving 16 + 16 + 32 = 64 bytes.
                byte[] data = new byte[aes.IV.Length + cipher.Length + TagLength];
                aes.IV.CopyTo(data, 0);
                cipher.CopyTo(data, aes.IV.Length);
                HMACSHA256.HashData(GetAuthKey(), data.AsSpan(0, data.Length - TagLength)).CopyTo(data, data.Length - TagLength);

                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllBytes(path, data);
            }
        }

        // Throws when the file was changed or written with other keys.
        public static string Read(string path)
        {
            byte[] data = File.ReadAllBytes(path);
            // 48 bytes is an IV plus a tag with no ciphertext; shorter data cannot be split into
            // those parts.
            if (data.Length < 16 + TagLength)
            {
                throw new CryptographicException("Userdata file too short");
            }
            byte[] tag = HMACSHA256.HashData(GetAuthKey(), data.AsSpan(0, data.Length - TagLength));
            // The tag is compared in fixed time and checked before any decryption, so a changed
            // file never reaches DecryptCbc.
            if (!CryptographicOperations.FixedTimeEquals(tag, data.AsSpan(data.Length - TagLength)))
            {
                throw new CryptographicException("Userdata file failed its authentication");
            }
            using (Aes aes = Aes.Create())
            {
                aes.Key = GetCryptKey();
                byte[] plain = aes.DecryptCbc(data.AsSpan(16, data.Length - 16 - TagLength), data.AsSpan(0, 16));
                return Encoding.UTF8.GetString(plain);
            }
        }
    }
}
