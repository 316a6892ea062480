/*
 * Holds the program's command-line settings and fills them in from the argument list.
 * ParseArguments passes each argument to ParseArgument. ParseArgument either sets fields from a
 * switch or stores a positional argument in one of three slots, chosen by its file kind. Once
 * every argument has been tried, ParseArguments checks the options against each other. Getters are
 * public and setters private, so only parsing changes the state. BuildSummary turns the directory
 * and config options, plus optionally a trace switch, back into one argument string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;

internal sealed class CommandLineOptions
{
	public static CommandLineOptions Instance;

	private string configFile;

	private bool visible;

	private bool interactive;

	private bool minimized;

	private bool detached;

	private bool locked;

	private string inputPath;

	private string outputPath;

	private string serverName;

	private string userName;

	private bool verbose;

	private bool silent;

	/// <summary>
	/// Stays 0 if the switch never appears, and becomes -1 when the switch appears without a valid
	/// integer.
	/// </summary>
	private int threadCount;

	private bool dump;

	private bool trace;

	private bool profile;

	private string rootDirectory;

	private string logDirectory;

	/// <summary>
	/// Zero means no timeout was given; HasAnyOption treats any non-zero value as an option.
	/// </summary>
	private uint timeoutTicks;

	private string urlPrefix;

	/// <summary>
	/// Null until the port switch is parsed; HasListenPort and the wait-for-input check rely on
	/// that.
	/// </summary>
	private int? listenPort;

	private bool waitForInput;

	public string GetConfigFile()
	{
		return configFile;
	}

	private void SetConfigFile(string value)
	{
		configFile = value;
	}

	public bool GetVisible()
	{
		return visible;
	}

	private void SetVisible(bool value)
	{
		visible = value;
	}

	public bool GetInteractive()
	{
		return interactive;
	}

	private void SetInteractive(bool value)
	{
		interactive = value;
	}

	public bool GetMinimized()
	{
		return minimized;
	}

	private void SetMinimized(bool value)
	{
		minimized = value;
	}

	public bool GetDetached()
	{
		return detached;
	}

	private void SetDetached(bool value)
	{
		detached = value;
	}

	public bool GetLocked()
	{
		return locked;
	}

	private void SetLocked(bool value)
	{
		locked = value;
	}

	public string GetInputPath()
	{
		return inputPath;
	}

	private void SetInputPath(string value)
	{
		inputPath = value;
	}

	public string GetOutputPath()
	{
		return outputPath;
	}

	private void SetOutputPath(string value)
	{
		outputPath = value;
	}

	public string GetServerName()
	{
		return serverName;
	}

	private void SetServerName(string value)
	{
		serverName = value;
	}

	public string GetUserName()
	{
		return userName;
	}

	private void SetUserName(string value)
	{
		userName = value;
	}

	public bool GetVerbose()
	{
		return verbose;
	}

	private void SetVerbose(bool value)
	{
		verbose = value;
	}

	public bool GetSilent()
	{
		return silent;
	}

	private void SetSilent(bool value)
	{
		silent = value;
	}

	public int GetThreadCount()
	{
		return threadCount;
	}

	private void SetThreadCount(int value)
	{
		threadCount = value;
	}

	public bool GetDump()
	{
		return dump;
	}

	private void SetDump(bool value)
	{
		dump = value;
	}

	public bool GetTrace()
	{
		return trace;
	}

	private void SetTrace(bool value)
	{
		trace = value;
	}

	public bool GetProfile()
	{
		return profile;
	}

	private void SetProfile(bool value)
	{
		profile = value;
	}

	public string GetRootDirectory()
	{
		return rootDirectory;
	}

	private void SetRootDirectory(string value)
	{
		rootDirectory = value;
	}

	public string GetLogDirectory()
	{
		return logDirectory;
	}

	private void SetLogDirectory(string value)
	{
		logDirectory = value;
	}

	public uint GetTimeoutTicks()
	{
		return timeoutTicks;
	}

	private void SetTimeoutTicks(uint value)
	{
		timeoutTicks = value;
	}

	public string GetUrlPrefix()
	{
		return urlPrefix;
	}

	private void SetUrlPrefix(string value)
	{
		urlPrefix = value;
	}

	public int? GetListenPort()
	{
		return listenPort;
	}

	private void SetListenPort(int? value)
	{
		listenPort = value;
	}

	public bool HasListenPort()
	{
		return GetListenPort().HasValue;
	}

	public bool GetWaitForInput()
	{
		return waitForInput;
	}

	private void SetWaitForInput(bool value)
	{
		waitForInput = value;
	}

	/// <summary>
	/// True if visible, minimized, detached or locked is set, or the timeout is non-zero.
	/// Interactive, paths and logging switches do not count.
	/// </summary>
	public bool HasAnyOption()
	{
		if (!GetVisible() && !GetMinimized() && !GetDetached() && !GetLocked())
		{
			return GetTimeoutTicks() != 0;
		}
		return true;
	}

	/// <summary>
	/// True when either dump or trace is set; profile is not included.
	/// </summary>
	public bool HasAnyTrace()
	{
		if (!GetDump())
		{
			return GetTrace();
		}
		return true;
	}

	/// <summary>
	/// A null argument is skipped and reported as success. Arguments starting with either of two
	/// prefixes are switches; everything else is positional.
	/// </summary>
	public bool ParseArgument(string arg)
	{
		if (arg == null)
		{
			return true;
		}
		if (arg.StartsWith(StringDecoder.GetString(1410052225)) || arg.StartsWith(StringDecoder.GetString(1410057326)))
		{
			// The prefix that is matched here is stripped as two characters and any other as one,
			// so the rest starts at the switch name.
			string switchText = arg.Substring(arg.StartsWith(StringDecoder.GetString(1410052233)) ? 2 : 1);
			string value = null;
			// The split happens at the first colon, so the value keeps any later colons; with no
			// colon the value stays null. Only the name is lower-cased for comparison, and the
			// value keeps its case.
			int colonIndex = switchText.IndexOf(':');
			if (colonIndex >= 0)
			{
				value = switchText.Substring(colonIndex + 1);
				switchText = switchText.Substring(0, colonIndex);
			}
			string option = switchText.ToLower();
			if (option == StringDecoder.GetString(1410052240))
			{
				SetConfigFile(value);
			}
			else if (option == StringDecoder.GetString(1410052281))
			{
				// Relative directories are made absolute against the current directory at parse
				// time.
				SetRootDirectory(Path.GetFullPath(value));
			}
			else if (option == StringDecoder.GetString(1410052300))
			{
				SetLogDirectory(Path.GetFullPath(value));
			}
			else if (option == StringDecoder.GetString(1410052259))
			{
				SetUrlPrefix(value);
			}
			else if (option == StringDecoder.GetString(1410052313))
			{
				// The port must pass ParsePort or the switch throws.
				SetListenPort(ParsePort(StringDecoder.GetString(1410053049), value));
			}
			else if (option == StringDecoder.GetString(1410052349))
			{
				SetWaitForInput(value: true);
			}
			else if (option == StringDecoder.GetString(1410052905))
			{
				// The display switches share the interactive flag, so when several are given the
				// last one decides it, while visible and minimized only ever get set.
				SetVisible(value: true);
				SetInteractive(value: true);
			}
			else if (option == StringDecoder.GetString(1410052270))
			{
				SetDetached(value: true);
			}
			else if (option == StringDecoder.GetString(1410052953))
			{
				SetVisible(value: true);
				SetInteractive(value: false);
			}
			else if (option == StringDecoder.GetString(1410052335))
			{
				SetMinimized(value: true);
				SetInteractive(value: true);
			}
			else if (option == StringDecoder.GetString(1410052973))
			{
				SetLocked(value: true);
			}
			else if (option == StringDecoder.GetString(1410044815))
			{
				SetOutputPath(value);
			}
			else if (option == StringDecoder.GetString(1410052921))
			{
				SetVerbose(value: true);
			}
			else if (option == StringDecoder.GetString(1410052937))
			{
				SetSilent(value: true);
			}
			else if (option == StringDecoder.GetString(1410052887))
			{
				int result;
				// For example, a value of 4 gives 4 threads, while a missing value or "x" gives
				// -1.
				if (value != null && int.TryParse(value, out result))
				{
					SetThreadCount(result);
				}
				else
				{
					SetThreadCount(-1);
				}
			}
			else if (option == StringDecoder.GetString(1410052990))
			{
				SetDump(value: true);
			}
			else if (option == StringDecoder.GetString(1410053016))
			{
				SetTrace(value: true);
			}
			else if (option == StringDecoder.GetString(1410053007))
			{
				SetProfile(value: true);
			}
			else if (option == StringDecoder.GetString(1410053028))
			{
				// A missing or non-numeric value makes uint.Parse throw, and ParseArguments
				// collects that exception.
				SetTimeoutTicks(uint.Parse(value));
			}
			else
			{
				// Unknown switch names throw, and the message includes the whole original
				// argument.
				throw new InvalidOperationException(string.Format(StringDecoder.GetString(1410053069), arg));
			}
			return true;
		}
		// AppEnvironment.GetFileKind picks the slot. Each of the three kinds may appear only once:
		// a second one throws, and an unrecognised kind throws a translated message.
		string fileKind = AppEnvironment.GetFileKind(arg);
		if (!(fileKind == StringDecoder.GetString(1410053098)))
		{
			if (!(fileKind == StringDecoder.GetString(1410052658)))
			{
				if (!(fileKind == StringDecoder.GetString(1410052739)))
				{
					throw new InvalidOperationException(string.Format(Localizer.Translate(StringDecoder.GetString(1410052817), null), arg));
				}
				if (GetUserName() != null)
				{
					throw new InvalidOperationException(StringDecoder.GetString(1410052756));
				}
				SetUserName(arg);
				return true;
			}
			if (GetServerName() != null)
			{
				throw new InvalidOperationException(StringDecoder.GetString(1410052683));
			}
			SetServerName(arg);
			return true;
		}
		if (GetInputPath() != null)
		{
			throw new InvalidOperationException(Localizer.Translate(StringDecoder.GetString(1410053118), null));
		}
		SetInputPath(arg);
		return true;
	}

	/// <summary>
	/// NumberStyles.None rejects signs, spaces and separators, and the result must lie in 1..65535.
	/// For example, "8080" returns 8080, while "0", "+80" or "70000" throw with the parameter name
	/// and raw value.
	/// </summary>
	private static int ParsePort(string param, string value)
	{
		if (int.TryParse(value, System.Globalization.NumberStyles.None, System.Globalization.CultureInfo.InvariantCulture, out var result) && result >= 1 && result <= 65535)
		{
			return result;
		}
		throw new InvalidOperationException(string.Format(StringDecoder.GetString(1410053396), param, value));
	}

	public bool ParseArguments(IEnumerable<string> args)
	{
		if (args == null)
		{
			return true;
		}
		// Parsing keeps going after a failure so every argument is tried. Only the first exception
		// is kept, and it is rethrown afterwards with its original stack trace; later failures are
		// dropped.
		ExceptionDispatchInfo exceptionDispatchInfo = null;
		foreach (string arg in args)
		{
			try
			{
				if (!ParseArgument(arg))
				{
					return false;
				}
			}
			catch (Exception source)
			{
				if (exceptionDispatchInfo == null)
				{
					exceptionDispatchInfo = ExceptionDispatchInfo.Capture(source);
				}
			}
		}
		exceptionDispatchInfo?.Throw();
		// These cross-checks run only when every argument parsed without error: log and root
		// directory together are refused.
		if (GetLogDirectory() != null && GetRootDirectory() != null)
		{
			throw new InvalidOperationException(StringDecoder.GetString(1410053458));
		}
		// Wait-for-input needs a listen port. The flag is cleared before throwing so the instance
		// is not left asking to wait.
		if (GetWaitForInput() && !HasListenPort())
		{
			SetWaitForInput(value: false);
			throw new InvalidOperationException(StringDecoder.GetString(1410053509));
		}
		return true;
	}

	/// <summary>
	/// A name with exactly three colon-separated parts is returned as those parts without looking
	/// up devices. For example, "a:b:c" gives ("a","b","c"). Any other name calls getDevices and
	/// matches a device by exact name, returning its type, id and name, or null when none matches.
	/// </summary>
	public static (string, string, string)? SplitTarget(string fileName, Func<IEnumerable<DeviceInfo>> getDevices)
	{
		string[] parts = fileName.Split(':');
		if (parts.Length == 3)
		{
			return (parts[0], parts[1], parts[2]);
		}
		DeviceInfo device = getDevices().FirstOrDefault((DeviceInfo candidate) => candidate.GetName() == fileName);
		if (device == null)
		{
			return null;
		}
		return (device.GetDeviceType().ToString(), device.GetId(), device.GetName());
	}

	/// <summary>
	/// Directory switches are added only when set, and the config switch only when non-empty. The
	/// trace switch is added only when both isSalvageMode and trace are true. CommandLineQuoting
	/// does the quoting and joining.
	/// </summary>
	public string BuildSummary(bool isSalvageMode)
	{
		List<string> list = new List<string>();
		if (GetLogDirectory() != null)
		{
			list.Add(CommandLineQuoting.QuoteSwitch(StringDecoder.GetString(1410053553), GetLogDirectory()));
		}
		if (GetRootDirectory() != null)
		{
			list.Add(CommandLineQuoting.QuoteSwitch(StringDecoder.GetString(1410053564), GetRootDirectory()));
		}
		if (!string.IsNullOrEmpty(GetConfigFile()))
		{
			list.Add(CommandLineQuoting.QuoteSwitch(StringDecoder.GetString(1410053589), GetConfigFile()));
		}
		if (isSalvageMode && GetTrace())
		{
			list.Add(StringDecoder.GetString(1410053607));
		}
		return CommandLineQuoting.JoinArguments(list);
	}
}
