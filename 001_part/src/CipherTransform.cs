using System.Security.Cryptography;

/// <summary>
/// The decrypting transform that AuthenticatedDecryptStream reads through: a crypto transform
/// that also gives the MAC of the data it has transformed.
/// </summary>
internal interface CipherTransform : ICryptoTransform
{
    byte[] GetMACDataBytes();
}
