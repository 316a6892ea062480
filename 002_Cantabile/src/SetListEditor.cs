/*
 * Drives the editing commands for a set list: the host supplies the current Playlist and the
 * selected row indices, and each attributed handler reports a command's state and text or runs the
 * command against that list. Most changes are wrapped in BeginGroup/EndGroup on the list's command
 * history, so one user action becomes one undo step. Before anything closes, deletes or stops
 * preloading songs, the code routes modified songs through PromptSaveSongs, and closing the set
 * list goes through ConfirmCloseSetList. Program numbers for new entries come from
 * ProgramNumbers.NextIndex over the list's existing tracks. The list and the selection are read
 * from the host again on every access, so no copy of either is kept here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cantabile;
using Cantabile.ReportingShims;
using Topten.GuiKit;
using Topten.GuiKit.DataTransfer;
using Topten.JsonKit;

/// <summary>
/// Also implements IColored, so the color of the current selection can be read and set through this
/// object.
/// </summary>
public sealed class SetListEditor : IColored
{
    /// <summary>
    /// The dispatcher is given this instance, whose Command, CommandState and CommandText
    /// attributes mark the handlers below.
    /// </summary>
    public SetListEditor(ISetListHost host)
    {
        _host = host;
        _commandDispatcher = new CommandDispatcher(this);
    }

    /// <summary>
    /// Source of the current set list, the selected row indices and the insertion positions. It is
    /// used on every call and never replaced.
    /// </summary>
    private ISetListHost _host;
    private CommandDispatcher _commandDispatcher;

    /// <summary>
    /// Hands the dispatcher to callers that route commands, so the private handlers are reached
    /// through it.
    /// </summary>
    public ICommandTarget GetCommandTarget()
    {
        return _commandDispatcher;
    }

    /// <summary>
    /// Read from the host on every access, so the value can change between two uses in one method.
    /// A null result means no set list is open.
    /// </summary>
    private Playlist CurrentSetList => _host.GetSetList();

    /// <summary>
    /// Maps the host's selected indices to list entries and drops any index at or past the end of
    /// the list. The sequence is lazy, so each enumeration reads the selection and the list again.
    /// It is empty when no set list is open.
    /// </summary>
    private IEnumerable<ColoredItem> SelectedItems
    {
        get
        {
            if (CurrentSetList == null)
            {
                return Enumerable.Empty<ColoredItem>();
            }
            else
            {
                var count = CurrentSetList.GetSongs().Count;
                return _host.GetSelectedIndices().Where(x => x < count).Select(x => CurrentSetList.GetSongs()[x]);
            }
        }
    }

    /// <summary>
    /// Returns the selected index only when exactly one row is selected and that row exists;
    /// otherwise it returns -1. For example, selecting rows 2 and 4 gives -1, and selecting only
    /// row 7 in a list of 5 also gives -1.
    /// </summary>
    public int GetSingleSelectionIndex()
    {
        if (_host.GetSelectedIndices().Count() != 1)
        {
            return -1;
        }

        var idx = _host.GetSelectedIndices().First();
        if (idx >= CurrentSetList.GetSongs().Count)
        {
            return -1;
        }

        return idx;
    }

    /// <summary>
    /// Returns true when the caller may go on, and false only when the save picker is dismissed. An
    /// empty sequence returns true without any prompt.
    /// </summary>
    public bool PromptSaveSongs(IEnumerable<Song> songs)
    {
        if (!songs.Any())
            return true;

        // AutoSaveSongs is a three-way setting. When true, every song is saved to its own path.
        // When false, the modified flag is cleared without saving. When null, the user chooses in
        // a dialog.
        if (MainWindow2.Instance.AutoSaveSongs != null)
        {
            if (MainWindow2.Instance.AutoSaveSongs.Value)
                EnumerableExtensions2.ForEachItem(songs, x => x.SaveFile(x.GetFilePath(), true));
            else
                EnumerableExtensions2.ForEachItem(songs, x => x.ClearModified());

            return true;
        }

        // Duplicates are removed so that a song reached through more than one entry is offered
        // only once.
        songs = songs.Distinct();
        var win = new ItemPickerDialog(songs);
        return win.DoModal();
    }

    /// <summary>
    /// Only checks when preload is enabled; otherwise it returns true at once. When it checks,
    /// every modified Song in the session is offered for saving, not only the songs in this list.
    /// </summary>
    public bool ConfirmUnsavedSongs()
    {
        if (CurrentSetList == null)
        {
            return true;
        }

        if (!CurrentSetList.IsPreloadEnabled())
        {
            return true;
        }

        // Check for unsaved songs
        return PromptSaveSongs(
            AppHost.GetInstance().GetSession().GetItems().OfType<Song>()
                .Where(x => x.IsModified()));
    }

    /// <summary>
    /// Returns true when the set list may be closed. Unsaved songs are handled first, so cancelling
    /// that prompt stops the close before the set list itself is considered.
    /// </summary>
    public bool ConfirmCloseSetList()
    {
        if (!ConfirmUnsavedSongs())
        {
            return false;
        }

        // Check for changes to the setlist
        if (AppHost.GetInstance().GetCurrentRack() == null)
        {
            return true;
        }


        // A rack that is missing or not dirty needs no prompt.
        if (!AppHost.GetInstance().GetCurrentRack().GetDirty())
        {
            return true;
        }

        // With no stored preference and the dump command-line option set, the value is treated as
        // false, so the list closes without saving and without a dialog.
        var autoSaveSetLists = MainWindow2.Instance.AutoSaveSetLists;
        if (autoSaveSetLists == null && CommandLineOptions.Instance.GetDump())
            autoSaveSetLists = false;

        // A stored preference decides without asking: false allows the close, and true allows it
        // only if the save succeeds.
        if (autoSaveSetLists != null)
            return !autoSaveSetLists.Value || SaveSetList();

        // Yes saves and closes only if the save succeeds, No closes without saving, and any other
        // answer keeps the set list open.
        switch (MessageBox.PromptYesNoCancel(string.Format(Localizer.Translate(StringDecoder.GetString(1409912562), null), AppHost.GetInstance().GetCurrentRack().GetDisplayName())))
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
    /// A rack with no source path has never been saved, so Save falls through to Save As. Otherwise
    /// the rack is saved with a null path and with copy set to false.
    /// </summary>
    public bool SaveSetList()
    {
        if (AppHost.GetInstance().GetCurrentRack().GetSourcePath() == null)
        {
            return SaveSetListAs(false);
        }

        return AppHost.GetInstance().SaveRack(null, false);
    }

    /// <summary>
    /// Returns false when the dialog is cancelled. When copy is true, SaveRack is asked to write a
    /// copy.
    /// </summary>
    public bool SaveSetListAs(bool copy)
    {
        var dlg = new FileDialog()
        {
            LoadFileTypes = new string[] { Localizer.Translate(StringDecoder.GetString(1409985583), null), StringDecoder.GetString(1410021846) + AppEnvironment.transcodeExtension },
            FileName = AppHost.GetInstance().GetCurrentRack().GetSourcePath(),
        };

        // The default set-lists folder, created if needed, is offered only when the rack has no
        // current path.
        if (string.IsNullOrEmpty(dlg.FileName))
        {
            dlg.Directory = DirectoryHelper.EnsureDirectory(AppHost.GetInstance().GetSetListsFolder());
        }

        // Asks again until the chosen file's kind matches the required kind, showing an error
        // after each wrong choice. Cancelling at any point ends the loop with false.
        while (true)
        {
            if (!DialogHelpers.PromptForFileWithOption(dlg))
            {
                return false;
            }

            if (AppEnvironment.GetFileKind(dlg.FileName) == StringDecoder.GetString(1410052658))
            {
                break;
            }

            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409909029), null), AppEnvironment.transcodeExtension));
        }

        return AppHost.GetInstance().SaveRack(dlg.FileName, copy);
    }

    /// <summary>
    /// Appends a SongPerformance for each file name to the end of the list. Nothing happens when no
    /// set list is open or when the name sequence is null.
    /// </summary>
    public void AddSongsToSetList(IEnumerable<string> filenames)
    {
        if (CurrentSetList == null)
        {
            return;
        }

        if (filenames == null)
        {
            return;
        }

        // The sequence is copied to a list once, because it is enumerated several times below.
        var matchingResolvableFilenames = filenames.ToList();

        bool confirmed = true;

        // A prompt appears only when at least one name already has a track. With one name,
        // answering No cancels the whole add. With several names, No keeps the new files and skips
        // the ones already present. For example, adding A and B when A is already listed and
        // answering No adds only B.
        if (CurrentSetList.GetTracks().Any(x => matchingResolvableFilenames.Contains(x.GetSongFilePath())))
        {
            if (matchingResolvableFilenames.Count == 1)
            {
                if (!MessageBox.PromptYesNo(StringDecoder.GetString(1409909095)))
                {
                    return;
                }
            }
            else
            {
                confirmed = MessageBox.PromptYesNo(StringDecoder.GetString(1409909153));
            }
        }

        // Becomes true once the undo group has been opened. The group therefore opens only if at
        // least one file is really added, and EndGroup runs only in that case.
        bool wasEmpty = false;
        foreach (var filename in matchingResolvableFilenames)
        {
            if (confirmed || !CurrentSetList.GetTracks().Any(x => x.GetSongFilePath() == filename))
            {
                if (!wasEmpty)
                {
                    CurrentSetList.GetCommandHistory().BeginGroup(matchingResolvableFilenames.Count == 1 ? Localizer.Translate(StringDecoder.GetString(1409996505), null) : Localizer.Translate(StringDecoder.GetString(1409909241), null));
                    wasEmpty = true;
                }

                var si = new SongPerformance();
                si.SetSongFile(filename);
                // The program number is worked out again for each file from the tracks present at
                // that moment.
                si.SetBankedProgramNumber(ProgramNumbers.NextIndex(CurrentSetList.GetTracks().Select(x => x.GetBankedProgramNumber())));
                CurrentSetList.InsertSong(CurrentSetList.GetSongs().Count, si);
            }
        }

        if (wasEmpty)
        {
            CurrentSetList.GetCommandHistory().EndGroup();
        }

        // After the list changes, the track matching the loaded song's path is marked as current
        // again.
        var currentSong = AppHost.GetInstance().GetCurrentSong();
        if (currentSong != null)
        {
            CurrentSetList.SetCurrentTrackByName(currentSong.GetFilePath());
        }
    }

    #region Commands

    #region Undo/Redo

    /// <summary>
    /// Disabled when no list is open or when the history has nothing to undo.
    /// </summary>
    [CommandState("edit.undo")]
    private CommandState OnCanUndo()
    {
        if (CurrentSetList == null)
        {
            return CommandState.Disabled;
        }

        if (!CurrentSetList.GetCommandHistory().CanUndo())
        {
            return CommandState.Disabled;
        }

        return CommandState.Enabled;
    }

    [CommandState("edit.redo")]
    private CommandState OnCanRedo()
    {
        if (CurrentSetList == null)
        {
            return CommandState.Disabled;
        }

        if (!CurrentSetList.GetCommandHistory().CanRedo())
        {
            return CommandState.Disabled;
        }

        return CommandState.Enabled;
    }

    [Command("edit.undo")]
    private void OnUndo()
    {
        CurrentSetList?.GetCommandHistory().Undo();
    }

    [Command("edit.redo")]
    private void OnRedo()
    {
        CurrentSetList?.GetCommandHistory().Redo();
    }

    /// <summary>
    /// Returns null when there is nothing to undo. Otherwise the undo description is placed into a
    /// translated format string.
    /// </summary>
    [CommandText("edit.undo")]
    private string OnGetUndoText()
    {
        if (CurrentSetList == null)
        {
            return null;
        }

        if (CurrentSetList.GetCommandHistory().CanUndo())
        {
            return string.Format(Localizer.Translate(StringDecoder.GetString(1409939131), null), CurrentSetList.GetCommandHistory().GetUndoDescription());
        }

        return null;
    }

    [CommandText("edit.redo")]
    private string OnGetRedoText()
    {
        if (CurrentSetList == null)
        {
            return null;
        }

        if (CurrentSetList.GetCommandHistory().CanRedo())
        {
            return string.Format(Localizer.Translate(StringDecoder.GetString(1409939147), null), CurrentSetList.GetCommandHistory().GetRedoDescription());
        }

        return null;
    }

    #endregion


    /// <summary>
    /// Checked only when every selected performance is excluded from preload. Disabled when the
    /// selection has no performances, for example when only titles are selected.
    /// </summary>
    [CommandState("edit.exludeFromPreload")]
    private CommandState OnGetExcludeFromPreload()
    {
        var items = SelectedItems.OfType<SongPerformance>().ToList();
        if (items.Count == 0)
        {
            return CommandState.Disabled;
        }

        if (items.All(x => !x.GetShouldPreload()))
        {
            return CommandState.Checked;
        }

        return CommandState.Unchecked;
    }

    [Command("edit.exludeFromPreload")]
    private void OnExcludeFromPreload()
    {
        var items = SelectedItems.OfType<SongPerformance>().ToList();
        if (items.Count == 0)
        {
            return;
        }

        // The value is true when every selected item is already excluded. In that case all
        // are switched to preload; otherwise all are excluded.
        var preload = items.All(x => !x.GetShouldPreload());

        // Save prompts come only when excluding. The song currently loaded is left out of the
        // prompt, and cancelling the prompt leaves every flag unchanged.
        if (!preload)
        {
            var songs = items.Where(x => x.GetActiveSong() != null && x.GetActiveSong().IsModified() && x.GetActiveSong() != AppHost.GetInstance().GetCurrentSong())
                    .Select(x => x.GetActiveSong());

            if (!PromptSaveSongs(songs))
                return;
        }

        foreach (var item in items)
        {
            item.SetShouldPreload(preload);
        }
    }


    #region Delete/Cut/Copy/Duplicate

    /// <summary>
    /// One state serves all these commands: enabled when at least one selected index refers to an
    /// existing entry.
    /// </summary>
    [CommandState("edit.delete")]
    [CommandState("edit.deleteKeepConnections")]
    [CommandState("edit.copy")]
    [CommandState("edit.duplicate")]
    [CommandState("edit.cut")]
    [CommandState("edit.incrementFine")]
    [CommandState("edit.decrementFine")]
    [CommandState("edit.incrementCoarse")]
    [CommandState("edit.decrementCoarse")]
    private CommandState OnGetEditCommandState()
    {
        if (!SelectedItems.Any())
        {
            return CommandState.Disabled;
        }

        return CommandState.Enabled;
    }

    /// <summary>
    /// Both command names run the same removal.
    /// </summary>
    [Command("edit.delete")]
    [Command("edit.deleteKeepConnections")]
    private void OnDelete()
    {
        var items = SelectedItems.ToList();
        if (items.Count == 0)
        {
            return;
        }

        // Modified songs are offered for saving only when preload is enabled. Cancelling that
        // prompt leaves the list untouched.
        if (CurrentSetList.IsPreloadEnabled())
        {
            var songs = items.OfType<SongPerformance>()
                .Where(x => x.GetActiveSong() != null && x.GetActiveSong().IsModified())
                .Select(x => x.GetActiveSong());

            if (!PromptSaveSongs(songs))
                return;

        }

        // The undo label depends on the count: one label for a single item and another for
        // several.
        CurrentSetList.GetCommandHistory().BeginGroup(items.Count == 1 ? Localizer.Translate(StringDecoder.GetString(1409908776), null) : Localizer.Translate(StringDecoder.GetString(1409908750), null));
        foreach (var item in items)
        {
            CurrentSetList.RemoveSong(item);
        }
        CurrentSetList.GetCommandHistory().EndGroup();
    }

    /// <summary>
    /// Serializes the selected entries as JSON and puts them on the clipboard under one format
    /// name. OnPaste and OnGetPasteState read that same name back.
    /// </summary>
    [Command("edit.copy")]
    private void OnCopy()
    {
        var items = SelectedItems.ToList();
        if (items.Count == 0)
        {
            return;
        }

        var data = new DataBundle();
        data.Add(StringDecoder.GetString(1409908804), Json.Format(items));
        data.SetClipboard();
    }

    /// <summary>
    /// Copy runs before delete. If the save prompt inside OnDelete is cancelled, the items stay in
    /// the list and are still on the clipboard.
    /// </summary>
    [Command("edit.cut")]
    private void OnCut()
    {
        OnCopy();
        OnDelete();
    }

    [CommandState("edit.paste")]
    private CommandState OnGetPasteState()
    {
        if (DataBundle.QueryClipboardFormat(StringDecoder.GetString(1409908804)))
        {
            return CommandState.Enabled;
        }
        else
        {
            return CommandState.Disabled;
        }
    }

    /// <summary>
    /// Inserts the given entries as a consecutive block at the host's insert position, or at the
    /// insert-after position when after is true. Only SongPerformance entries take a program
    /// number. For example, with a next number of 5 and the items song, title, song, the songs get
    /// 5 and 6 and the title stays in between.
    /// </summary>
    private void InsertItems(List<ColoredItem> objects, bool after)
    {
        int insertPos = after ? _host.GetInsertAfterIndex() : _host.GetInsertIndex();
        var programNumber = ProgramNumbers.NextIndex(CurrentSetList.GetTracks().Select(x => x.GetBankedProgramNumber()));
        foreach (var item in objects)
        {
            if (item is SongPerformance song)
            {
                song.SetBankedProgramNumber(programNumber);
                // AddClamped keeps the running number inside the range allowed by ProgramNumbers.
                programNumber = ProgramNumbers.AddClamped(programNumber, 1);
            }

            CurrentSetList.InsertSong(insertPos++, item);
        }
    }

    /// <summary>
    /// Returns without change when the clipboard lacks the format or its JSON parses to null.
    /// Otherwise all pasted entries go in as one undo step at the host's insert position.
    /// </summary>
    [Command("edit.paste")]
    private void OnPaste()
    {
        var data = DataBundle.FromClipboard();
        if (!data.QueryFormat(StringDecoder.GetString(1409908804)))
        {
            return;
        }

        var items = Json.Parse<List<ColoredItem>>(data.GetData<string>(StringDecoder.GetString(1409908804)));
        if (items == null)
        {
            return;
        }

        CurrentSetList.GetCommandHistory().BeginGroup(Localizer.Translate(StringDecoder.GetString(1410044907), null));
        InsertItems(items, false);
        CurrentSetList.GetCommandHistory().EndGroup();
    }

    /// <summary>
    /// Used when the selection is not a single valid row. The entries are cloned through JSON and
    /// inserted after the selection with new program numbers.
    /// </summary>
    private void DuplicateSelection()
    {
        var items = SelectedItems.ToList();
        if (items.Count == 0)
        {
            return;
        }

        var copies = Json.Clone(items);
        CurrentSetList.GetCommandHistory().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409908902), null));
        InsertItems(copies, true);
        CurrentSetList.GetCommandHistory().EndGroup();
    }

    /// <summary>
    /// A single selected row gets a named duplicate; any other selection falls back to
    /// DuplicateSelection.
    /// </summary>
    [Command("edit.duplicate")]
    private void OnDuplicate()
    {
        var idx = GetSingleSelectionIndex();
        if (idx < 0)
        {
            DuplicateSelection();
            return;
        }

        var item = CurrentSetList.GetSongs()[idx];

        if (item is SongPerformance song)
        {
            // The callback receives the entered name. An unchanged name makes the copy point to
            // the same song file. A changed name is checked and the file is copied first, and an
            // exception thrown here stops the copy before anything is inserted.
            var win = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409908933), null), song.GetSongName(), newName =>
            {
                string newFile;
                if (newName != song.GetSongName())
                {
                    if (string.IsNullOrEmpty(newName) || newName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                        throw new InvalidOperationException(StringDecoder.GetString(1409912504));

                    // The new path is in the same folder as the original, built from the new name,
                    // a fixed separator string and the default song extension.
                    newFile = Path.Combine(Path.GetDirectoryName(song.GetSongFilePath()), string.Concat(newName, StringDecoder.GetString(1410061836), AppEnvironment.GetDefaultExtension()));

                    // When related files are processed, SiblingFileRenamer must accept the new
                    // name first; a refusal becomes an OperationCanceledException.
                    if (MainWindow2.Instance.ProcessRelatedSongFiles && !SiblingFileRenamer.ValidateFile(song.GetSongFilePath(), newFile, SafeOperations.LookupKeys))
                        throw new OperationCanceledException();

                    File.Copy(song.GetSongFilePath(), newFile);
                }
                else
                {
                    newFile = song.GetSongFilePath();
                }

                var copy = new SongPerformance();
                copy.SetSongFile(newFile);
                copy.SetBankedProgramNumber(ProgramNumbers.NextIndex(CurrentSetList.GetTracks().Select(x => x.GetBankedProgramNumber())));
                CurrentSetList.GetCommandHistory().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409912528), null));
                // The copy goes directly below the original, as its own undo step.
                CurrentSetList.InsertSong(idx + 1, copy);
                CurrentSetList.GetCommandHistory().EndGroup();
            });
            win.SetAllowEmpty(false);
            win.DoModal();
        }

        // A title is cloned with the text the user entered and inserted at the host's insert-after
        // index, but only when the dialog returns true.
        if (item is TitleModel sep)
        {
            var win = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409908878), null), sep.Title, newName => { });
            if (win.DoModal())
            {
                var copy = Json.Clone(sep);
                copy.Title = win.GetResultText();
                CurrentSetList.GetCommandHistory().BeginGroup(Localizer.Translate(Localizer.Translate(StringDecoder.GetString(1409908966), null), null));
                CurrentSetList.InsertSong(_host.GetInsertAfterIndex(), copy);
                CurrentSetList.GetCommandHistory().EndGroup();
            }
        }
    }
    #endregion Delete/Cut/Copy/Duplicate

    #region Color/Rename

    /// <summary>
    /// Keeps only the selected indices that fall inside the list, checking both ends.
    /// </summary>
    IEnumerable<int> GetValidSelectedIndicies() => _host.GetSelectedIndices().Where(IsValidItemIndex);

    /// <summary>
    /// Auto is returned when nothing is selected or when the selected entries differ in color.
    /// Otherwise the color they all share is returned.
    /// </summary>
    BasicColor IColored.Color
    {
        get
        {
            var first = SelectedItems.FirstOrDefault();
            if (first != null)
            {
                var color = first.GetColor();
                if (!SelectedItems.All(a => a.GetColor() == color))
                {
                    return BasicColor.Auto;
                }
                else
                {
                    return color;
                }
            }

            return BasicColor.Auto;
        }
        set
        {
            // Setting a color recolors every selected entry in one undo step.
            CurrentSetList.GetCommandHistory().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409908837), null));
            EnumerableExtensions2.ForEachItem(SelectedItems, a => CurrentSetList.SetSongColor(a, value));
            CurrentSetList.GetCommandHistory().EndGroup();
        }
    }

    /// <summary>
    /// Disabled when nothing valid is selected or when the topmost selected row is already at index
    /// 0.
    /// </summary>
    [CommandState("edit.moveUp")]
    private CommandState OnGetMoveUpState()
    {
        if (!GetValidSelectedIndicies().Any())
        {
            return CommandState.Disabled;
        }

        if (GetValidSelectedIndicies().Min() <= 0)
        {
            return CommandState.Disabled;
        }
        else
        {
            return CommandState.Enabled;
        }
    }

    /// <summary>
    /// Disabled when the bottommost selected row is already the last entry.
    /// </summary>
    [CommandState("edit.moveDown")]
    private CommandState OnGetMoveDownState()
    {
        if (!GetValidSelectedIndicies().Any())
        {
            return CommandState.Disabled;
        }

        var maxIndex = GetValidSelectedIndicies().Max();

        if (maxIndex < 0 || maxIndex + 1 >= CurrentSetList.GetSongs().Count)
        {
            return CommandState.Disabled;
        }
        else
        {
            return CommandState.Enabled;
        }
    }

    /// <summary>
    /// Only the topmost and bottommost selected indices are used, so gaps in the selection are
    /// ignored. MoveSong receives the index just above the block and the block's last index.
    /// </summary>
    [Command("edit.moveUp")]
    private void OnMoveUp()
    {
        if (!GetValidSelectedIndicies().Any())
        {
            return;
        }

        int from = GetValidSelectedIndicies().Min();
        int to = GetValidSelectedIndicies().Max();
        if (from > 0)
        {
            CurrentSetList.MoveSong(from - 1, to);
        }
    }

    /// <summary>
    /// MoveSong receives the index just below the block and the block's first index. It is called
    /// only when a row exists below the block.
    /// </summary>
    [Command("edit.moveDown")]
    private void OnMoveDown()
    {
        if (!GetValidSelectedIndicies().Any())
        {
            return;
        }

        int from = GetValidSelectedIndicies().Min();
        int to = GetValidSelectedIndicies().Max();
        if (to >= 0 && to + 1 < CurrentSetList.GetSongs().Count)
        {
            CurrentSetList.MoveSong(to + 1, from);
        }
    }

    #endregion Color/Rename

    #region General Editing Commands

    /// <summary>
    /// Enabled only for a single selected SongPerformance; titles have no properties dialog.
    /// </summary>
    [CommandState("edit.properties")]
    private CommandState OnCanProperties()
    {
        var idx = GetSingleSelectionIndex();
        if (idx >= 0 && CurrentSetList.GetSongs()[idx] is SongPerformance)
        {
            return CommandState.Enabled;
        }

        return CommandState.Disabled;
    }

    [Command("edit.properties")]
    private void OnProperties()
    {
        var idx = GetSingleSelectionIndex();
        if (idx < 0)
        {
            return;
        }

        if (CurrentSetList.GetSongs()[idx] is SongPerformance item)
        {
            var win = new SongFileDialog(CurrentSetList, item);
            win.DoModal();
        }
    }

    [CommandState("edit.rename")]
    private CommandState OnCanRename()
    {
        if (GetSingleSelectionIndex() >= 0)
        {
            return CommandState.Enabled;
        }
        else
        {
            return CommandState.Disabled;
        }
    }

    /// <summary>
    /// A song rename also renames its file on disk, so the new name must be a valid file name.
    /// </summary>
    [Command("edit.rename")]
    private void OnRename()
    {
        var idx = GetSingleSelectionIndex();
        if (idx < 0)
        {
            return;
        }

        var item = CurrentSetList.GetSongs()[idx];

        if (item is SongPerformance song)
        {
            var win = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409908853), null), song.GetSongName(), newName =>
            {
                SafeIo.ThrowIfInvalidFileName(newName);
                var newFile = Path.Combine(Path.GetDirectoryName(song.GetSongFilePath()), string.Concat(newName, StringDecoder.GetString(1410061836), AppEnvironment.GetDefaultExtension()));

                if (MainWindow2.Instance.ProcessRelatedSongFiles)
                {
                    // With related files enabled, sibling files move together, and a refusal
                    // cancels through OperationCanceledException. Otherwise only the song file is
                    // moved.
                    if (!SiblingFileRenamer.TryMoveFile(song.GetSongFilePath(), newFile, SafeOperations.LookupKeys))
                        throw new OperationCanceledException();
                }
                else
                    File.Move(song.GetSongFilePath(), newFile);

                // This runs before SetSongFile, so GetSongFilePath still returns the old path for
                // the session rename.
                AppHost.GetInstance().GetSession().RenameEntry(song.GetSongFilePath(), newFile);

                CurrentSetList.ApplySongAction(song, () => song.SetSongFile(newFile));
                // The history is cleared after a rename, so no earlier step can be undone
                // afterwards.
                CurrentSetList.GetCommandHistory().Clear();

                // A list that has a source path is saved right away, so the file on disk stores
                // the new song path.
                if (!string.IsNullOrEmpty(CurrentSetList.GetSourcePath()))
                    CurrentSetList.SaveToFile(CurrentSetList.GetSourcePath(), true);
            });

            win.DoModal();
        }

        // A title rename changes only the text, through ApplySongAction, and only when the dialog
        // returns true.
        if (item is TitleModel sep)
        {
            var win = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409908878), null), sep.Title, newName => { });
            if (win.DoModal())
            {
                CurrentSetList.ApplySongAction(sep, () => sep.Title = win.GetResultText());
            }
        }
    }

    [CommandState("control.loadSelectedSong")]
    private CommandState OnCanLoadSelectedSong()
    {
        var idx = GetSingleSelectionIndex();
        if (idx >= 0 && CurrentSetList.GetSongs()[idx] is SongPerformance)
        {
            return CommandState.Enabled;
        }

        return CommandState.Disabled;
    }

    /// <summary>
    /// Loads the selected performance into the preview target in instant mode.
    /// </summary>
    [Command("control.loadSelectedSong")]
    private void OnLoadSelectedSong()
    {
        var idx = GetSingleSelectionIndex();
        if (idx < 0)
        {
            return;
        }

        if (CurrentSetList.GetSongs()[idx] is SongPerformance item)
        {
            CurrentSetList.LoadTrack(LoadTarget.Preview, item, LoadMode.Instant, StringDecoder.GetString(1410044173), null);
        }
    }

    [CommandText("edit.incrementFine")]
    private string OnGetIncrementText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909511), null);
    }

    [CommandText("edit.decrementFine")]
    private string OnGetDecrementText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909536), null);
    }

    /// <summary>
    /// The command name selects a delta of +1, -1, +128 or -128. Any other name leaves the delta at
    /// 0.
    /// </summary>
    [Command("edit.incrementFine")]
    [Command("edit.decrementFine")]
    [Command("edit.incrementCoarse")]
    [Command("edit.decrementCoarse")]
    private void OnAdjustProgramNumber(string command)
    {
        int delta = 0;
        if (command == StringDecoder.GetString(1410041378))
        {
            delta = 1;
        }
        else if (command == StringDecoder.GetString(1410041401))
        {
            delta = -1;
        }
        else if (command == StringDecoder.GetString(1409991476))
        {
            delta = 128;
        }
        else if (command == StringDecoder.GetString(1409991528))
        {
            delta = -128;
        }

        var items = SelectedItems.OfType<SongPerformance>().ToList();
        if (items.Count == 0)
        {
            return;
        }

        CurrentSetList.GetCommandHistory().BeginGroup(items.Count == 1 ? Localizer.Translate(StringDecoder.GetString(1409909596), null) : Localizer.Translate(StringDecoder.GetString(1409909569), null));
        foreach (var item in items)
        {
            // Each selected performance is shifted by the same delta, clamped by AddClamped. For
            // example, with a delta of -1, numbers 4 and 9 become 3 and 8.
            CurrentSetList.SetTrackPosition(item, ProgramNumbers.AddClamped(item.GetBankedProgramNumber(), delta));
        }
        CurrentSetList.GetCommandHistory().EndGroup();
    }

    /// <summary>
    /// Sorts only the selected entries that are inside the list. Comparison is case-insensitive by
    /// name, and titles are placed before performances.
    /// </summary>
    [Command("edit.sortByName")]
    private void OnSortByName()
    {
        if (CurrentSetList == null)
        {
            return;
        }

        CurrentSetList.SortSongs(GetValidSelectedIndicies(), new NameComparer());
    }

    [Command("edit.sortByProgramNumber")]
    private void OnSortByProgramNumber()
    {
        if (CurrentSetList == null)
        {
            return;
        }

        CurrentSetList.SortSongs(GetValidSelectedIndicies(), new ProgramNumberComparer());
    }

    /// <summary>
    /// The dialog gets whether more than one row is selected and the first selected number as its
    /// starting value. The first choice widens the target from the selection to every track in the
    /// list.
    /// </summary>
    [Command("edit.reassignProgramNumbers")]
    private void OnReassignProgramNumbers()
    {
        var items = SelectedItems.OfType<SongPerformance>().ToList();
        if (items.Count < 1)
        {
            return;
        }

        var win = new RadioChoiceDialog(items.Count > 1, items[0].GetBankedProgramNumber());
        if (!win.DoModal())
        {
            return;
        }

        if (win.IsFirstChoiceSelected())
        {
            items = CurrentSetList.GetTracks().ToList();
        }

        int programNumber = win.GetNumericValue();
        CurrentSetList.GetCommandHistory().BeginGroup(Localizer.Translate(StringDecoder.GetString(1409995488), null));
        foreach (var item in items)
        {
            CurrentSetList.SetTrackPosition(item, programNumber);
            // The next number is one more than the number the item holds after SetTrackPosition,
            // clamped.
            programNumber = ProgramNumbers.AddClamped(item.GetBankedProgramNumber(), 1);
        }
        CurrentSetList.GetCommandHistory().EndGroup();
    }

    #endregion General Editing Commands

    #region File Commands

    /// <summary>
    /// Adds the loaded song to the end of the list. A song with no file path cannot be added, so
    /// only a message is shown.
    /// </summary>
    [Command("file.addCurrentSongToSetList")]
    public void AddCurrentSongToSetList()
    {
        _host.InvokeSetListCommand();

        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null)
        {
            return;
        }

        if (string.IsNullOrEmpty(song.GetFilePath()))
        {
            MessageBox.Information(StringDecoder.GetString(1409909624));
            return;
        }

        AddSongsToSetList(new List<string>() { song.GetFilePath() });
    }

    /// <summary>
    /// Runs a main-window command and then opens the picker that performs the adding.
    /// </summary>
    [Command("file.addSongsToSetList")]
    public void AddSongsToSetListFromLibrary()
    {
        _host.InvokeSetListCommand();
        MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410041058), null);
        ItemPickerDialog3.Show();
    }

    /// <summary>
    /// Lets the user pick several song files, starting in the songs folder. Cancelling adds
    /// nothing.
    /// </summary>
    [Command("file.addSongsToSetListBrowse")]
    public void AddSongsFromFiles()
    {
        _host.InvokeSetListCommand();

        var dlg = new FileDialog()
        {
            Directory = AppHost.GetInstance().GetSongsFolder(),
            LoadFileTypes = new string[] { Localizer.Translate(StringDecoder.GetString(1409993081), null), StringDecoder.GetString(1410021846) + AppEnvironment.GetDefaultExtension() },
            MultiSelect = true,
        };

        if (!DialogHelpers.PromptForFile(dlg))
        {
            return;
        }

        AddSongsToSetList(dlg.FileNames.ToList());
    }

    /// <summary>
    /// Asks for a title and inserts it. With the end-of-list command it goes after the last entry.
    /// Otherwise it goes at the first selected index, or at -1 when nothing is selected.
    /// </summary>
    [Command("file.addBreakToSetList")]
    [Command("file.addBreakToEndOfSetList")]
    public void AddBreak(string command)
    {
        _host.InvokeSetListCommand();

        var win = new TextInputDialog4(Localizer.Translate(StringDecoder.GetString(1409908878), null), string.Empty, newName => { });
        if (!win.DoModal())
        {
            return;
        }

        int position = -1;
        if (command == StringDecoder.GetString(1410041306))
        {
            position = CurrentSetList.GetSongs().Count;
        }
        else if (_host.GetSelectedIndices().Count() > 0)
        {
            position = _host.GetSelectedIndices().First();
        }

        var sep = new TitleModel();
        sep.Title = win.GetResultText();
        CurrentSetList.InsertSong(position, sep);
    }

    /// <summary>
    /// The new list is loaded only after the current one may be closed and a template has been
    /// chosen.
    /// </summary>
    [Command("file.newSetList")]
    private void OnNewSetList()
    {
        if (ConfirmCloseSetList())
        {
            var chooser = new PluginChooserDialog(Localizer.Translate(StringDecoder.GetString(1410003065), null), StringDecoder.GetString(1410021846) + AppEnvironment.transcodeExtension);
            if (!chooser.ShowChooser())
            {
                return;
            }

            AppHost.GetInstance().LoadRackFromName(chooser.GetSelected());
        }
    }

    [CommandText("file.save")]
    public string SaveText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909693), null);
    }

    [CommandText("file.saveAs")]
    public string SaveAsText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909712), null);
    }

    [CommandText("file.saveCopyAs")]
    public string SaveCopyAsText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909741), null);
    }

    [CommandText("file.saveAsTemplate")]
    public string SaveAsTemplateText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909261), null);
    }

    [Command("file.save")]
    [Command("file.saveSetList")]
    public void Save()
    {
        SaveSetList();
    }

    [Command("file.saveAs")]
    [Command("file.saveSetListAs")]
    public void SaveAs()
    {
        SaveSetListAs(false);
    }

    [Command("file.saveCopyAs")]
    [Command("file.saveSetListCopyAs")]
    public void SaveCopyAs()
    {
        SaveSetListAs(true);
    }

    /// <summary>
    /// The template is written with copy set to true. A failure is shown with the target path.
    /// </summary>
    [Command("file.saveAsTemplate")]
    [Command("file.saveSetListAsTemplate")]
    public void SaveAsTemplate()
    {
        var win = new SaveTemplateWindow(StringDecoder.GetString(1410061836) + AppEnvironment.transcodeExtension);
        win.Title = Localizer.Translate(StringDecoder.GetString(1409909293), null);
        if (!win.DoModal())
        {
            return;
        }

        try
        {
            AppHost.GetInstance().SaveRack(win.BuildTargetPath(), true);
        }
        catch (Exception ex)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409909320), null), win.BuildTargetPath()), ex);
        }
    }

    /// <summary>
    /// Requires a non-empty list that has been saved, because both tools write their output next to
    /// the list's source path.
    /// </summary>
    [CommandState("tools.verifySetList")]
    [CommandState("tools.printableSetList")]
    private CommandState OnGetSetListToolsState()
    {
        if (CurrentSetList != null && CurrentSetList.GetSongs().Count > 0 && !string.IsNullOrEmpty(CurrentSetList.GetSourcePath()))
        {
            return CommandState.Unchecked;
        }

        return CommandState.Disabled;
    }

    /// <summary>
    /// Allowed whenever the list has a source path, even if it has no changes.
    /// </summary>
    [CommandState("file.revert")]
    [CommandState("file.revertSetList")]
    public CommandState CanRevert()
    {
        if (CurrentSetList != null && CurrentSetList.GetSourcePath() != null)
        {
            return CommandState.Unchecked;
        }

        return CommandState.Disabled;
    }

    [CommandText("file.revert")]
    public string RevertText()
    {
        return Localizer.Translate(StringDecoder.GetString(1409909356), null);
    }

    /// <summary>
    /// Does something only when the list is dirty. After confirmation, the list is reopened from
    /// its source path, which drops the unsaved edits.
    /// </summary>
    [Command("file.revert")]
    [Command("file.revertSetList")]
    public void Revert()
    {
        if (CurrentSetList != null && CurrentSetList.GetSourcePath() != null && CurrentSetList.GetDirty())
        {
            if (!MessageBox.PromptYesNo(string.Format(StringDecoder.GetString(1409909386), CurrentSetList.GetSourcePath())))
            {
                return;
            }

            AppHost.GetInstance().OpenRack(CurrentSetList.GetSourcePath());
        }
    }

    #endregion File Commands

    #region Tools

    /// <summary>
    /// When the validator finds no errors, the user is asked whether to write the report anyway.
    /// The report goes next to the list with a changed extension and is then opened. Any exception
    /// ends in an error message.
    /// </summary>
    [Command("tools.verifySetList")]
    private void OnVerifySetList()
    {
        try
        {
            var validator = new RoutingValidator();
            validator.Validate(CurrentSetList);
            if (!validator.HasErrors() && !MessageBox.PromptYesNo(StringDecoder.GetString(1409909469)))
            {
                return;
            }

            var reportFile = Path.ChangeExtension(CurrentSetList.GetSourcePath(), StringDecoder.GetString(1409910025));
            using (var writer = new StreamWriter(reportFile))
            {
                validator.GetLogger().WriteTo(writer);
            }

            Platform.OpenFile(reportFile);
        }
        catch (Exception ex)
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409910046), null), ex);
        }
    }

    /// <summary>
    /// A missing template resource throws into the catch block below, so the user sees the same
    /// error as for a failed render.
    /// </summary>
    [Command("tools.printableSetList")]
    private void OnPrintableSetList()
    {
        try
        {
            var templateFile = AppHost.GetInstance().FindResourceFile(StringDecoder.GetString(1409910079));
            if (templateFile == null)
            {
                throw new InvalidOperationException(StringDecoder.GetString(1409910100));
            }

            // The set list is wrapped in a shim and rendered through the parsed template into a
            // file next to the list.
            var shim = new SetListShim(CurrentSetList);
            var scope = new ScopeStack(TemplateParser.ParseFile(templateFile), shim);
            var outputFile = Path.ChangeExtension(CurrentSetList.GetSourcePath(), StringDecoder.GetString(1409910149));
            using (var writer = new StreamWriter(outputFile))
            {
                scope.Render(writer);
            }

            Platform.OpenFile(outputFile);
        }
        catch (Exception ex)
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409910161), null), ex);
        }
    }

    /// <summary>
    /// Appends entries chosen from another set list file. Each entry is cloned, so the source list
    /// is not changed.
    /// </summary>
    [Command("file.importSongsFromSetList")]
    private void OnImportSongsFromSetList()
    {
        _host.InvokeSetListCommand();

        var dlg = new FileDialog()
        {
            Title = StringDecoder.GetString(1409910207),
            LoadFileTypes = new string[] { Localizer.Translate(StringDecoder.GetString(1409985583), null), StringDecoder.GetString(1410021846) + AppEnvironment.transcodeExtension },
        };

        if (!DialogHelpers.PromptForFile(dlg))
        {
            return;
        }

        try
        {
            var source = new Playlist();
            source.LoadFromFile(dlg.FileName);

            var picker = new ItemSelectionDialog2(source);
            if (!picker.DoModal())
            {
                return;
            }

            bool started = false;
            foreach (var item in picker.GetSelectedItems())
            {
                if (!started)
                {
                    CurrentSetList.GetCommandHistory().BeginGroup(Localizer.Translate(StringDecoder.GetString(1410002924), null));
                    started = true;
                }

                var copy = Json.Clone(item);
                // Unless the picker's remember option is set, each imported performance gets a new
                // program number, worked out again for each item.
                if (!picker.IsRemembered() && copy is SongPerformance song)
                {
                    song.SetBankedProgramNumber(ProgramNumbers.NextIndex(CurrentSetList.GetTracks().Select(x => x.GetBankedProgramNumber())));
                }

                CurrentSetList.InsertSong(CurrentSetList.GetSongs().Count, copy);
            }

            if (started)
            {
                CurrentSetList.GetCommandHistory().EndGroup();
            }

            var currentSong = AppHost.GetInstance().GetCurrentSong();
            if (currentSong != null)
            {
                CurrentSetList.SetCurrentTrackByName(currentSong.GetFilePath());
            }
        }
        catch (Exception ex)
        {
            MessageBox.Error(Localizer.Translate(StringDecoder.GetString(1409910239), null), ex);
        }
    }

    /// <summary>
    /// Switches preload on or off. Turning it off first asks about unsaved songs, and cancelling
    /// keeps it on. The host's filter is reset after the switch.
    /// </summary>
    [Command("tools.preloadSetList")]
    private void OnPreloadSetList()
    {
        if (CurrentSetList == null)
        {
            return;
        }

        if (CurrentSetList.IsPreloadEnabled() && !ConfirmUnsavedSongs())
        {
            return;
        }

        CurrentSetList.SetPreloadEnabled(!CurrentSetList.IsPreloadEnabled());
        _host.ResetFilter();
    }

    [CommandState("tools.preloadSetList")]
    private CommandState OnGetPreloadSetListState()
    {
        if (CurrentSetList == null)
        {
            return CommandState.Disabled;
        }

        if (CurrentSetList.IsPreloadEnabled())
        {
            return CommandState.Checked;
        }

        return CommandState.Unchecked;
    }

    #endregion Tools

    #endregion Commands

    /// <summary>
    /// Valid from 0 up to one less than the number of entries.
    /// </summary>
    private bool IsValidItemIndex(int index)
    {
        return index >= 0 && index < CurrentSetList.GetSongs().Count;
    }

    /// <summary>
    /// Performances compare by banked program number and titles by case-insensitive title. In a
    /// mixed pair the title sorts first: a title as the first argument gives -1, and as the second
    /// gives 1.
    /// </summary>
    private sealed class ProgramNumberComparer : IComparer<ColoredItem>
    {
        public int Compare(ColoredItem a, ColoredItem b)
        {
            var songA = a as SongPerformance;
            var songB = b as SongPerformance;
            if (songA != null && songB != null)
            {
                return songA.GetBankedProgramNumber() - songB.GetBankedProgramNumber();
            }

            var sepA = a as TitleModel;
            var sepB = b as TitleModel;
            if (sepA != null && sepB != null)
            {
                return string.Compare(sepA.Title, sepB.Title, true);
            }

            if (sepA == null)
            {
                return 1;
            }

            return -1;
        }
    }

    /// <summary>
    /// Same ordering rules as ProgramNumberComparer, but performances are compared
    /// case-insensitively by song name.
    /// </summary>
    private sealed class NameComparer : IComparer<ColoredItem>
    {
        public int Compare(ColoredItem a, ColoredItem b)
        {
            var songA = a as SongPerformance;
            var songB = b as SongPerformance;
            if (songA != null && songB != null)
            {
                return string.Compare(songA.GetSongName(), songB.GetSongName(), true);
            }

            var sepA = a as TitleModel;
            var sepB = b as TitleModel;
            if (sepA != null && sepB != null)
            {
                return string.Compare(sepA.Title, sepB.Title, true);
            }

            if (sepA == null)
            {
                return 1;
            }

            return -1;
        }
    }
}
