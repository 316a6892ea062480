/*
 * Encrypts and decrypts strings with a caller-supplied symmetric algorithm, deriving both key and
 * IV from a password and salt through PBKDF2 with 1000 SHA-1 iterations. Encrypt writes UTF-16
 * text through a CryptoStream and returns Base64; Decrypt reverses each step, so both sides need
 * the same algorithm settings, password and salt.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

internal sealed class StringCipher
{
    public static string Encrypt(SymmetricAlgorithm alg, string plainText, string password, string salt)
    {
        // Key and block sizes are in bits; shifting right by 3 gives bytes, so a 256-bit key and a
        // 128-bit block ask PBKDF2 for 32 + 16 = 48 bytes.
        int keyLength = alg.KeySize >> 3;
        int ivLength = alg.BlockSize >> 3;
        byte[] bytes = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.Unicode.GetBytes(salt), 1000, HashAlgorithmName.SHA1, keyLength + ivLength);
        // The first keyLength derived bytes form the key and the next ivLength bytes the IV.
        byte[] key = bytes[..keyLength];
        byte[] iv = bytes[keyLength..(keyLength + ivLength)];
        ICryptoTransform encryptor = alg.CreateEncryptor(key, iv);

        using (MemoryStream msEncrypt = new MemoryStream())
        {
            using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
            {
                using (StreamWriter swEncrypt = new StreamWriter(csEncrypt, Encoding.Unicode))
                {
                    swEncrypt.Write(plainText);
                }
            }
            // ToArray runs after the CryptoStream is disposed, which flushes the final padded
            // block into the memory stream.
            return Convert.ToBase64String(msEncrypt.ToArray());
        }
    }

    public static string Decrypt(SymmetricAlgorithm alg, string cipherText, string password, string salt)
    {
        int keyLength = alg.KeySize >> 3;
        int ivLength = alg.BlockSize >> 3;
        // Decrypt repeats the same derivation, so any difference in password, salt or sizes yields
        // a different key and IV.
        byte[] bytes = Rfc2898DeriveBytes.Pbkdf2(password, Encoding.Unicode.GetBytes(salt), 1000, HashAlgorithmName.SHA1, keyLength + ivLength);
        byte[] key = bytes[..keyLength];
        byte[] iv = bytes[keyLength..(keyLength + ivLength)];
        ICryptoTransform decryptor = alg.CreateDecryptor(key, iv);

        // Invalid Base64 throws FormatException here; a wrong key usually fails at padding removal
        // with a CryptographicException.
        using (MemoryStream msDecrypt = new MemoryStream(Convert.FromBase64String(cipherText)))
        {
            using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
            {
                using (StreamReader srDecrypt = new StreamReader(csDecrypt, Encoding.Unicode))
                {
                    return srDecrypt.ReadToEnd();
                }
            }
        }
    }
}
