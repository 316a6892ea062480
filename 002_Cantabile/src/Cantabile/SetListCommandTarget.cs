/*
 * Routes the set-list editor's commands to the set list that the site supplies, and carries out
 * the ones for editing, the clipboard, reordering, program numbers, saving, reporting and
 * preloading. Methods tagged with CommandState decide whether a command is available. Those tagged
 * with CommandText supply its menu label, and those tagged with Command run it, all matched by
 * command id. Each access re-reads the set list and the selected indices from the site, and checks
 * the indices against the current entry count. Edits are wrapped in StartGroup/EndGroup undo
 * groups, so one command undoes as one step. The save prompts chain from PromptSaveSetListChanges
 * through PromptSaveModifiedSongs to PromptSaveSongs, and a false result means the caller must
 * stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Dialogs;
using SetListNS = Cantabile.SetLists;
using Cantabile.Core;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;
using Cantabile.Utils;
using System.IO;
using Cantabile.Racks;
using Cantabile.ReportingShims;
using Cantabile.Gui.Dialogs;
using DarkView;

namespace Cantabile
{
    /// <summary>
    /// Implements IObjectWithBasicColor so that color commands can read and set the color of the
    /// current selection through this object.
    /// </summary>
    public class SetListCommandTarget : IObjectWithBasicColor
    {
        /// <summary>
        /// Supplies the set list, the selected indices, the insert position, activation and data
        /// reload. Every property below goes back to it rather than caching state.
        /// </summary>
        ISetListSite _site;
        CommandDispatcher _commandDispatcher;

        public SetListCommandTarget(ISetListSite site)
        {
            _site = site;
            // The dispatcher is built over this instance, and GetCommandTarget hands it out so
            // that command routing reaches the tagged handlers in this class.
            _commandDispatcher = new CommandDispatcher(this);
        }

        public ICommandTarget GetCommandTarget()
        {
            return _commandDispatcher;
        }

        #region Clipboard

        /// <summary>
        /// Clipboard key under which onCopy stores the selection as JSON. onCanPaste and onPaste
        /// look only for this key, so clipboard data in other formats is ignored.
        /// </summary>
        const string SongsClipboardFormat = "Cantabile.SetListEntries";

        #endregion

        /// <summary>
        /// Fetched from the site on every read, so it always reflects whichever set list is
        /// current; it may be null.
        /// </summary>
        SetListNS.SetList SetList
        {
            get
            {
                return _site.GetSetList();
            }
        }

        /// <summary>
        /// Lazily evaluated, so each enumeration re-reads the site's selection. Callers that change
        /// the list take a ToList snapshot first. Indices at or past the entry count are dropped,
        /// so a stale selection does not throw: with 3 entries, a selection of {1,4} yields only
        /// the entry at 1.
        /// </summary>
        IEnumerable<SetListNS.SetListEntry> SelectedEntries
        {
            get
            {
                if (SetList == null)
                    return Enumerable.Empty<SetListNS.SetListEntry>();

                // Get the set list
                var list = SetList;

                // All indicies
                var indicies = _site.SelectedIndicies;

                // Find out items count
                var count = list.Entries.Count;

                // Remove indicies referring to non-existant entries
                indicies = indicies.Where(x => x < count);

                // Convert to entries
                return indicies.Select(x => list.Entries[x]);
            }
        }

        /// <summary>
        /// Returns -1 unless exactly one index is selected and it lies inside the list. With 5
        /// entries, {2} gives 2, {7} gives -1 and {1,2} gives -1. The single-entry commands below
        /// rely on -1 to bail out.
        /// </summary>
        public int SingleSelectionIndex
        {
            get
            {
                // Check selected index
                if (_site.SelectedIndicies.Count() != 1)
                    return -1;

                // Get the index
                int index = _site.SelectedIndicies.First();

                // Check within range
                if (index >= SetList.Entries.Count)
                    return -1;

                // Return the index
                return index;
            }
        }



        /// <summary>
        /// Returns true when the caller may go on and false when it must stop. An empty sequence
        /// returns true with no prompt. AutoSaveSongs acts as a three-way setting: true saves every
        /// song under its own file name, false clears every modified flag, and null shows the
        /// dialog.
        /// </summary>
        public bool PromptSaveSongs(IEnumerable<Song> songs)
        {
            // Any songs to save?
            if (!songs.Any())
                return true;

            // Automatically save?
            if (MainWindow.Instance.AutoSaveSongs.HasValue)
            {
                if (MainWindow.Instance.AutoSaveSongs.Value)
                {
                    // Save all songs
                    songs.ForEach(x => x.Save(x.FileName, true));
                }
                else
                {
                    // Clear all modified flags
                    songs.ForEach(x => x.ClearModified());
                }
                // Both automatic branches count as going on, since nothing was left for the user
                // to decide.
                return true;
            }

            // Show prompt
            songs = songs.Distinct();
            // Distinct runs first so that a song reached through more than one entry is listed
            // once in the dialog.
            var dlg = new PromptSaveSongsDialog(songs);
            // The dialog's modal result becomes the continue-or-stop answer.
            return dlg.DoModal();
        }

        /// <summary>
        /// Acts only while the set list preloads songs; otherwise it returns true at once. It
        /// gathers every loaded rack that is a modified Song and hands them to PromptSaveSongs.
        /// </summary>
        public bool PromptSaveModifiedSongs()
        {
            if (SetList == null)
                return true;
            if (!SetList.Preload)
                return true;

            // Songs are taken from everything the rack manager has loaded, not just those
            // referenced by the selection.
            return PromptSaveSongs(CantabileApp.Instance.RackManager.GetAllLoaded().OfType<Song>().Where(x => x.Modified));
        }

        /// <summary>
        /// Modified songs are dealt with first, then the set list itself, and a false at either
        /// stage aborts the whole operation. The set list checked here comes from
        /// CantabileApp.Instance rather than from the site.
        /// </summary>
        public bool PromptSaveSetListChanges()
        {
            // First dirty song files
            if (!PromptSaveModifiedSongs())
                return false;

            // Got set list?
            if (CantabileApp.Instance.SetList == null)
                return true;

            // Modified?
            if (!CantabileApp.Instance.SetList.Modified)
                return true;

            // Prompt to save
            var saveSetList = MainWindow.Instance.AutoSaveSetLists;
            // With no auto-save preference and the dump command-line option set, the answer is
            // forced to "don't save", so no dialog appears.
            if (!saveSetList.HasValue && CommandLineOptions.Instance.GetDump())
                saveSetList = false;

            // Automatically save?
            if (saveSetList.HasValue)
            {
                // An auto-save preference of true saves, and the save's own success becomes the
                // result. A preference of false leaves the changes unsaved and lets the caller go
                // on.
                if (saveSetList.Value)
                {
                    return SaveSetList();
                }

                return true;
            }

            // Yes saves and returns whether the save succeeded, and No goes on without saving.
            // Cancel, or any other result, stops the caller.
            switch (MessageBox.PromptYesNoCancel(string.Format(Translation.T("Do you want to save changes to set list '{0}'?"), CantabileApp.Instance.SetList.Title)))
            {
                case MessageBox.Result.Yes:
                    return SaveSetList();

                case MessageBox.Result.No:
                    return true;

                default:
                    return false;
            }
        }

        /// <summary>
        /// A set list with no file name goes through SaveSetListAs (not as a copy) so the user
        /// picks a name. Otherwise the app saves, with null passed for the file name and false for
        /// the copy flag.
        /// </summary>
        public bool SaveSetList()
        {
            // Don't have a file name
            if (CantabileApp.Instance.SetList.FileName == null)
            {
                // Hand over to save-set-list-as which will prompt for a file name
                return SaveSetListAs(false);
            }
            else
            {
                // Save it!
                return CantabileApp.Instance.SaveSetList(null, false);
            }
        }

        /// <summary>
        /// asCopy is passed straight to CantabileApp.SaveSetList. The dialog starts from the
        /// current file name; when there is none, it opens in the set lists folder, which is
        /// created if missing.
        /// </summary>
        public bool SaveSetListAs(bool asCopy)
        {
            // Show the save as dialog
            var dlg = new FileDialog()
            {
                LoadFileTypes = new string[] { Translation.T("Set List Files"), "*." + Edition.SetListExtension },
                FileName = CantabileApp.Instance.SetList.FileName
            };

            // If filename is empty or hasn't been saved, default to set list directory
            if (string.IsNullOrEmpty(dlg.FileName))
            {
                // EnsureExists is called before the dialog opens so the folder can be shown.
                dlg.Directory = CantabileApp.Instance.SetListsFolder.EnsureExists();
            }

            // Keeps prompting until the user cancels, which returns false, or picks a name whose
            // extension kind is accepted.
            while (true)
            {
                // Prompt
                if (!dlg.PromptSave())
                    return false;

                // Check extension
                if (Edition.ExtensionKind(dlg.FileName) != "cantabilesetlist")
                {
                    // After the error the loop prompts again instead of saving under the wrong
                    // extension.
                    MessageBox.Error($"Set list files must be saved with a .{Edition.SetListExtension} file extension");
                    continue;
                }

                // Save it
                return CantabileApp.Instance.SaveSetList(dlg.FileName, asCopy);
            }
        }

        /// <summary>
        /// Appends a song entry for each file at the end of the list. If any file is already in the
        /// list and only one file is being added, answering No aborts everything. With several
        /// files, the answer only decides whether the duplicates are added. For example, with A in
        /// the list, adding [A, B] and answering No adds just B.
        /// </summary>
        public void AddFiles(IEnumerable<string> filenames)
        {
            // Convert to list
            var files = filenames.ToList();

            // Confirm add song again
            var confirmAddAgain = true;

            // files.Contains compares each existing entry's SongFile with the incoming paths as
            // strings.
            if (SetList.JustSongs.Any(x => files.Contains(x.SongFile)))
            {
                if (files.Count == 1)
                {
                    if (!MessageBox.PromptYesNo("The set list already contains this song.  Add it again?"))
                        return;
                }
                else
                {
                    confirmAddAgain = MessageBox.PromptYesNo("The set list already contains one or more of the selected songs.  Add them again?");
                }
            }

            // The undo group opens only when the first entry is actually inserted, so declining
            // every duplicate leaves no empty undo step behind.
            var grouped = false;

            // Add each file
            foreach (var f in files)
            {
                // The duplicate test re-reads JustSongs, so it also sees entries inserted earlier
                // in this loop.
                if (confirmAddAgain || !SetList.JustSongs.Any(x => x.SongFile == f))
                {
                    if (!grouped)
                    {
                        SetList.UndoManager.StartGroup(files.Count == 1 ? Translation.T("Insert Song") : Translation.T("Insert Songs"));
                        grouped = true;
                    }

                    var sl = new SetListNS.SetListSong();
                    sl.SongFile = f;
                    // AllocateNext runs over the program numbers as they stand after the previous
                    // insert, so each new song gets a number distinct from those already present.
                    sl.ProgramNumber = SetList.JustSongs.Select(x => x.ProgramNumber).AllocateNext();
                    SetList.InsertEntry(SetList.Entries.Count, sl);
                }
            }

            // Closes the group only if this call opened one.
            if (grouped)
                SetList.UndoManager.EndGroup();

            // Select the currently playing song if in set list
            SetList.SelectSongFromCurrentSong(CantabileApp.Instance.Song.FileName);
        }

        #region Undo / Redo

        /// <summary>
        /// Availability follows the set list's own undo manager, and the command is disabled when
        /// there is no set list.
        /// </summary>
        [CommandState("edit.undo")]
        CommandState onCommandStateUndo()
        {
            if (SetList == null)
                return CommandState.Disabled;
            if (!SetList.UndoManager.CanUndo)
                return CommandState.Disabled;
            else
                return CommandState.Enabled;
        }

        [CommandState("edit.redo")]
        CommandState onCommandStateRedo()
        {
            if (SetList == null)
                return CommandState.Disabled;
            if (!SetList.UndoManager.CanRedo)
                return CommandState.Disabled;
            else
                return CommandState.Enabled;
        }

        [Command("edit.undo")]
        void onUndo()
        {
            // The null-conditional makes undo a no-op when no set list is present.
            SetList?.UndoManager.Undo(SetList);
        }

        [Command("edit.redo")]
        void onRedo()
        {
            SetList?.UndoManager.Redo(SetList);
        }

        /// <summary>
        /// Builds a label such as "&amp;Undo Delete Set List Entry" from the pending step's
        /// description. It returns null when there is no set list or nothing to undo.
        /// </summary>
        [CommandText("edit.undo")]
        string onCommandUndoText()
        {
            if (SetList == null)
                return null;
            if (SetList.UndoManager.CanUndo)
                return string.Format(Translation.T("&Undo {0}"), SetList.UndoManager.UndoDescription);
            else
                return null;
        }

        /// <summary>
        /// Mirrors the undo label, using the redo description.
        /// </summary>
        [CommandText("edit.redo")]
        string onCommandRedoText()
        {
            if (SetList == null)
                return null;
            if (SetList.UndoManager.CanRedo)
                return string.Format(Translation.T("&Redo {0}"), SetList.UndoManager.RedoDescription);
            else
                return null;
        }
        #endregion

        /// <summary>
        /// Shows On only when every selected song has ShouldPreload false, and Off otherwise. Break
        /// entries are ignored, and a selection with no songs disables the command.
        /// </summary>
        [CommandState("edit.exludeFromPreload")]
        CommandState ExcludeFromPreload()
        {
            // Get selection
            var selection = SelectedEntries.OfType<SetListNS.SetListSong>().ToList();

            // Any selection?
            if (selection.Count == 0)
                return CommandState.Disabled;

            if (selection.All(x => !x.ShouldPreload))
                return CommandState.On;
            else
                return CommandState.Off;
        }

        /// <summary>
        /// Toggles as a block: if every selected song is excluded, all of them are included again;
        /// otherwise all of them are excluded. For example, with two selected songs where only one
        /// is excluded, both end up excluded.
        /// </summary>
        [Command("edit.exludeFromPreload")]
        void OnExcludeFromPreload()
        {
            // Get selection
            var selection = SelectedEntries.OfType<SetListNS.SetListSong>().ToList();

            // Any selection?
            if (selection.Count == 0)
                return;

            // Update
            var shouldPreload = selection.All(x => !x.ShouldPreload);
            // Only excluding needs the check. Modified preloaded songs other than the one
            // currently playing are offered for saving, and cancelling leaves every flag
            // unchanged.
            if (!shouldPreload)
            {
                // Check for modified songs
                var modifiedSongs = selection.Where(x => x.PreloadedSong != null && x.PreloadedSong.Modified && x.PreloadedSong != CantabileApp.Instance.Song)
                                .Select(x => x.PreloadedSong);
                if (!PromptSaveSongs(modifiedSongs))
                    return;
            }

            // Update all
            selection.ForEach(x => x.ShouldPreload = shouldPreload);
        }

        #region Delete


        /// <summary>
        /// One state method for every command that needs at least one valid selected entry.
        /// </summary>
        [CommandState("edit.delete")]
        [CommandState("edit.deleteKeepConnections")]
        [CommandState("edit.copy")]
        [CommandState("edit.cut")]
        [CommandState("edit.incrementFine")]
        [CommandState("edit.decrementFine")]
        [CommandState("edit.incrementCoarse")]
        [CommandState("edit.decrementCoarse")]
        CommandState HaveSelection()
        {
            if (!SelectedEntries.Any())
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        /// <summary>
        /// Both ids run the same handler, and nothing here tells them apart.
        /// </summary>
        [Command("edit.delete")]
        [Command("edit.deleteKeepConnections")]
        void onDelete()
        {
            // Get a list of selected entries
            var selection = SelectedEntries.ToList();

            // Anything selected?
            if (selection.Count == 0)
                return;

            // While preloading, modified preloaded songs belonging to the doomed entries are
            // offered for saving, and cancelling aborts the deletion. Unlike the preload toggle,
            // this check does not skip the current song.
            if (SetList.Preload)
            {
                // Check for modified songs
                var modifiedSongs = selection.OfType<SetListNS.SetListSong>().Where(x => x.PreloadedSong != null && x.PreloadedSong.Modified)
                                .Select(x => x.PreloadedSong);
                if (!PromptSaveSongs(modifiedSongs))
                    return;
            }

            // The undo label is singular or plural by count, and every DeleteEntry call falls
            // inside this one group.
            SetList.UndoManager.StartGroup(selection.Count == 1 ? Translation.T("Delete Set List Entry") : Translation.T("Delete Set List Entries"));
            foreach (var e in selection)
            {
                SetList.DeleteEntry(e);
            }
            SetList.UndoManager.EndGroup();
        }

        #endregion

        #region Song Copy / Paste


        /// <summary>
        /// Serializes the selected entries, songs and breaks alike, to a JSON string and places it
        /// on the clipboard under the custom format. An empty selection leaves the clipboard
        /// unchanged.
        /// </summary>
        [Command("edit.copy")]
        void onCopy()
        {
            // Get a list of selected entries
            var selection = SelectedEntries.ToList();

            // Anything selected?
            if (selection.Count == 0)
                return;

            // Perform copy
            var bundle = new DataBundle();
            bundle.Add(SongsClipboardFormat, Json.Format(selection, JsonOptions.None));
            bundle.SetClipboard();
        }

        /// <summary>
        /// Copies first, then deletes. If the delete's save prompt is cancelled, the entries stay
        /// in the list but the copy is already on the clipboard.
        /// </summary>
        [Command("edit.cut")]
        void onCut()
        {
            // Copy first
            onCopy();

            // Then delete
            onDelete();
        }


        [CommandState("edit.paste")]
        CommandState onCanPaste()
        {
            // Paste is enabled only while the clipboard holds this class's own format.
            if (DataBundle.QueryClipboardFormat(SongsClipboardFormat))
                return CommandState.Enabled;

            return CommandState.Disabled;
        }

        /// <summary>
        /// Parses the clipboard JSON back into entries and inserts them in order, starting at the
        /// site's insert position. Every pasted song gets a fresh program number. If AllocateNext
        /// yields 5, three pasted songs get 5, 6 and 7, and any breaks among them are inserted
        /// unchanged.
        /// </summary>
        [Command("edit.paste")]
        void onPaste()
        {
            // Get the paste bundle
            var pb = DataBundle.FromClipboard();

            // Check it has our format
            if (!pb.QueryFormat(SongsClipboardFormat))
                return;

            // Get the items
            var items = Json.Parse<List<SetListNS.SetListEntry>>(pb.GetData<string>(SongsClipboardFormat));
            // Unparseable or empty data results in no change and no undo group.
            if (items == null)
                return;

            // Work out insert position
            var insertPos = _site.InsertPosition;

            // Allocate program numbers
            var newProgram = SetList.JustSongs.Select(x => x.ProgramNumber).AllocateNext();

            SetList.UndoManager.StartGroup("Paste");

            foreach (var song in items)
            {
                // Allocate a program number
                var sis = song as SetListNS.SetListSong;
                if (sis != null)
                {
                    sis.ProgramNumber = newProgram;
                    newProgram = newProgram.Add(1);
                }

                // Insert
                SetList.InsertEntry(insertPos++, song);
            }

            SetList.UndoManager.EndGroup();
        }

        /// <summary>
        /// Unlike SelectedEntries, this also drops negative indices. The move and sort commands
        /// work from it.
        /// </summary>
        IEnumerable<int> SelectedIndicies
        {
            get
            {
                return _site.SelectedIndicies.Where(x => x >= 0 && x < SetList.Entries.Count);
            }
        }

        #region IObjectWithBasicColor

        /// <summary>
        /// Reports the common color when every selected entry shares one. With an empty selection
        /// or mixed colors it returns -1 cast to BasicColor.
        /// </summary>
        BasicColor IObjectWithBasicColor.Color
        {
            get
            {
                var first = SelectedEntries.FirstOrDefault();
                if (first != null)
                {
                    var basicColor = first.Color;
                    // Compares every entry, including the first, against the first entry's color.
                    if (SelectedEntries.All(x => x.Color == basicColor))
                        return basicColor;
                }

                return (BasicColor)(-1);
            }

            // Applies the color to each selected entry through SetList.SetColor inside one undo
            // group, so the change undoes in one step.
            set
            {
                SetList.UndoManager.StartGroup(Translation.T("Set Color"));
                SelectedEntries.ForEach(x => SetList.SetColor(x, value));
                SetList.UndoManager.EndGroup();
            }
        }

        #endregion

        #endregion

        #region Re-ordering

        [CommandState("edit.moveUp")]
        CommandState CanMoveUp()
        {
            if (!SelectedIndicies.Any())
                return CommandState.Disabled;
            // Only the topmost selected index matters: if it is already at 0, nothing can move up.
            var first = SelectedIndicies.Min(x => x);
            if (first <= 0)
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        [CommandState("edit.moveDown")]
        CommandState CanMoveDown()
        {
            if (!SelectedIndicies.Any())
                return CommandState.Disabled;
            // Only the bottom selected index matters: if it is the last entry, nothing can move
            // down.
            var last = SelectedIndicies.Max(x => x);
            if (last < 0 || last + 1 >= SetList.Entries.Count)
                return CommandState.Disabled;
            return CommandState.Enabled;
        }

        /// <summary>
        /// Passes MoveSong the index just above the selection and the last selected index, using
        /// only the bounds of the selection. A selection of {2,3,4} calls MoveSong(1, 4), and {2,4}
        /// is handled the same as {2,3,4}.
        /// </summary>
        [Command("edit.moveUp")]
        void OnMoveUp()
        {
            if (!SelectedIndicies.Any())
                return;

            // Get the first and last selected
            var first = SelectedIndicies.Min(x => x);
            var last = SelectedIndicies.Max(x => x);

            if (first > 0)
                SetList.MoveSong(first - 1, last);
        }

        /// <summary>
        /// Mirror of OnMoveUp: passes the index just below the selection and the first selected
        /// index. With 6 entries, {2,3} calls MoveSong(4, 2).
        /// </summary>
        [Command("edit.moveDown")]
        void OnMoveDown()
        {
            if (!SelectedIndicies.Any())
                return;

            // Get the first and last selected
            var first = SelectedIndicies.Min(x => x);
            var last = SelectedIndicies.Max(x => x);

            if (last >= 0 && last + 1 < SetList.Entries.Count)
                SetList.MoveSong(last + 1, first);
        }
        #endregion

        #region Editor

        [CommandState("edit.showEditor")]
        CommandState CanShowEditor()
        {
            // Get selected index
            var index = SingleSelectionIndex;
            // Enabled only when exactly one entry is selected and it is a song, not a break.
            if (index >= 0 && SetList.Entries[index] is SetListNS.SetListSong)
                return CommandState.Enabled;
            else
                return CommandState.Disabled;
        }

        /// <summary>
        /// Opens the song editor dialog modally for the single selected song; breaks and multiple
        /// selections do nothing.
        /// </summary>
        [Command("edit.showEditor")]
        void OnShowEditor()
        {
            var index = SingleSelectionIndex;
            if (index < 0)
                return;

            // Check it's a song
            var song = SetList.Entries[index] as SetListNS.SetListSong;
            if (song != null)
            {
                // Show editor
                var dlg = new SetListSongDialog(SetList, song);
                dlg.DoModal();
            }
        }

        [CommandText("edit.showEditor")]
        string OnEditorText()
        {
            return Translation.T("&Edit Song...");
        }

        /// <summary>
        /// Unlike the editor, rename accepts a single selection of either kind, song or break.
        /// </summary>
        [CommandState("edit.rename")]
        CommandState CanRename()
        {
            if (SingleSelectionIndex >= 0)
                return CommandState.Enabled;
            else
                return CommandState.Disabled;
        }

        /// <summary>
        /// For a song, this renames the file on disk and repoints the entry; for a break, it
        /// changes the title. The two branches are exclusive because an entry is one kind or the
        /// other.
        /// </summary>
        [Command("edit.rename")]
        void OnRename()
        {
            // Get selected index
            var index = SingleSelectionIndex;
            if (index < 0)
                return;

            var entry = SetList.Entries[index];

            var song = entry as SetListNS.SetListSong;
            if (song != null)
            {
                // Show editor
                var dlg = new RenameDialog(Translation.T("Rename Song File"), song.Name, (string newName) =>
                {
                    // The new path keeps the old folder and adds the song extension to the typed
                    // name.
                    var newFileName = Path.Combine(Path.GetDirectoryName(song.SongFile), newName + "." + Edition.SongExtension);

                    // With related-file processing on, companion files are renamed alongside the
                    // song file. A false result is signalled to the dialog as an
                    // OperationCanceledException.
                    if (MainWindow.Instance.ProcessRelatedSongFiles)
                    {
                        // Rename filename, related files etc...
                        if (!RelatedFiles.Rename(song.SongFile, newFileName, SongSaveActions.RelatedFileExtensionsToIgnore))
                            throw new OperationCanceledException();
                    }
                    else
                    {
                        // Just rename the song file
                        File.Move(song.SongFile, newFileName);
                    }

                    // Notify the rack manager
                    CantabileApp.Instance.RackManager.FileRenamed(song.SongFile, newFileName);

                    // The path change goes through EditEntry, then the undo history is cleared, so
                    // no earlier step can be undone across the rename.
                    SetList.EditEntry(song, () =>
                              {
                                  song.SongFile = newFileName;
                              });
                    SetList.UndoManager.Clear();

                    // A set list that has a file name is saved at once, so the file on disk refers
                    // to the renamed song. An unsaved set list is left alone.
                    if (!string.IsNullOrEmpty(SetList.FileName))
                    {
                        SetList.Save(SetList.FileName, true);
                    }
                });
                dlg.DoModal();

            }

            var breakEntry = entry as SetListNS.SetListBreak;
            if (breakEntry != null)
            {
                // For a break, the callback does nothing; the title is applied only after the
                // dialog returns true, through EditEntry.
                var dlg = new RenameDialog(Translation.T("Enter Break Title"), breakEntry.Title, n =>
                {
                });
                if (!dlg.DoModal())
                    return;

                SetList.EditEntry(breakEntry, () =>
                          {
                              breakEntry.Title = dlg.NewName;
                          });
            }

        }

        #endregion

        #region Duplicate

        [CommandState("edit.duplicate")]
        CommandState CanDuplicate()
        {
            // Available for any single selected entry, matching rename.
            if (SingleSelectionIndex >= 0)
                return CommandState.Enabled;
            else
                return CommandState.Disabled;
        }

        /// <summary>
        /// For a song, this copies the song file to a new name in the same folder. It then inserts
        /// an entry for the copy right after the original and saves the set list if it has a file
        /// name.
        /// </summary>
        [Command("edit.duplicate")]
        void OnDuplicate()
        {
            // Get selected index
            var sel = SingleSelectionIndex;
            if (sel < 0)
                return;
            var entry = SetList.Entries[sel];

            var song = entry as SetListNS.SetListSong;
            if (song != null)
            {
                // Show editor
                var dlg = new RenameDialog(Translation.T("Create Copy of Song File"), song.Name, newName =>
                {
                    // Check valid
                    if (string.IsNullOrEmpty(newName) || newName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                        throw new InvalidOperationException("Invalid file name");

                    // Get the new filename
                    var newPath = Path.Combine(Path.GetDirectoryName(song.SongFile), newName + "." + Edition.SongExtension);

                    if (MainWindow.Instance.ProcessRelatedSongFiles)
                    {
                        // With related-file processing on, a false result from WillSaveAs cancels
                        // the copy before any file is written.
                        if (!RelatedFiles.WillSaveAs(song.SongFile, newPath, SongSaveActions.RelatedFileExtensionsToIgnore))
                            throw new OperationCanceledException();
                    }

                    // First save a copy of the existing song
                    File.Copy(song.SongFile, newPath);

                    // Create a set list entry and the song after the clone
                    var newSong = new SetListNS.SetListSong();
                    newSong.SongFile = newPath;
                    // The copy gets a program number allocated after all existing songs, rather
                    // than the original's.
                    newSong.ProgramNumber = SetList.JustSongs.Select(x => x.ProgramNumber).AllocateNext();
                    // Inserted directly after the original, outside an explicit undo group.
                    SetList.InsertEntry(sel + 1, newSong);

                    // Save the set list
                    if (!string.IsNullOrEmpty(SetList.FileName))
                    {
                        SetList.Save(SetList.FileName, true);
                    }
                });
                dlg.DoModal();
            }

            // For a break, this prompts for a title and applies it to the selected break itself,
            // the same way rename does.
            var breakEntry = entry as SetListNS.SetListBreak;
            if (breakEntry != null)
            {
                var dlg = new RenameDialog(Translation.T("Enter Break Title"), breakEntry.Title, n =>
                {
                });
                if (!dlg.DoModal())
                    return;

                SetList.EditEntry(breakEntry, () =>
                          {
                              breakEntry.Title = dlg.NewName;
                          });
            }
        }
        #endregion

        #region Load
        [CommandState("control.loadSelectedSong")]
        CommandState CanLoad()
        {
            // Get selected index
            var index = SingleSelectionIndex;

            // Same rule as the editor: one selected entry, and it must be a song.
            if (index >= 0 && SetList.Entries[index] is SetListNS.SetListSong)
                return CommandState.Enabled;
            else
                return CommandState.Disabled;
        }

        [Command("control.loadSelectedSong")]
        void OnLoad()
        {
            var index = SingleSelectionIndex;
            if (index < 0)
                return;

            var song = SetList.Entries[index] as SetListNS.SetListSong;
            if (song != null)
            {
                // Loads the selected song with the External reason and the UntilStart delay mode.
                SetList.LoadSongInteractive(SetListNS.SwitchSongReason.External, song, DelayLoadMode.UntilStart, "(first)");
            }
        }
        #endregion

        #region Program Numbers

        /// <summary>
        /// Labels only the fine commands; the coarse ones get no text from this class.
        /// </summary>
        [CommandText("edit.incrementFine")]
        string OnIncrementFineText()
        {
            return Translation.T("Increment Program Number");
        }

        [CommandText("edit.decrementFine")]
        string OnDecrementFineText()
        {
            return Translation.T("Decrement Program Number");
        }

        /// <summary>
        /// One handler for four ids; the id passed in picks the step. Fine steps are ±1 and coarse
        /// steps ±128, so incrementCoarse on a song at 5 requests 5.Add(128). An unrecognised id
        /// leaves the step at 0.
        /// </summary>
        [Command("edit.incrementFine")]
        [Command("edit.decrementFine")]
        [Command("edit.incrementCoarse")]
        [Command("edit.decrementCoarse")]
        void OnIncDecProgramNumber(string command)
        {
            // Work out adjustment amount
            int adjust = 0;
            switch (command)
            {
                case "edit.incrementFine":
                    adjust = 1;
                    break;

                case "edit.decrementFine":
                    adjust = -1;
                    break;

                case "edit.incrementCoarse":
                    adjust = 128;
                    break;

                case "edit.decrementCoarse":
                    adjust = -128;
                    break;
            }

            // Get a list of selected entries
            var selEntries = SelectedEntries.OfType<SetListNS.SetListSong>().ToList();

            // Anything selected?
            if (selEntries.Count == 0)
                return;

            // Perform change
            SetList.UndoManager.StartGroup(selEntries.Count==1 ? Translation.T("Adjust Program Number") : Translation.T("Adjust Program Numbers"));
            foreach (var e in selEntries)
            {
                // Each change goes through ChangeProgramNumber inside the group, so the whole
                // adjustment undoes in one step.
                SetList.ChangeProgramNumber(e, e.ProgramNumber.Add(adjust));
            }
            SetList.UndoManager.EndGroup();
        }

        #endregion

        #region Sorting

        /// <summary>
        /// Reorders only the selected indices, using the comparer below.
        /// </summary>
        [Command("edit.sortByName")]
        void onSortByName()
        {
            if (SetList == null)
                return;

            SetList.SortSelection(SelectedIndicies, new SetListNameComparer());
        }

        /// <summary>
        /// Orders two songs by name and two breaks by title, both ignoring case. When the kinds
        /// differ, the break comes first: for song-versus-break a is not a break and 1 is returned,
        /// and for break-versus-song -1 is returned.
        /// </summary>
        class SetListNameComparer : IComparer<SetListNS.SetListEntry>
        {
            public int Compare(SetListNS.SetListEntry a, SetListNS.SetListEntry b)
            {
                var sla = a as SetListNS.SetListSong;
                var slb = b as SetListNS.SetListSong;
                if (sla != null && slb != null)
                {
                    return string.Compare(sla.Name, slb.Name, true);
                }

                var brca = a as SetListNS.SetListBreak;
                var brcb = b as SetListNS.SetListBreak;
                if (brca != null && brcb != null)
                {
                    return string.Compare(brca.Title, brcb.Title, true);
                }

                if (brca == null)
                    return 1;
                else
                    return -1;
            }
        }

        [Command("edit.sortByProgramNumber")]
        void onSortByProgramNumber()
        {
            if (SetList == null)
                return;

            // Same as sorting by name, but songs are ordered by program number.
            SetList.SortSelection(SelectedIndicies, new SetListProgramComparer());
        }

        /// <summary>
        /// Two songs are ordered by the difference of their program numbers, whose sign gives the
        /// order. Breaks are ordered by title, and breaks sort ahead of songs as in the name
        /// comparer.
        /// </summary>
        class SetListProgramComparer : IComparer<SetListNS.SetListEntry>
        {
            public int Compare(SetListNS.SetListEntry a, SetListNS.SetListEntry b)
            {
                var sla = a as SetListNS.SetListSong;
                var slb = b as SetListNS.SetListSong;
                if (sla != null && slb != null)
                {
                    return sla.ProgramNumber-slb.ProgramNumber;
                }

                var brca = a as SetListNS.SetListBreak;
                var brcb = b as SetListNS.SetListBreak;
                if (brca != null && brcb != null)
                {
                    return string.Compare(brca.Title, brcb.Title, true);
                }

                if (brca == null)
                    return 1;
                else
                    return -1;
            }
        }
        #endregion

        #region Reassign program numbers

        /// <summary>
        /// Renumbers songs in sequence from a starting number chosen in the dialog. The dialog
        /// receives whether more than one song is selected and the first selected song's number. If
        /// the user picks "all", every song in the list is renumbered instead of just the
        /// selection.
        /// </summary>
        [Command("edit.reassignProgramNumbers")]
        void onReassignProgramNumbers()
        {
            // Get a list of selected entries
            var selEntries = SelectedEntries.OfType<SetListNS.SetListSong>().ToList();

            // Anything selected?
            if (selEntries.Count < 1)
                return;

            // Get reassign options from the user
            var dlg = new ReassignProgramNumbersDialog(selEntries.Count > 1, selEntries[0].ProgramNumber);
            if (!dlg.DoModal())
                return;

            // Reassign which programs?
            if (dlg.ReassignAll)
            {
                // Get complete set list
                selEntries = SetList.JustSongs.ToList();
            }

            // Perform change 
            var pn = dlg.StartingProgramNumber;
            SetList.UndoManager.StartGroup(Translation.T("Re-assign Program Numbers"));
            // Each next number is read back from the entry just changed, plus one, so the sequence
            // continues from what was actually stored. For example, starting at 10 with three
            // songs gives 10, 11 and 12.
            foreach (var e in selEntries)
            {
                SetList.ChangeProgramNumber(e, pn);
                pn = e.ProgramNumber.Add(1);
            }
            SetList.UndoManager.EndGroup();
        }
        #endregion

        #region Commands

        /// <summary>
        /// Activates the set-list view first. A current song that has never been saved has no file
        /// to reference, so the user is told to save it instead.
        /// </summary>
        [Command("file.addCurrentSongToSetList")]
        public void AddCurrentSong()
        {
            _site.ActivateSelf();

            // Get current song
            var song = CantabileApp.Instance.Song;
            if (song == null)
                return;

            // Check it has a file name
            if (string.IsNullOrEmpty(song.FileName))
            {
                MessageBox.Information("You must save the song before you can add it to the set list");
                return;
            }

            // Add file
            AddFiles(new List<string>() { song.FileName });
        }

        [Command("file.addSongsToSetList")]
        public void AddSongsToSetList()
        {
            _site.ActivateSelf();

            // Switches the main window to the set-list view before opening the builder dialog.
            MainWindow.Instance.BubbleTarget.ExecuteCommand("view.setList", null);
            SetListBuilderDialog.Present();
        }

        /// <summary>
        /// Lets the user pick one or more song files, starting in the media files folder, and
        /// appends them through AddFiles with its duplicate check.
        /// </summary>
        [Command("file.addSongsToSetListBrowse")]
        public void BrowseAndAddToSetList()
        {
            _site.ActivateSelf();

            // Show open-songs dialog
            var dlg = new FileDialog()
            {
                Directory = CantabileApp.Instance.MediaFilesFolder,
                LoadFileTypes = new string[] { Translation.T("Song Files"), "*." + Edition.SongExtension },
                MultiSelect = true
            };
            if (!dlg.PromptOpen())
                return;

            // Add files to set list
            AddFiles(dlg.FileNames.ToList());
        }

        /// <summary>
        /// Both ids share this handler. The end variant appends after the last entry; the other
        /// inserts at the first selected index, or passes -1 when nothing is selected. Cancelling
        /// the title dialog adds nothing.
        /// </summary>
        [Command("file.addBreakToSetList")]
        [Command("file.addBreakToEndOfSetList")]
        public void AddBreakToSetList(string id)
        {
            _site.ActivateSelf();

            // Show rename dialog with empty title
            var dlg = new RenameDialog(Translation.T("Enter Break Title"), "", s => { });
            if (!dlg.DoModal())
                return;

            // Work out where to add
            var index = -1;
            if (id == "file.addBreakToEndOfSetList")
            {
                index = SetList.Entries.Count;
            }
            else
            {
                if (_site.SelectedIndicies.Count() > 0)
                    index = _site.SelectedIndicies.First();
            }

            // Add break
            var b = new SetListNS.SetListBreak();
            b.Title = dlg.NewName;
            SetList.InsertEntry(index, b);
        }

        #endregion

        #region File Menu
        /// <summary>
        /// The save prompt runs first, and a false answer or cancelling the template chooser leaves
        /// the current set list in place.
        /// </summary>
        [Command("file.newSetList")]
        void onNewSetList()
        {
            if (PromptSaveSetListChanges())
            {
                // Choose the template
                var tmpDlg = new ChooseTemplateDialog(Translation.T("New Set List"), "*." + Edition.SetListExtension);
                if (!tmpDlg.DoModal())
                    return;

                // Create new set list
                CantabileApp.Instance.NewSetList(tmpDlg.TemplateFile);
            }
        }

        /// <summary>
        /// These labels present the generic File menu commands as set-list actions while this
        /// target handles them.
        /// </summary>
        [CommandText("file.save")]
        public string OnSaveText()
        {
            return Translation.T("&Save Set List");
        }

        [CommandText("file.saveAs")]
        public string OnSaveAsText()
        {
            return Translation.T("Save Set List &As...");
        }

        [CommandText("file.saveCopyAs")]
        public string OnSaveCopyAsText()
        {
            return Translation.T("Save Set List &Copy As...");
        }

        [CommandText("file.saveAsTemplate")]
        public string OnSaveAsTemplateText()
        {
            return Translation.T("Save Set List Template...");
        }

        /// <summary>
        /// Both ids save, and SaveSetList falls back to Save As when the set list has never been
        /// saved.
        /// </summary>
        [Command("file.save")]
        [Command("file.saveSetList")]
        public void OnSave()
        {
            SaveSetList();
        }

        [Command("file.saveAs")]
        [Command("file.saveSetListAs")]
        public void OnSaveAs()
        {
            SaveSetListAs(false);
        }

        [Command("file.saveCopyAs")]
        [Command("file.saveSetListCopyAs")]
        public void OnSaveCopyAs()
        {
            SaveSetListAs(true);
        }

        /// <summary>
        /// Saves through CantabileApp.SaveSetList with true for the copy flag. Any exception is
        /// shown as an error instead of propagating.
        /// </summary>
        [Command("file.saveAsTemplate")]
        [Command("file.saveSetListAsTemplate")]
        public void OnSaveAsTemplate()
        {
            try
            {
                // Show the save as dialog
                var dlg = new SaveTemplateDialog("." + Edition.SetListExtension);
                dlg.Title = Translation.T("Save Set List Template");

                if (!dlg.DoModal())
                    return;

                // Save the change
                CantabileApp.Instance.SaveSetList(dlg.FileName, true);
            }
            catch (Exception x)
            {
                MessageBox.Error(x.Message);
            }
        }

        [CommandState("tools.verifySetList")]
        [CommandState("tools.printableSetList")]
        CommandState onVerifySetListState()
        {
            // Both tools write their output next to the set list file, so they need at least one
            // entry and a file name.
            if (SetList != null && SetList.Entries.Count > 0 && !string.IsNullOrEmpty(SetList.FileName))
                return CommandState.Off;
            else
                return CommandState.Disabled;
        }

        [CommandState("file.revert")]
        [CommandState("file.revertSetList")]
        public CommandState OnRevertState()
        {
            // Revert needs a file to reload from; an unsaved set list cannot be reverted.
            if (SetList != null && SetList.FileName != null)
                return CommandState.Off;
            else
                return CommandState.Disabled;
        }

        [CommandText("file.revert")]
        public string OnRevertCommandText()
        {
            return Translation.T("Re&vert Set List...");
        }

        /// <summary>
        /// Reopens the set list from its file, asking for confirmation only when there are unsaved
        /// changes.
        /// </summary>
        [Command("file.revert")]
        [Command("file.revertSetList")]
        public void OnRevert()
        {
            if (SetList != null && SetList.FileName != null)
            {
                if (SetList.Modified)
                {
                    if (!MessageBox.PromptYesNo("Are you sure you want to revert and discard all changes to this set list?\n\n" + SetList.FileName))
                        return;
                }
                CantabileApp.Instance.OpenSetList(SetList.FileName);
            }
        }

        /// <summary>
        /// Runs verification, and when nothing is found asks whether to show the report anyway. The
        /// report is then written beside the set list file and opened.
        /// </summary>
        [Command("tools.verifySetList")]
        void onVerifySetList()
        {
            try
            {
                var context = new VerificationContext();
                context.Verify(SetList);

                if (!context.AnyErrors)
                {
                    if (!MessageBox.PromptYesNo("No errors found - view report anyway?"))
                        return;
                }

                // ChangeExtension replaces the set list's own extension, so "MySet.ext" becomes
                // "MySet.report.html" in the same folder.
                var renderedOutputFile = Path.ChangeExtension(SetList.FileName, ".report.html");
                using (var sw = new StreamWriter(renderedOutputFile))
                {
                    context.Report.Render(sw);
                }
                Platform.OpenFile(renderedOutputFile);
            }
            catch (Exception x)
            {
                Log.Exception("Error verifying set list", x);
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Renders the resource template against a shim over the set list into an HTML file beside
        /// it, then opens that file. A missing template and any render or write failure are logged
        /// and shown as an error.
        /// </summary>
        [Command("tools.printableSetList")]
        void onPrintableSetList()
        {
            try
            {
                // Get the template
                var templateFile = CantabileApp.Instance.FindResourceFile("printableSetList.txt");
                if (templateFile == null)
                    throw new InvalidOperationException("Can't find printableSetList.txt template");

                // Render setlist
                var shim = new SetListShim(SetList);
                var render = new Renderer(Parser.Parse(templateFile), shim);

                var renderedOutputFile = Path.ChangeExtension(SetList.FileName, ".html");
                using (var sw = new StreamWriter(renderedOutputFile))
                {
                    render.Render(sw);
                }

                Platform.OpenFile(renderedOutputFile);
            }

            catch (Exception x)
            {
                Log.Exception("Error generating printable set list", x);
                MessageBox.Error(x.Message);
            }
        }

        /// <summary>
        /// Loads another set list file into a separate SetList, lets the user choose entries from
        /// it, and appends those entries to the end of the current list. Load or import failures
        /// are logged and shown as an error.
        /// </summary>
        [Command("file.importSongsFromSetList")]
        void ImportSongsFromSetList()
        {
            // Activate self first
            _site.ActivateSelf();

            // Get filenames
            var dlg = new FileDialog()
            {
                Title = "Choose Set List to Import",
                LoadFileTypes = new string[] { Translation.T("Set List Files"), "*." + Edition.SetListExtension },
            };
            if (!dlg.PromptOpen())
                return;

            try
            {
                // Load the set list
                var sl = new SetListNS.SetList();
                sl.Load(dlg.FileName);

                // Show import options dialog
                var setListDlg = new ImportSetListSettingsDialog(sl);
                if (!setListDlg.DoModal())
                    return;

                var grouped = false;

                // The undo group opens only once the first item is added, so an empty choice
                // records no undo step.
                foreach (var item in setListDlg.SelectedItems)
                {
                    if (!grouped)
                    {
                        SetList.UndoManager.StartGroup(Translation.T("Import Set List"));
                        grouped = true;
                    }

                    // Clone
                    var entry = Json.Clone(item);

                    // Re-allocate new program numbers
                    var sls = entry as SetListNS.SetListSong;
                    // Unless the user chose to keep the original programs, each imported song gets
                    // the next free number after everything already in the list, including earlier
                    // imports.
                    if (!setListDlg.MaintainPrograms && sls != null)
                        sls.ProgramNumber = SetList.JustSongs.Select(x => x.ProgramNumber).AllocateNext();

                    // Add the songs to the set 
                    SetList.InsertEntry(SetList.Entries.Count, entry);
                }

                if (grouped)
                    SetList.UndoManager.EndGroup();

                // Select the currently playing song if in set list, or the first song if not in the set
                SetList.SelectSongFromCurrentSong(CantabileApp.Instance.Song.FileName);
            }
            catch (Exception x)
            {
                Log.Exception("Error importing songs from set list", x);
                MessageBox.Error(x.Message);
            }
        }

        #endregion

        #region Preload Setlist

        /// <summary>
        /// Toggles preloading and then has the site reload its data. Modified songs are offered for
        /// saving only when turning preloading off, and this check must run before the flip,
        /// because PromptSaveModifiedSongs does nothing once Preload is false.
        /// </summary>
        [Command("tools.preloadSetList")]
        void OnPreloadSetList()
        {
            if (SetList == null)
                return;

            if (SetList.Preload)
            {
                if (!PromptSaveModifiedSongs())
                    return;
            }

            SetList.Preload = !SetList.Preload;
            _site.ReloadData();
        }

        /// <summary>
        /// On while the set list preloads, Off otherwise, and disabled with no set list.
        /// </summary>
        [CommandState("tools.preloadSetList")]
        CommandState OnPreloadSetListState()
        {
            if (SetList == null)
                return CommandState.Disabled;
            if (SetList.Preload)
                return CommandState.On;
            return CommandState.Off;
        }
        #endregion
    }
}
