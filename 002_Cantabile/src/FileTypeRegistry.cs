/*
 * Writes or removes HKEY_CLASSES_ROOT entries that link file extensions to a program's icon and
 * open command. It returns 0 on success or on a skipped register, and -1 if anything throws. The
 * private helpers wrap RegistryKey calls: deleting a key tree and deleting a value both tolerate
 * missing keys, a read returns empty when the key or value is absent, and a write creates the
 * subkey or throws.
 */
using System;
using System.Runtime.Versioning;
using Microsoft.Win32;

[SupportedOSPlatform("windows")]
static class FileTypeRegistry
{
	/// <summary>
	/// Quotes the exe path and "%1" but appends arguments unchanged; null or empty arguments are
	/// dropped by JoinArguments. Example: exePath C:\Tools\x.exe with "/open" gives
	/// "C:\Tools\x.exe" /open "%1", each quoted part wrapped in double quotes.
	/// </summary>
	public static string BuildCommand(string exePath, string arguments)
	{
		return CommandLineQuoting.JoinArguments(new string[]
		{
			CommandLineQuoting.QuoteArgument(exePath),
			arguments,
			CommandLineQuoting.QuoteArgument("%1")
		});
	}

	public static int RegisterFileType(bool registerOrUnregister, bool forceReplace, string nameKey, string descriptionKey, string exePath, string extKey, string optionalAltExtKey, string optionalSecondAltExtKey, string iconPath, string extraArgs)
	{
		try
		{
			// Built once and reused for every open-command value written below.
			string command = BuildCommand(exePath, extraArgs);

			// Remove existing extensions
			DeleteKeyTree(Registry.ClassesRoot, nameKey + "\\shell");
			// These two deletions run on every call, in both branches, before the forceReplace
			// check.
			DeleteKeyTree(Registry.ClassesRoot, nameKey + "\\open");

			if (registerOrUnregister)
			{
				// Without forceReplace, a non-empty default value under ".ext" means the extension
				// is already claimed, so nothing more is written.
				if (!forceReplace && !string.IsNullOrEmpty(GetKeyValue(Registry.ClassesRoot, "." + extKey, string.Empty)))
					return 0;

				// Create main key
				SetKeyValue(Registry.ClassesRoot, "." + extKey, string.Empty, nameKey + StringDecoder.GetString(1409881566));
				// Each name-side write appends a decoded suffix to nameKey; the unregister branch
				// deletes using the same suffix.
				SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881566), string.Empty, descriptionKey + StringDecoder.GetString(1409881578));
				// The icon path is wrapped between two copies of the same decoded string.
				SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881593), string.Empty, StringDecoder.GetString(1410066290) + iconPath + StringDecoder.GetString(1410066290));

				// Create open command
				SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881105), string.Empty, command);
				DeleteKeyTree(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881138));

				// Create optional alt extension file type
				if (!string.IsNullOrEmpty(optionalAltExtKey))
				{
					// The alternate extension points to its own name-side key, which gets its own
					// description, icon and open command.
					SetKeyValue(Registry.ClassesRoot, "." + optionalAltExtKey, string.Empty, nameKey + StringDecoder.GetString(1409881171));
					SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881171), string.Empty, StringDecoder.GetString(1409881180));
					SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881215), string.Empty, StringDecoder.GetString(1410066290) + iconPath + StringDecoder.GetString(1410066290));
					SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881236), string.Empty, command);

					DeleteKeyTree(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881274));
				}

				// Create optional second alt extension file type
				if (!string.IsNullOrEmpty(optionalSecondAltExtKey))
				{
					SetKeyValue(Registry.ClassesRoot, "." + optionalSecondAltExtKey, string.Empty, nameKey + StringDecoder.GetString(1409881304));
					SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881304), string.Empty, descriptionKey + StringDecoder.GetString(1409881325));
					SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881857), string.Empty, StringDecoder.GetString(1410066290) + iconPath + StringDecoder.GetString(1410066290));
					SetKeyValue(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881890), string.Empty, command);
				}

				// Done
				DeleteKeyValue(Registry.ClassesRoot, StringDecoder.GetString(1409881924), exePath);
			}
			else
			{
				// Removes the extension key and its matching name-side key for each extension that
				// is non-empty; missing keys are ignored.
				DeleteKeyTree(Registry.ClassesRoot, "." + extKey);
				DeleteKeyTree(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881566));
				if (!string.IsNullOrEmpty(optionalAltExtKey))
				{
					DeleteKeyTree(Registry.ClassesRoot, "." + optionalAltExtKey);
					DeleteKeyTree(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881171));
				}
				if (!string.IsNullOrEmpty(optionalSecondAltExtKey))
				{
					DeleteKeyTree(Registry.ClassesRoot, "." + optionalSecondAltExtKey);
					DeleteKeyTree(Registry.ClassesRoot, nameKey + StringDecoder.GetString(1409881304));
				}
			}

			return 0;
		}
		catch
		{
			// Nothing is rolled back, so writes made before the exception remain.
			return -1;
		}
	}

	static void DeleteKeyTree(RegistryKey masterkeyPath, string keyPath)
	{
		try
		{
			// Passing false means a missing subkey does not throw; any ArgumentException is
			// ignored, and other exceptions reach the caller's catch.
			masterkeyPath.DeleteSubKeyTree(keyPath, false);
		}
		catch (ArgumentException)
		{
			// Key doesn't exist
		}
	}

	static void SetKeyValue(RegistryKey masterkeyPath, string keyPath, string name, string value)
	{
		// CreateSubKey returns null on failure, which becomes an exception and therefore a -1
		// result.
		using (RegistryKey key = masterkeyPath.CreateSubKey(keyPath, true) ?? throw new InvalidOperationException("Failed to create registry subkey " + keyPath))
		{
			key.SetValue(name, value, RegistryValueKind.String);
		}
	}
	static string GetKeyValue(RegistryKey masterkeyPath, string keyPath, string name)
	{
		using (RegistryKey key = masterkeyPath.OpenSubKey(keyPath, false))
		{
			if (key == null)
				return string.Empty;

			// A value that is not a string also reads as empty.
			return key.GetValue(name) as string ?? string.Empty;
		}
	}

	static void DeleteKeyValue(RegistryKey masterkeyPath, string keyPath, string name)
	{
		try
		{
			using (RegistryKey key = masterkeyPath.OpenSubKey(keyPath, true))
			{
				// The null-conditional skips a key that cannot be opened, and false keeps a
				// missing value from throwing.
				key?.DeleteValue(name, false);
			}
		}
		catch
		{
		}
	}
}
