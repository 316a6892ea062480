/*
 * Saves songs, either to their own file or to a name chosen in a file dialog. TryDetach returns
 * true for a null song. A song with no path goes through ExportAs, and the current song is handed
 * to the host's OpenSong with no file name. ExportAs checks the extension, clashes with other
 * loaded songs, and related files named by LookupKeys before writing. It may then offer to add the
 * file to the set list. Failed writes are logged and reported, and return false.
 */
using System;
using System.IO;
using Topten.GuiKit;

public static partial class SafeOperations
{
    /// <summary>
    /// Passed to SiblingFileRenamer.ValidateFile when a song that already has a path is saved under
    /// a new name with related-file processing on.
    /// </summary>
    public static string[] LookupKeys = [
        AppEnvironment.PatchBayExt,
        AppEnvironment.PatchBayDefExt,
        "chalitem" + AppEnvironment.transcodeExtension,
        AppEnvironment.RackDefExt,
    ];

    public static bool TryDetach(Song song, bool running)
    {
        if (song == null)
        {
            return true;
        }

        // A song never saved has no path, so it needs a name: ExportAs prompts for one, not as a
        // copy.
        if (song.GetFilePath() == null)
        {
            return ExportAs(song, false, running);
        }

        if (song == AppHost.GetInstance().GetCurrentSong())
        {
            return AppHost.GetInstance().OpenSong(null, false, running);
        }

        // Saves to the song's own path; the true argument is the opposite of ExportAs's copy case.
        try
        {
            song.SaveFile(song.GetFilePath(), true);
            return true;
        }
        catch (Exception ex)
        {
            AppLogger.LogError("Failed to export item", ex);
            AppHost.GetInstance().ErrorReported(ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Asks for a song file name (repeating until it has the song extension) and saves the song
    /// there; false when cancelled, when the name belongs to another loaded song, or when the
    /// write fails. With asCopy the song keeps its own path. A saved song may be added to the
    /// current set list.
    /// </summary>
    public static bool ExportAs(Song song, bool asCopy, bool running)
    {
        var app = AppHost.GetInstance();
        var dlg = new FileDialog()
        {
            LoadFileTypes = new string[] { Localizer.Translate("Song Files", null), StringDecoder.GetString(1410021846) + AppEnvironment.GetDefaultExtension() },
            FileName = song.GetFilePath(),
        };

        // A song with no path starts the dialog in the songs folder.
        if (string.IsNullOrEmpty(dlg.FileName))
            dlg.Directory = DirectoryHelper.EnsureDirectory(app.GetSongsFolder());

        // Loops until the chosen name has the song file kind, showing an error each time it does
        // not; cancelling any prompt returns false.
        while (true)
        {
            if (!DialogHelpers.PromptForFileWithOption(dlg))
                return false;

            if (AppEnvironment.GetFileKind(dlg.FileName) == StringDecoder.GetString(1410053098))
                break;

            MessageBox.Error(string.Format(Localizer.Translate("Song files must be saved with a .{0} file extension", null), AppEnvironment.GetDefaultExtension()));
        }

        // Another loaded song's file can't be overwritten
        if (!NameMatcher.NameEquals(dlg.FileName, song.GetFilePath()) && app.GetSession().GetEntry<Song>(dlg.FileName) != null)
        {
            MessageBox.Error(string.Format(Localizer.Translate("A song with this name is already loaded and can't be overwritten.\n\n{0}", null), dlg.FileName));
            return false;
        }

        // With related-file processing on and an existing path, ValidateFile checks the old and
        // new names against LookupKeys; a false result stops before anything is written.
        if (MainWindow2.Instance.ProcessRelatedSongFiles && song.GetFilePath() != null && !SiblingFileRenamer.ValidateFile(song.GetFilePath(), dlg.FileName, LookupKeys))
            return false;

        // The current song is saved through the host's OpenSong, and other songs are written here
        // directly.
        if (song == app.GetCurrentSong())
        {
            if (!app.OpenSong(dlg.FileName, asCopy, running))
                return false;
        }
        else
        {
            try
            {
                song.SaveFile(dlg.FileName, !asCopy);
            }
            catch (Exception ex)
            {
                AppLogger.LogError("Failed to export item", ex);
                app.ErrorReported(ex.Message);
                return false;
            }
        }

        // Offer to add the song to the current set list
        var setList = app.GetCurrentRack();
        // The prompt needs the set-list feature and a current rack with a source path. The song is
        // already saved at this point, so the method returns true whatever the answer.
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists) && setList != null && !string.IsNullOrEmpty(setList.GetSourcePath()))
        {
            if (MessageBox.PromptYesNo(string.Format(Localizer.Translate("Do you want to add the song '{0}' to the set list '{1}'", null), Path.GetFileNameWithoutExtension(dlg.FileName), Path.GetFileNameWithoutExtension(setList.GetSourcePath()))))
                MainWindow2.Instance.GetSidePanelView().GetMonitorPanel().GetSelectionState().AddSongsToSetList(new string[] { dlg.FileName });
        }

        return true;
    }
}
