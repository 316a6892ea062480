/*
 * Wraps the Windows common item dialogs so callers get back a list of file system paths. Prompt
 * applies the options, title and starting folder, then Show runs the dialog modally and reads the
 * chosen items through GetSelection and GetFileSystemPath. When a root folder is given, Show
 * attaches an Events handler whose OnFileOk keeps the dialog open until every chosen path lies
 * inside that folder. Prompt and Show take ownership of the dialog object and release it on every
 * way out, so callers must not use it afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
	/// <summary>
	/// Shared infrastructure for the Windows IFileOpenDialog / IFileSaveDialog wrappers.
	/// </summary>
	internal static class CommonItemDialog
	{
		// Create an IShellItem from a file system path (used for default/root folders)
		public static Interop.WinApi.IShellItem CreateShellItem(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			try
			{
				var iid = typeof(Interop.WinApi.IShellItem).GUID;
				// Relative paths resolve against the current directory. Any negative HRESULT means
				// failure and yields null, as does an exception from GetFullPath.
				if (Interop.WinApi.SHCreateItemFromParsingName(Path.GetFullPath(path), IntPtr.Zero, ref iid, out var item) < Interop.WinApi.S_OK)
					return null;
				return item;
			}
			catch (Exception)
			{
				return null;
			}
		}

		// Get a file system path from an IShellItem
		public static string GetFileSystemPath(Interop.WinApi.IShellItem item)
		{
			IntPtr pszPath = IntPtr.Zero;
			try
			{
				item.GetDisplayName(WinApi.SIGDN_FILESYSPATH, out pszPath);
				return Marshal.PtrToStringUni(pszPath);
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				// The shell allocates the string with the COM task allocator, so it is freed here
				// even after a successful return.
				if (pszPath != IntPtr.Zero)
					Marshal.FreeCoTaskMem(pszPath);
			}
		}

		// Get result paths from a dialog
		public static List<string> GetSelection(Interop.WinApi.IFileDialog dialog, bool multiSelect)
		{
			var paths = new List<string>();
			// The cast means multiSelect must only be true for open dialogs, since GetResults
			// exists only on IFileOpenDialog.
			if (multiSelect)
			{
				((Interop.WinApi.IFileOpenDialog)dialog).GetResults(out var items);
				try
				{
					items.GetCount(out var count);
					for (uint i = 0; i < count; i++)
					{
						items.GetItemAt(i, out var item);
						try
						{
							// Null is added when reading an item's path fails. Show drops such
							// entries, and OnFileOk rejects the whole choice.
							paths.Add(GetFileSystemPath(item));
						}
						finally
						{
							Release(item);
						}
					}
				}
				finally
				{
					Release(items);
				}
			}
			else
			{
				dialog.GetResult(out var item);
				try
				{
					paths.Add(GetFileSystemPath(item));
				}
				finally
				{
					Release(item);
				}
			}
			return paths;
		}

		// An IFileDialogEvents implementation that enforces the SelectedFolder restriction.
		[ComVisible(true)]
		class Events : Interop.WinApi.IFileDialogEvents
		{
			private string _rootFolder;
			private bool _multiSelect;
			private string _title;

			public Events(string rootFolder, bool multiSelect, string title)
			{
				_rootFolder = rootFolder;
				_multiSelect = multiSelect;
				_title = title;
			}

			public int OnFileOk(Interop.WinApi.IFileDialog pfd)
			{
				try
				{
					var paths = GetSelection(pfd, _multiSelect);
					// Accepts only a non-empty selection with every path inside the root. An
					// exception while reading the selection falls through to the warning.
					if (paths.Count > 0 && paths.All(x => x != null && DialogPathUtils.IsInsideFolder(_rootFolder, x)))
						return Interop.WinApi.S_OK;
				}
				catch (Exception)
				{
				}

				// Show the error message
				var hwndOwner = IntPtr.Zero;
				// The dialog's own window owns the warning when available, otherwise the active
				// window does.
				try
				{
					((Interop.WinApi.IOleWindow)pfd).GetWindow(out hwndOwner);
				}
				catch (Exception)
				{
					hwndOwner = Interop.WinApi.GetActiveWindow();
				}
				Interop.WinApi.MessageBox(hwndOwner, $"Please choose a location inside \"{_rootFolder}\".", string.IsNullOrEmpty(_title) ? "Invalid location" : _title, (int)MessageBox.Icon.Warning);
				// S_FALSE keeps the dialog open so the user can choose again.
				return Interop.WinApi.S_FALSE;
			}

			public int OnFolderChanging(Interop.WinApi.IFileDialog pfd, Interop.WinApi.IShellItem psiFolder) => Interop.WinApi.S_OK;
			public int OnFolderChange(Interop.WinApi.IFileDialog pfd) => Interop.WinApi.S_OK;
			public int OnSelectionChange(Interop.WinApi.IFileDialog pfd) => Interop.WinApi.S_OK;
			public int OnTypeChange(Interop.WinApi.IFileDialog pfd) => Interop.WinApi.S_OK;
			public int OnShareViolation(Interop.WinApi.IFileDialog pfd, Interop.WinApi.IShellItem psi, out int pResponse) { pResponse = 0; return Interop.WinApi.E_NOTIMPL; }
			public int OnOverwrite(Interop.WinApi.IFileDialog pfd, Interop.WinApi.IShellItem psi, out int pResponse) { pResponse = 0; return Interop.WinApi.E_NOTIMPL; }
		}

		// Apply settings to a dialog
		public static void ApplySettings(Interop.WinApi.IFileDialog dialog, uint options, string title, string rootFolder, string initialFolder)
		{
			// The requested options and FOS_FORCEFILESYSTEM are OR'd into the dialog's current
			// options rather than replacing them.
			dialog.GetOptions(out var current);
			// FOS_FORCEFILESYSTEM
			dialog.SetOptions(current | options | 0x40u);
			if (!string.IsNullOrEmpty(title))
				dialog.SetTitle(title);

			// Set default folder
			var folder = CreateShellItem(DialogPathUtils.ChooseInitialFolder(rootFolder, initialFolder));
			if (folder == null)
			{
				// If the preferred folder cannot become a shell item, the root is tried. If both
				// fail, the dialog keeps its own default.
				folder = CreateShellItem(rootFolder);
			}
			if (folder != null)
			{
				try
				{
					dialog.SetFolder(folder);
				}
				finally
				{
					Release(folder);
				}
			}
		}

		// Show a dialog and return the selected paths (or null)
		public static List<string> Prompt(Interop.WinApi.IFileDialog dialog, uint options, string title, string rootFolder, string initialFolder, Window owner, Action<Interop.WinApi.IFileDialog> configure = null)
		{
			using (DpiContext.EnterMode(DpiMode.Window))
			{
				try
				{
					ApplySettings(dialog, options, title, rootFolder, initialFolder);
					configure?.Invoke(dialog);
				}
				catch
				{
					// Setup failed before Show could take ownership, so the dialog is released
					// here before rethrowing.
					Marshal.FinalReleaseComObject(dialog);
					throw;
				}

				var multiSelect = (options & (uint)Interop.WinApi.FOS.ALLOWMULTISELECT) != 0;
				return Show(dialog, owner, rootFolder, multiSelect, title);
			}
		}

		// Show a dialog and return the selected paths (or null)
		public static List<string> Show(Interop.WinApi.IFileDialog dialog, Window owner, string rootFolder, bool multiSelect, string title)
		{
			try
			{
				// Without an owner handle, the active window is used as the dialog's parent.
				var hwndOwner = owner?.Handle ?? IntPtr.Zero;
				if (hwndOwner == IntPtr.Zero)
					hwndOwner = Interop.WinApi.GetActiveWindow();

				// Release mouse capture so the modal dialog receives mouse input
				Interop.WinApi.CancelCapture();
				if (string.IsNullOrEmpty(rootFolder))
				{
					// No restriction - just show
					var hr = dialog.Show(hwndOwner);
					// Cancel returns null. ThrowExceptionForHR throws for any other failure code
					// and does nothing on success.
					if (hr == WinApi.HRESULT_ERROR_CANCELLED)
						return null;
					Marshal.ThrowExceptionForHR(hr);
				}
				else
				{
					// Otherwise attach an events handler and show
					var events = new Events(rootFolder, multiSelect, title);
					dialog.Advise(events, out var cookie);
					try
					{
						var hr = dialog.Show(hwndOwner);
						if (hr == WinApi.HRESULT_ERROR_CANCELLED)
							return null;
						Marshal.ThrowExceptionForHR(hr);
					}
					finally
					{
						// Runs in finally so the handler is detached even when the dialog is
						// cancelled or fails.
						dialog.Unadvise(cookie);
					}
				}

				var paths = GetSelection(dialog, multiSelect).Where(x => x != null).ToList();
				// An empty selection is reported as null, just like a cancel.
				return paths.Count > 0 ? paths : null;
			}
			finally
			{
				Marshal.FinalReleaseComObject(dialog);
			}
		}

		// Release a COM object
		public static void Release(object o)
		{
			// Drops one reference of a COM wrapper; null and plain managed objects are ignored.
			if (o != null && Marshal.IsComObject(o))
				Marshal.ReleaseComObject(o);
		}
	}
}
