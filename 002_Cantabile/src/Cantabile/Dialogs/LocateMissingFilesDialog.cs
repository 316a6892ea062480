/*
 * Helps the user point missing files at their new locations. ResolvedFiles is matched to
 * MissingFiles by index, and an entry still null has not been resolved. OnBrowse prompts for the
 * selected entry and stores the chosen path. When the chosen file has the same name but sits in a
 * different folder, each other unresolved entry is resolved too, if a file with its name exists in
 * that folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Plugins;
using Cantabile.Utils;
using Cantabile.Racks;
using System.IO;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class LocateMissingFilesDialog : Dialog
    {
        public string BaseDirectory;
        public List<string> MissingFiles;
        public List<string> ResolvedFiles;
        ListBox<int> _listView;

        void OnBrowse()
        {
            // Get selected item
            int index = _listView.SelectedIndex;
            // Nothing happens when no row is selected or the index falls outside the missing list.
            if (index < 0 || index >= MissingFiles.Count)
                return;

            // Show file dialog
            var dlg = new FileDialog();
            // The first filter matches the missing file's extension, for example "*.wav"; the
            // second allows any file.
            dlg.LoadFileTypes = new string[] {
                Translation.T("Matching Files"), "*" + Path.GetExtension(MissingFiles[index]),
                Translation.T("All Files"), "*.*"
            };
            dlg.FileName = MissingFiles[index];
            if (!dlg.PromptOpen())
                return;

            ResolvedFiles[index] = dlg.FileName;
            _listView.UpdateItemAt(index);

            // If user selected a different folder and the filename didn't change
            // assume that all the other missing files are probably located in
            // the same folder
            if (String.Compare(Path.GetDirectoryName(dlg.FileName), Path.GetDirectoryName(MissingFiles[index]), true) != 0 &&
                String.Compare(Path.GetFileName(dlg.FileName), Path.GetFileName(MissingFiles[index]), true) == 0)
            {
                // Both comparisons ignore case. For example, picking new\x.wav for missing
                // old\x.wav then tries new\y.wav for missing old\y.wav.
                for (int i = 0; i < ResolvedFiles.Count; i++)
                {
                    // The entry just chosen and entries already resolved are left unchanged, so
                    // earlier choices are not overwritten.
                    if (i == index || ResolvedFiles[i]!=null)
                        continue;

                    string newFile = Path.Combine(Path.GetDirectoryName(dlg.FileName), Path.GetFileName(MissingFiles[i]));
                    if (SafeFileSystem.FileExists(newFile))
                    {
                        ResolvedFiles[i] = newFile;
                        _listView.UpdateItemAt(i);
                    }
                }
            }
        }
    }
}
