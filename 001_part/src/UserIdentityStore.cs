/*
 * Holds an email address and license key persisted in a file under the user data folder. The
 * constructor loads that file, whose userIdentity entry carries the data as encrypted serialized
 * text; the property setter decrypts and deserializes it, and the getter serializes and encrypts
 * the current data. Load errors are swallowed, so a missing file keeps the empty default and a bad
 * payload leaves null.
 */
using System.IO;
using System.Security.Cryptography;

public sealed class UserIdentityStore
{
	LicenseInfo RegistrationDataFromRegistry = new LicenseInfo();

	public UserIdentityStore()
	{
		Load();
	}

	void Load()
	{
		try
		{
			FileSerializer.LoadFromFile(GetFileName(), this, LoadMode.Default);
		}
		catch
		{
		}
	}

	static string GetFileName()
	{
		// The folder and file names come from StringTable entries.
		return Path.Combine(Cantabile.Platform.GetUserDataFolder(), StringTable.Get(-695671339), StringTable.Get(-695670237));
	}

	public string GetEmailAddress()
	{
		// Returns null when the stored data could not be decrypted.
		return RegistrationDataFromRegistry != null ? RegistrationDataFromRegistry.EmailAddress : null;
	}

	public string GetLicenseKey()
	{
		return RegistrationDataFromRegistry != null ? RegistrationDataFromRegistry.LicenseKey : null;
	}

	[SerializeName("userIdentity")]
	public string userIdentity
	{
		get
		{
			// The same passphrase and salt source are used here and in the setter, so saved text
			// can be read back.
			return StringCipher.EncryptText<RijndaelManaged>(FileSerializer.SaveToString(RegistrationDataFromRegistry, LoadMode.Default), "ENCRYPTION-KEY-PLACEHOLDER", SaltSource.GetSalt());
		}

		set
		{
			try
			{
				string data = StringCipher.DecryptText<RijndaelManaged>(value, "ENCRYPTION-KEY-PLACEHOLDER", SaltSource.GetSalt());
				RegistrationDataFromRegistry = FileSerializer.LoadFromString<LicenseInfo>(data, LoadMode.Default);
			}
			catch
			{
				// A failed decrypt or parse leaves no data, so both getters then return null.
				RegistrationDataFromRegistry = null;
			}
		}
	}

	public sealed class LicenseInfo
	{
		[SerializeName("EmailAddress")]
		public string EmailAddress;

		[SerializeName("LicenseKey")]
		public string LicenseKey;
	}
}
