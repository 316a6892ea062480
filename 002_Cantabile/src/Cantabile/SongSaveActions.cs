/*
 * Saves songs to disk, prompting for a location when a song has no file name or needs a new one.
 * SaveSong sends the current song through the application host, saves any other song directly, and
 * logs and shows any error. SaveSongAs asks for a path, checks its extension and clashes with
 * loaded songs, handles related files, saves through the host, then may offer to add the song to
 * the open set list.
 */
using System;
using Topten.GuiKit;
using Cantabile.Utils;
using Topten.GuiKit.Primitives;
using Cantabile.Racks;
using Cantabile.Core;
using Cantabile.Cantabilities;
using static AppHost;
using static Cantabile.Translation;
using Cantabile.SongRunner;
using Cantabile.Cantabilities.Services;

namespace Cantabile
{
    public static class SongSaveActions
    {
        /// <summary>
        /// Returns true when saved or when the song is null, and false when the user cancels or
        /// saving fails; a song with no file name goes to SaveSongAs instead.
        /// </summary>
        public static bool SaveSong(Song song)
        {
            if (song == null)
                return true;

            if (song.FileName == null)
                return SaveSongAs(song, false);

            // The current song is saved by the host rather than directly, with a null path.
            if (song == Instance.Song)
                return Instance.SaveSong(null, false);

            try
            {
                song.Save(song.FileName, true);
                return true;
            } 
            catch (Exception x)
            {
                Log.Exception("Error saving song", x);
                Instance.ShowError(x.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns false on cancel, a clash with another loaded song, related-file handling
        /// declining, or a failed save.
        /// </summary>
        public static bool SaveSongAs(Song song, bool asCopy)
        {
            var fd = new FileDialog()
            {
                LoadFileTypes = new string[]
                {
                    T("Song Files"),
                    "*." + Edition.SongExtension
                },
                FileName = song.FileName,
            };

            // With no existing name the dialog starts in the songs folder.
            if (String.IsNullOrEmpty(fd.FileName))
                fd.Directory = Folder.EnsureExists(Instance.SongsFolder);

            // Prompt for save location
            while (true)
            {
                // Cancelling the dialog ends the save; a wrong extension shows an error and
                // prompts again.
                if (!fd.PromptSave())
                    return false;

                // Check file extension
                if (Edition.ExtensionKind(fd.FileName) != "cantabilesong")
                {
                    MessageBox.Error(String.Format(T("Song files must be saved with a .{0} file extension"), Edition.SongExtension));
                    continue;
                }

                break;
            }

            // Check if overwriting a loaded song
            if (!RackManager.IsSameFile(fd.FileName, song.FileName) && Instance.RackManager.Get<Song>(fd.FileName) != null)
            {
                // Saving over the song's own file is allowed; only a different file already loaded
                // as a song is refused.
                MessageBox.Error(String.Format(T("A song with this name is already loaded and can't be overwritten.\n\n{0}"), fd.FileName));
                return false;
            }

            // Handle related files
            if (MainWindow.Instance.ProcessRelatedSongFiles)
            {
                // Files with the ignored extensions are passed along so they are left out of
                // related-file handling.
                if (!RelatedFiles.WillSaveAs(song.FileName, fd.FileName, RelatedFileExtensionsToIgnore))
                    return false;
            }

            // Do it
            if (!Instance.SaveSong(fd.FileName, asCopy))
                return false;

            // Set lists only available in some editions
            if (Edition.Has(Feature.SetLists))
            {
                // Add to current set list?
                if (Instance.SetList != null && !string.IsNullOrEmpty(Instance.SetList.FileName))
                {
                    // Declining this prompt still counts as a successful save.
                    if (MessageBox.PromptYesNo(string.Format(T("Do you want to add the song '{0}' to the set list '{1}'"), System.IO.Path.GetFileNameWithoutExtension(fd.FileName), System.IO.Path.GetFileNameWithoutExtension(Instance.SetList.FileName))))
                    {
                        MainWindow.Instance.GetSidePanelView().SetListPanel.CommandHandler.AddFiles(new string[] { fd.FileName });
                    }
                }
            }

            return true;
        }


        /// <summary>
        /// The set list entry depends on the edition's set list extension.
        /// </summary>
        public static string[] RelatedFileExtensionsToIgnore = new string[]
        {
            ".cantabileRack",
            ".cantabileSession",
            "."+Edition.SetListExtension,
            ".cantabileProfile",
        };
    }
}
