/*
 * Encrypts and decrypts strings with any SymmetricAlgorithm type. Key and IV are derived from the
 * passphrase by Rfc2898DeriveBytes, with the init-vector string as salt. Text is UTF-16 and
 * ciphertext Base64. Decrypting needs the same algorithm, passphrase and init vector.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;

// Provides functions to encrypt/decrypt text
internal sealed class StringCipher
{
	// Encrypt or decrypt
	public static string EncryptText<T>(string strPlainText, string strPassPhrase, string strInitVector) where T : SymmetricAlgorithm, new()
	{
		DeriveBytes password = new Rfc2898DeriveBytes(strPassPhrase, Encoding.Unicode.GetBytes(strInitVector));
		
		// Setup
        SymmetricAlgorithm symmetricAlgorithm = new T();
		// Key bytes are read before IV bytes from one derived stream, and DecryptText must read
		// them in that order. For a 256-bit key and 128-bit block that is 32 then 16 bytes.
		byte[] keyBytes = password.GetBytes(symmetricAlgorithm.KeySize / 8);
		byte[] ivBytes = password.GetBytes(symmetricAlgorithm.BlockSize / 8);
        var encryptor = symmetricAlgorithm.CreateEncryptor(keyBytes, ivBytes);

		// Write to memory
		using (var encrypted = new MemoryStream())
		using (var cs = new CryptoStream(encrypted, encryptor, CryptoStreamMode.Write))
		using (var sw = new StreamWriter(cs, Encoding.Unicode))
		{
			sw.Write(strPlainText);
			// Disposing the writer and CryptoStream writes the final padded block before the
			// buffer is read.
			sw.Dispose();
			cs.Dispose();

			// Get encrypted array of bytes.
			return Convert.ToBase64String(encrypted.ToArray());
		}
	}
	public static string DecryptText<T>(string strCipherText, string strPassPhrase, string strInitVector) where T : SymmetricAlgorithm, new()
	{
		DeriveBytes password = new Rfc2898DeriveBytes(strPassPhrase, Encoding.Unicode.GetBytes(strInitVector));

		// Setup
		SymmetricAlgorithm symmetricAlgorithm = new T();
		byte[] keyBytes = password.GetBytes(symmetricAlgorithm.KeySize / 8);
		byte[] ivBytes = password.GetBytes(symmetricAlgorithm.BlockSize / 8);
		ICryptoTransform decryptor = symmetricAlgorithm.CreateDecryptor(keyBytes, ivBytes);

		// Input that isn't valid Base64 throws FormatException here. A wrong passphrase or init
		// vector usually fails while reading instead.
		byte[] cipherTextBytes = Convert.FromBase64String(strCipherText);
		
		using (var encrypted = new MemoryStream(cipherTextBytes))
		using (var cs = new CryptoStream(encrypted, decryptor, CryptoStreamMode.Read))
		using (var sr = new StreamReader(cs, Encoding.Unicode))
		{
			return sr.ReadToEnd();
		}
	}
}
