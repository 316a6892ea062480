/*
 * Turns command-line switches into a report upload. The switches give a process id, a path to
 * attach and a closed flag. For a process id, the native library writes a minidump and reports a
 * log file, data path, title and description through OnDumpCreated. The dump, or the attached
 * file, is then zipped with its neighbouring files. The zip path goes to ReportSender.
 * ProcessArgsHandleException runs the whole sequence on a fresh instance and logs any exception
 * instead of letting it escape.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;

sealed class CrashReportLauncher
{
	uint _pid;
	string _attach;
	bool _wasClosed;
	string _logfile;
	string _data;
	string _title;
	string _description;
	string _zipfile;

	/// <summary>
	/// ProcessArgs checks _logfile right after this returns, so the zip step runs only if the
	/// callback has already stored its values by then.
	/// </summary>
	[DllImport("CantabileCore", EntryPoint = "CrashReporting_writeMiniDump")]
	private static extern bool WriteMiniDump(uint processId, MiniDumpWriter callback);
	
	private delegate void MiniDumpWriter([MarshalAs(UnmanagedType.LPWStr)]string logFile, [MarshalAs(UnmanagedType.LPWStr)]string data, [MarshalAs(UnmanagedType.LPWStr)]string title, [MarshalAs(UnmanagedType.LPWStr)]string description);
	
	public bool ParseArgument(string value)
	{
		// A null argument is skipped and counts as success.
		if (value == null)
			return true;
		
		// Separate the command and arg
		if (value.StartsWith(StringTable.Get(-695666243)) || value.StartsWith(StringTable.Get(-695667306)))
		{
			// Drops two leading characters when the value starts with the prefix tested here,
			// otherwise one.
			var stringValue = value.Substring(value.StartsWith(StringTable.Get(-695670290)) ? 2 : 1);
			string secondValue = null;
			var colonSeparator = stringValue.IndexOf(':');

			// Splits at the first colon: for "name:42" the name is "name" and the value "42".
			// Without a colon the value stays null.
			if (colonSeparator >= 0)
			{
				secondValue = stringValue.Substring(colonSeparator + 1);
				stringValue = stringValue.Substring(0, colonSeparator);
			}

			if (stringValue == StringTable.Get(-695670297))
			{
				// A switch with no value, or one that isn't numeric, makes uint.Parse throw, which
				// ends the whole run.
				_pid = uint.Parse(secondValue);
			}
			else if (stringValue == StringTable.Get(-695670279))
			{
				_attach = secondValue;
			}
			else if (stringValue == StringTable.Get(-695670321))
			{
				_wasClosed = true;
			}
			else
			{
				throw new InvalidOperationException(string.Format(StringTable.Get(-695670333), value));
			}
		}
		else
		{
			throw new InvalidOperationException(string.Format(StringTable.Get(-695669210), value));
		}
		return true;
	}
	
	public bool ParseArguments(IEnumerable<string> args)
	{
		if (args == null)
			return true;
		
		foreach (var arg in args)
		{
			if (!ParseArgument(arg))
				return false;
		}
		return true;
	}

	void CreateMiniDumpZipFile(string tempPath)
	{
		// The zip gets the dump path with its extension replaced, in the same directory.
		_zipfile = Path.ChangeExtension(tempPath, StringTable.Get(-695669122));
		
		var tempDir = Path.GetDirectoryName(tempPath);
		try
		{
			// Copies a file to a second name in the same directory, ignoring failures such as a
			// missing source or an existing target.
			File.Copy(Path.Combine(tempDir, StringTable.Get(-695669135)), Path.Combine(tempDir, StringTable.Get(-695669177)));
		}
		catch
		{
		}

		// Build list of files
		var tempFiles = new Dictionary<string, string>();
		// Keys are entry names inside the zip and values are source paths. Only tempFiles are
		// deleted afterwards.
		tempFiles.Add(Path.GetFileName(tempPath), tempPath);
		tempFiles.Add(StringTable.Get(-695669135), Path.Combine(tempDir, StringTable.Get(-695669177)));
		var extraFiles = new Dictionary<string, string>();
		extraFiles.Add(StringTable.Get(-695669167), Path.Combine(tempDir, StringTable.Get(-695669167)));
		extraFiles.Add(StringTable.Get(-695669059), Path.Combine(tempDir, StringTable.Get(-695669059)));
		var tempJson = Path.Combine(tempDir, StringTable.Get(-695669112));
		// This entry is added only when present. Every other listed file is opened directly, so a
		// missing one throws from File.OpenRead.
		if (File.Exists(tempJson))
			extraFiles.Add(StringTable.Get(-695669112), tempJson);

		// Create the zip
		using (var zip = new ZipWriter(File.Create(_zipfile)))
		{
			zip.SetMethod(CompressionMethod.Stored);
			zip.SetLevel(9);

			// Add files to it
			foreach (var kvp in tempFiles.Concat(extraFiles).Where(x => !string.IsNullOrWhiteSpace(x.Value)))
			{
				var fd = new ZipEntry(kvp.Key);
				fd.SetDateTime(DateTime.Now);
				zip.PutNextEntry(fd);
			
				using (var source = File.OpenRead(kvp.Value))
					source.CopyTo(zip);
			}

			zip.Finish();
			zip.Close();
		}

		// Delete temp files
		foreach (var tempFile in tempFiles.Values)
		{
			try
			{
				File.Delete(tempFile);
			}
			catch
			{
			}
		}
	}

	private void ProcessArgs(string[] args)
	{
		if (ParseArguments(args) == false)
			return;
		
		// Zero is the default and means no process-id switch was given.
		if (_pid != 0)
		{
			WriteMiniDump(_pid, OnDumpCreated);

			if (_logfile != null)
				CreateMiniDumpZipFile(_data);
		}

		// If both switches are given, this second zip replaces _zipfile.
		if (_attach != null)
		{
			CreateMiniDumpZipFile(_attach);
		}

		// Submit it 
		var form = new ReportSender(_zipfile, _wasClosed, _title, _description);
		form.Run();
	}

	private static void ProcessArgsHandleException(string[] args)
	{
		try
		{
			new CrashReportLauncher().ProcessArgs(args);
		}
		catch (Exception ex)
		{
			Logger.Log(ex.ToString());
		}
	}

	/// <summary>
	/// Called back by the native dump writer, and only stores the four strings for ProcessArgs.
	/// </summary>
	void OnDumpCreated(string logFile, string data, string title, string description)
	{
		_logfile = logFile;
		_data = data;
		_title = title;
		_description = description;
	}

}
