/*
 * Loads a stored email address and license key from a JSON file under the local application data
 * folder. In that file they are kept encrypted with a fixed password and a per-machine value.
 */
using Topten.JsonKit;
using System;
using System.Reflection;
using System.IO;
using System.Security.Cryptography;

namespace Cantabile
{
	public class EmailFromLicense
	{
		const string encryptionPassword = "ENCRYPTION_PASSWORD_PLACEHOLDER";
		public EmailFromLicense()
		{
			Load();
		}

		void Load()
		{
			try
			{
				// Any read or parse failure is ignored, leaving the empty default identity.
				Json.ParseFileInto(StoreFileName, this);
			}
			catch
			{
			}
		}

		static string StoreFileName
		{
			get
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Example Vendor", "Cantabile3.licenses");
			}
		}

		public string EmailAddress
		{
			get { return _userIdentity.EmailAddress; }
		}

		public string LicenseKey
		{
			get { return _userIdentity.LicenseKey; }
		}

		[Json("userIdentity")]
		[Obfuscation(Exclude=false, Feature="virtualization")]
		public string userIdentity
		{
			get
			{
				// The identity is serialized through this property. Its JSON is encrypted with
				// MachineId.GetLong(), so the stored text only decrypts with that same value.
				return CipherUtility.Encrypt<RijndaelManaged>(Json.Format(_userIdentity), encryptionPassword, MachineId.GetLong());
			}
			set
			{
				try
				{
					var j = CipherUtility.Decrypt<RijndaelManaged>(value, encryptionPassword, MachineId.GetLong());
					_userIdentity = Json.Parse<UserIdentity>(j);
				}
				catch
				{
					// A value that fails to decrypt or parse leaves the identity null.
					_userIdentity=null;
				}
			}
		}

		public class UserIdentity
		{
			[Json("EmailAddress")] public string EmailAddress;
			[Json("LicenseKey")] public string LicenseKey;
		}
		UserIdentity _userIdentity = new UserIdentity();
	}
}
