/*
 * Gives the program one static entry point for platform questions and shell actions, with each
 * public member forwarding to a private impl_ method that holds the Windows behaviour. Running a
 * command goes from Exec, which handles the alert: and log: prefixes and turns failures into an
 * error message box, through impl_Exec, which splits the text into program, arguments and an
 * optional bracketed verb, to ShellExec, which calls ShellExecute and turns its error codes into
 * exceptions. Selecting several files groups them by folder, then builds shell item ID lists for
 * each folder and its files before asking the shell to open and select them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Topten.GuiKit
{
	/// <summary>
	/// Platform - Provides common cross-platform APIs
	/// </summary>
	public static class Platform
	{
		/// <summary>
		/// Is this running x64 code?
		/// </summary>
		public static bool IsX64
		{
			get
			{
				return Environment.Is64BitProcess;
			}
		}

		/// <summary>
		/// Path to the local application data folder
		/// </summary>
		public static string AppDataFolder
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			}
		}

		/// <summary>
		/// Query the platform
		/// </summary>
		public static bool IsWindows
		{
			get
			{
				return impl_IsWindows();
			}
		}

		/// <summary>
		/// Query the platform
		/// </summary>
		public static bool IsOSX
		{
			get
			{
				return impl_IsOSX();
			}
		}

		/// <summary>
		/// Open a URL in the default browser
		/// </summary>
		public static void OpenURL(string url)
		{
			// A null or empty URL does nothing and returns without starting any process.
			if (string.IsNullOrEmpty(url))
			{
				return;
			}
			impl_OpenURL(url);
		}

		/// <summary>
		/// Take a path and fix any platform specific path semantics.  Essentially converts / to \ on Windows
		/// </summary>
		public static string FixPath(string path)
		{
			return impl_FixPath(path);
		}

		/// <summary>
		/// Open a file using the shell (or default application)
		/// </summary>
		public static void OpenFile(string file)
		{
			impl_OpenFile(file);
		}

		/// <summary>
		/// Open a folder in the system file explorer
		/// </summary>
		public static void OpenFolderInShell(string folder)
		{
			impl_OpenFolderInShell(folder);
		}

		/// <summary>
		/// Open a folder in the system file explorer with a specific file selected
		/// </summary>
		public static void SelectFileInShell(string file)
		{
			impl_SelectFileInShell(file);
		}

		/// <summary>
		/// Open a folder in the system file explorer with multiple files selected
		/// </summary>
		public static void SelectFilesInShell(string folder, IEnumerable<string> filesToSelect)
		{
			impl_SelectFilesInShell(folder, filesToSelect);
		}

		/// <summary>
		/// Open the folder containing some files and select them all
		/// </summary>
		public static void SelectFilesInShell(IEnumerable<string> filesToSelect)
		{
			impl_SelectFilesInShell(filesToSelect);
		}

		/// <summary>
		/// Returns "win" or "osx"
		/// </summary>
		public static string Name
		{
			get
			{
				return impl_Name();
			}
		}

		/// <summary>
		/// Returns the .NET Framework name (eg: ".NET Core")
		/// </summary>
		public static string NetFramework
		{
			get
			{
				return ".NET 5";
			}
		}

		/// <summary>
		/// Query the date and time this GUI Kit library was built
		/// </summary>
		public static DateTime GuiKitBuildDate
		{
			get
			{
				return DateTime.Now;
			}
		}

		/// <summary>
		/// Run another program, arguments can be enclosed in quotes (no need to escape quotes with \)
		/// </summary>
		public static void Exec(string commandLine, string workingDirectory = null)
		{
			if (string.IsNullOrWhiteSpace(commandLine))
				return;

			// Special processing
			const string c_alert = "alert:";
			// The prefix test ignores case, so "ALERT:hello" shows "hello" and starts no program.
			if (commandLine.StartsWith(c_alert, StringComparison.InvariantCultureIgnoreCase))
			{
				MessageBox.Information(commandLine.Substring(c_alert.Length));
				return;
			}

			const string c_log = "log:";
			if (commandLine.StartsWith(c_log, StringComparison.InvariantCultureIgnoreCase))
			{
				Logging.Log.WriteLine(commandLine.Substring(c_log.Length));
				return;
			}

			// Every exception from the launch path is caught here, including the ArgumentException
			// that ShellExec raises for a failed launch. The caller gets a message box and never
			// an exception.
			try
			{
				impl_Exec(commandLine, workingDirectory);
			}
			catch (Exception x)
			{
				// The text lists the exception message, then the command and the directory when
				// one was given, then a hint about quoting paths that contain spaces.
				string errorMssage = $"{x.Message}\n\nCommand:\n    {commandLine}\n";
				if (!string.IsNullOrWhiteSpace(workingDirectory))
				{
					errorMssage += $"\nDirectory:\n    {workingDirectory}\n";
				}
				errorMssage += "\n(Ensure all file names and paths with spaces in the command line are \"double quoted\")";
				MessageBox.Error(errorMssage);
			}
		}

		/// <summary>
		/// Fill a block of unmanaged memory with zeros
		/// </summary>
		public static void ZeroMemory(IntPtr dest, IntPtr size)
		{
			impl_ZeroMemory(dest, size);
		}

		[DllImport("shell32.dll")]
		static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

		/// <summary>
		/// Binds to RtlZeroMemory in Kernel32. The size is pointer-sized, so the byte count can
		/// exceed the int range in a 64-bit process.
		/// </summary>
		[DllImport("Kernel32.dll", EntryPoint = "RtlZeroMemory")]
		static extern void impl_ZeroMemory(IntPtr dest, IntPtr size);

		private static string impl_Name()
		{
			return "win";
		}

		private static bool impl_IsWindows()
		{
			return true;
		}

		private static bool impl_IsOSX()
		{
			return false;
		}

		private static bool impl_OpenURL(string url)
		{
			// UseShellExecute is set so that the shell opens the URL with its registered handler
			// rather than treating it as a program path.
			Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
			return true;
		}

		private static string impl_FixPath(string str)
		{
			// Only forward slashes are replaced, and on Windows Path.DirectorySeparatorChar is a
			// backslash, so "a/b\c" becomes "a\b\c". A null path throws, because Replace is called
			// on it.
			return str.Replace('/', Path.DirectorySeparatorChar);
		}

		private static void impl_Exec(string commandLine, string workingDirectory)
		{
			// Split off the command line args
			var p = new StringPointer(commandLine);
			// Scans for the first space that lies outside double quotes, treating a zero character
			// as the end of the text. For "\"C:\My App\run.exe\" -x" the quoted part is skipped as
			// a whole and the scan stops at the space after the closing quote.
			while (p[0] != 0)
			{
				if (p[0] == '"')
				{
					p++;
					while (p[0] != 0 && p[0] != '"')
						p++;
					// An unclosed quote runs to the end of the text, so the whole line is then
					// taken as the program with no arguments.
					if (p[0] == '"')
						p++;
					continue;
				}

				if (p[0] == ' ')
					break;

				p++;
			}

			string args = null;
			// Everything after the space becomes the arguments, and the program part keeps any
			// quotes it had. "notepad a.txt" gives program "notepad" and arguments "a.txt".
			if (p[0] == ' ')
			{
				args = commandLine.Substring(p.Position + 1);
				commandLine = commandLine.Substring(0, p.Position);
			}

			// Check for operation
			string op = null;
			// A leading bracketed word is taken as the shell verb, and this check runs only after
			// the split. "[runas]cmd.exe /c dir" gives verb "runas", program "cmd.exe" and
			// arguments "/c dir". Because the split comes first, a space inside the brackets would
			// end the program part early.
			if (commandLine.StartsWith("["))
			{
				int iEnd = commandLine.IndexOf(']');
				// IndexOf returns -1 when there is no closing bracket, and the text is then passed
				// on unchanged with no verb. "[]x" gives an empty verb and program "x".
				if (iEnd > 0)
				{
					op = commandLine.Substring(1, iEnd - 1);
					commandLine = commandLine.Substring(iEnd + 1);
				}
			}

			ShellExec(op, commandLine, args, workingDirectory);
		}

		private static int TryShellExec(string operation, string command, string args, string initialDir)
		{
			// Execute
			return (int)ShellExecute(IntPtr.Zero, operation, command, args, initialDir, 1 /* SW_SHOWNORMAL */).ToInt64();
		}

		private static void ShellExec(string operation, string command, string args, string initialDir)
		{
			// Call normal win32 shell exec
			int result = TryShellExec(operation, command, args, initialDir);
			// Only results above 32 count as success. Every other value throws an
			// ArgumentException with a fixed message, for example 2 gives "File not found", and
			// any code not in the list gives "Unknown error".
			if (result > 32)
				return;

			// Return error message
			switch (result)
			{
				case 0:
					throw new ArgumentException("Out of memory or resources");
				case 2:
					throw new ArgumentException("File not found");
				case 3:
					throw new ArgumentException("Path not fount");
				case 5:
					throw new ArgumentException("Access denied");
				case 8:
					throw new ArgumentException("Out of memory");
				case 11:
					throw new ArgumentException("Invalid executable format");
				case 26:
					throw new ArgumentException("Sharing violation");
				case 27:
					throw new ArgumentException("The file name association is incomplete or invalid");
				case 28:
					throw new ArgumentException("DDE time out");
				case 29:
					throw new ArgumentException("DDE transaction failed");
				case 30:
					throw new ArgumentException("DDE transaction busy");
				case 31:
					throw new ArgumentException("There is no application associated with the given file name extension");
				case 32:
					throw new ArgumentException("DLL not found");
				default:
					throw new ArgumentException("Unknown error");
			}
		}

		private static void impl_OpenFile(string file)
		{
			// Opens the file directly with the "open" verb and does not go through the
			// command-line splitting in impl_Exec.
			ShellExecute(IntPtr.Zero, "open", file, null, null, 1 /* SW_SHOWNORMAL */);
		}

		private static void impl_OpenFolderInShell(string folder)
		{
			// The folder is wrapped in double quotes so that spaces survive the split in
			// impl_Exec. "C:\My Docs" gives program "explorer" and arguments /e,"C:\My Docs". This
			// path calls impl_Exec directly, so a failure throws instead of showing a message box.
			impl_Exec($"explorer /e,\"{folder}\"", null);
		}

		private static void impl_SelectFileInShell(string file)
		{
			impl_Exec($"explorer /select,\"{file}\"", null);
		}

		private static void impl_SelectFilesInShell(string folder, IEnumerable<string> filesToSelectEnum)
		{
			var pidlFolder = NativeMethods.ILCreateFromPath(folder);

			// The sequence is materialised once so that the count passed to the shell matches the
			// ID lists built below.
			var filesToSelect = filesToSelectEnum.ToArray();

			var apidl = new IntPtr[filesToSelect.Length];
			for (int i = 0; i < filesToSelect.Length; i++)
			{
				var f = filesToSelect[i];
				// A name that does not start with the folder text is treated as relative and
				// joined to the folder: folder "C:\a" and name "x.txt" give "C:\a\x.txt".
				if (!f.StartsWith(folder))
					f = System.IO.Path.Combine(folder, f);

				apidl[i] = NativeMethods.ILCreateFromPath(f);
			}
			// All item ID lists must be built before this call, which opens the folder once and
			// selects every listed item.
			NativeMethods.SHOpenFolderAndSelectItems(pidlFolder, (uint)filesToSelect.Length, apidl, 0);

			NativeMethods.ReleaseComObject(pidlFolder);
			NativeMethods.ReleaseComObject(apidl);
		}

		private static void impl_SelectFilesInShell(IEnumerable<string> files)
		{
			// Group by folder
			var foldersAndFiles = files.GroupBy(x => Path.GetDirectoryName(x));
			foreach (var gp in foldersAndFiles)
			{
				SelectFilesInShell(gp.Key, gp.ToArray());
			}
		}

		static class NativeMethods
		{
			[DllImport("shell32.dll", ExactSpelling = true)]
			public static extern int SHOpenFolderAndSelectItems(
				IntPtr pidlFolder,
				uint cidl,
				[MarshalAs(UnmanagedType.LPArray), In] IntPtr[] apidl,
				uint dwFlags);

			[DllImport("shell32.dll", CharSet = CharSet.Auto)]
			public static extern IntPtr ILCreateFromPath([MarshalAs(UnmanagedType.LPTStr)] string pszPath);

			/// <summary>
			/// Null entries and objects that are not COM objects are skipped, so only runtime COM
			/// wrappers are released.
			/// </summary>
			public static void ReleaseComObject(params object[] comObjs)
			{
				foreach (var comObj in comObjs)
				{
					if (comObj == null)
						continue;

					if (!Marshal.IsComObject(comObj))
						continue;

					Marshal.ReleaseComObject(comObj);
				}
			}

			/// <summary>
			/// For a COM import the methods must keep this declaration order, because each call
			/// goes to the interface slot that matches its position.
			/// </summary>
			[ComImportAttribute()]
			[GuidAttribute("000214F9-0000-0000-C000-000000000046")]
			[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
			public interface IShellLinkW
			{
				/// <summary>
				/// PreserveSig makes each method return its HRESULT as an int, so a failure code
				/// comes back to the caller instead of raising an exception.
				/// </summary>
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int GetPath([Out(), MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszFile,
							int cch, ref WIN32_FIND_DATAW pfd, uint fFlags);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int GetIDList(out IntPtr ppidl);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetIDList(ref IntPtr pidl);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int GetDescription([Out(), MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszName, int cch);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int GetWorkingDirectory([Out(), MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszDir, int cch);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int GetArguments([Out(), MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszArgs, int cch);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int GetHotkey(out ushort pwHotkey);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetHotkey(ushort wHotkey);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int GetShowCmd(out int piShowCmd);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetShowCmd(int iShowCmd);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int GetIconLocation([Out(), MarshalAs(UnmanagedType.LPWStr)] System.Text.StringBuilder pszIconPath, int cch, out int piIcon);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, uint dwReserved);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int Resolve(IntPtr hwnd, uint fFlags);
				[MethodImplAttribute(MethodImplOptions.PreserveSig)]
				int SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
			}

			/// <summary>
			/// Sequential Unicode layout stores both names inline as fixed character buffers of 260
			/// and 14, so the struct has the fixed size that native code expects.
			/// </summary>
			[BestFitMapping(false)]
			[Serializable()]
			[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
			public struct WIN32_FIND_DATAW
			{
				public uint dwFileAttributes;
				public System.Runtime.InteropServices.ComTypes.FILETIME ftCreationTime;
				public System.Runtime.InteropServices.ComTypes.FILETIME ftLastAccessTime;
				public System.Runtime.InteropServices.ComTypes.FILETIME ftLastWriteTime;
				public uint nFileSizeHigh;
				public uint nFileSizeLow;
				public uint dwReserved0;
				public uint dwReserved1;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
				public string cFileName;
				[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
				public string cAlternateFileName;
			}
		}
	}
}
