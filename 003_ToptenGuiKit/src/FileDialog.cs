global using FolderDialog = Topten.GuiKit.FileDialog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// The system's dialogs for choosing a file to open or save, or a folder
    /// </summary>
    public class FileDialog
    {
        /// <summary>
        /// The window the dialog belongs to (the active window if null)
        /// </summary>
        public Window Owner { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The file types offered, as pairs of a description and a pattern (eg: "Songs", "*.song")
        /// </summary>
        public string[] LoadFileTypes { get; set; }

        /// <summary>
        /// The folder the dialog opens in
        /// </summary>
        public string Directory { get; set; }

        /// <summary>
        /// The file chosen (and the name the dialog starts with)
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// All the files chosen
        /// </summary>
        public List<string> FileNames { get; private set; }

        /// <summary>
        /// The folder chosen by <see cref="Prompt"/> (and the one it starts in)
        /// </summary>
        public string Folder { get; set; }

        /// <summary>
        /// Whether <see cref="PromptOpen"/> lets more than one file be chosen (all of them in <see cref="FileNames"/>)
        /// </summary>
        public bool MultiSelect { get; set; }

        // The Windows FOS_ options
        const uint FOS_OVERWRITEPROMPT = 0x00000002;
        const uint FOS_PICKFOLDERS = 0x00000020;
        const uint FOS_ALLOWMULTISELECT = 0x00000200;
        const uint FOS_FORCEFILESYSTEM = 0x00000040;
        const uint FOS_PATHMUSTEXIST = 0x00000800;
        const uint FOS_FILEMUSTEXIST = 0x00001000;

        static readonly Guid CLSID_FileOpenDialog = new Guid("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7");
        static readonly Guid CLSID_FileSaveDialog = new Guid("C0B4E2F3-BA21-4773-8DBA-335EC946EB8B");

        /// <summary>
        /// Asks for a file to open; false if cancelled
        /// </summary>
        public bool PromptOpen()
        {
            return PromptFile(CLSID_FileOpenDialog, FOS_FORCEFILESYSTEM | FOS_PATHMUSTEXIST | FOS_FILEMUSTEXIST | (MultiSelect ? FOS_ALLOWMULTISELECT : 0));
        }

        /// <summary>
        /// Asks for a file to save to (confirming the replacement of one that exists); false if cancelled
        /// </summary>
        public bool PromptSave()
        {
            return PromptFile(CLSID_FileSaveDialog, FOS_FORCEFILESYSTEM | FOS_PATHMUSTEXIST | FOS_OVERWRITEPROMPT);
        }

        /// <summary>
        /// Asks for a folder; false if cancelled
        /// </summary>
        public bool Prompt()
        {
            var dialog = (WinApi.IFileDialog)Activator.CreateInstance(Type.GetTypeFromCLSID(CLSID_FileOpenDialog));
            var result = CommonItemDialog.Prompt(dialog, FOS_FORCEFILESYSTEM | FOS_PATHMUSTEXIST | FOS_PICKFOLDERS, Title, null, Folder, Owner);
            if (result == null)
                return false;
            Folder = result[0];
            return true;
        }

        bool PromptFile(Guid clsid, uint options)
        {
            var dialog = (WinApi.IFileDialog)Activator.CreateInstance(Type.GetTypeFromCLSID(clsid));
            var initialFolder = Directory ?? (FileName == null ? null : Path.GetDirectoryName(FileName));
            var strings = new List<IntPtr>();
            IntPtr specs = IntPtr.Zero;
            try
            {
                var result = CommonItemDialog.Prompt(dialog, options, Title, null, initialFolder, Owner, d =>
                {
                    if (FileName != null)
                        d.SetFileName(Path.GetFileName(FileName));

                    // COMDLG_FILTERSPEC pairs of string pointers
                    if (LoadFileTypes != null && LoadFileTypes.Length >= 2)
                    {
                        int count = LoadFileTypes.Length / 2;
                        specs = Marshal.AllocHGlobal(IntPtr.Size * 2 * count);
                        for (int i = 0; i < count * 2; i++)
                        {
                            var s = Marshal.StringToHGlobalUni(LoadFileTypes[i]);
                            strings.Add(s);
                            Marshal.WriteIntPtr(specs, i * IntPtr.Size, s);
                        }
                        d.SetFileTypes((uint)count, specs);

                        // A save dialog adds the first type's extension to a name typed without one
                        var ext = Path.GetExtension(LoadFileTypes[1].Split(';')[0]);
                        if (!string.IsNullOrEmpty(ext) && ext != ".*")
                            d.SetDefaultExtension(ext.TrimStart('.'));
                    }
                });

                if (result == null)
                    return false;
                FileNames = result;
                FileName = result[0];
                return true;
            }
            finally
            {
                strings.ForEach(Marshal.FreeHGlobal);
                if (specs != IntPtr.Zero)
                    Marshal.FreeHGlobal(specs);
            }
        }
    }
}
