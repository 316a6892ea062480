/*
 * Treats one named registry value as an on/off flag: the flag is on when the value exists under
 * the subkey and off when it is absent. Turning it on creates the subkey if needed and writes
 * DWORD 0. Both directions first delete the listed conflicting value names, skipping any name that
 * equals the toggled one.
 */
using Cantabile.Tools;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
sealed class RegistryToggle
{
	public RegistryToggle(RegistryKey root, string path, string valueName, IEnumerable<string> antithesisValueNames = null)
	{
		_root = root;
		_path = path;
		_valueName = valueName;
		_antithesisValueNames = antithesisValueNames ?? [];
	}

	/// <summary>
	/// Returns 0 on success and -1 on failure. Disabling when the subkey does not exist counts as
	/// success, because the value is already absent.
	/// </summary>
	public int SetEnabled(bool state)
	{
		try
		{
			using (var subkey = state ? _root.CreateSubKey(_path, true) : _root.OpenSubKey(_path, true))
			{
				if (subkey == null)
					return state ? -1 : 0;

				foreach (var antithesisValueName in _antithesisValueNames)
				{
					if (!String.Equals(antithesisValueName, _valueName, StringComparison.OrdinalIgnoreCase))
						subkey.DeleteValue(antithesisValueName, false);
                }

                if (state)
					subkey.SetValue(_valueName, 0, RegistryValueKind.DWord);
				else
					subkey.DeleteValue(_valueName, false);
				return 0;
			}
		}
		catch
		{
			return -1;
		}
	}

	public bool IsEnabled()
	{
		try
		{
			using (var subkey = _root.OpenSubKey(_path, false))
			{
				// Only the value's presence is tested; the stored number is ignored.
				return subkey?.GetValue(_valueName) != null;
			}
		}
		catch
		{
			return false;
		}
	}

	private readonly RegistryKey _root;
	private readonly string _path;
	private readonly string _valueName;
	private readonly IEnumerable<string> _antithesisValueNames;
}
