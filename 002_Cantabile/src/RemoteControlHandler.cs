/*
 * Exposes the current set list through an HTTP router: read endpoints return snapshots of the
 * songs and the current position, command endpoints load songs or whole set lists, and playlist
 * and rack events are pushed to clients with SendEvent. OnEnter subscribes to the app-level
 * rack-change and rack-state events and attaches to the current rack's playlist, and OnClose
 * removes all of these again. The one playlist being watched sits in a single field, swapped by
 * AttachPlaylist and DetachPlaylist so handlers stay on one playlist at a time. MakeItemInfo
 * builds the per-song payload and MakePlaylistInfo the whole-list payload, and both events and
 * endpoints share them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

internal sealed class RemoteControlHandler : HttpRouter
{
    /// <summary>
    /// The playlist whose events are subscribed, or null when none is attached; DetachPlaylist
    /// relies on it to remove exactly the handlers AttachPlaylist added.
    /// </summary>
    Playlist _playlist;

    public override void OnEnter()
    {
        // Rack switches re-run AttachPlaylist, so the watched playlist follows whichever rack
        // becomes current.
        AppHost.GetInstance().currentRackChanged.AddHandler(OnCurrentRackChanged, 0);
        AppHost.GetInstance().rackStateEvent.AddAction(OnRackStateChanged, 0);
        AttachPlaylist(AppHost.GetInstance().GetCurrentRack());
        base.OnEnter();
    }

    public override void OnClose()
    {
        // Undoes everything OnEnter registered, so that after close no handler still points at
        // this router.
        DetachPlaylist();
        AppHost.GetInstance().currentRackChanged.RemoveHandler(OnCurrentRackChanged);
        AppHost.GetInstance().rackStateEvent.RemoveAction(OnRackStateChanged);
        base.OnClose();
    }

    void AttachPlaylist(Playlist playlist)
    {
        // Detaching first removes the handlers from any previously watched playlist before the
        // field is overwritten.
        DetachPlaylist();
        _playlist = playlist;
        if (_playlist != null)
        {
            _playlist.AddedItems.AddHandler(OnItemAdded, 0);
            _playlist.RemovedItems.AddHandler(OnItemRemoved, 0);
            _playlist.MovedIndices.AddHandler(OnItemMoved, 0);
            _playlist.ChangedItems.AddHandler(OnItemChanged, 0);
            _playlist.OrderChanged.AddAction(OnOrderChanged, 0);
            _playlist.ReorderedItems.AddHandler(OnItemsReordered, 0);
            _playlist.ItemsRefreshed.AddAction(OnItemsRefreshed, 0);
            _playlist.ActiveChanged.AddAction(OnActiveChanged, 0);
        }
    }

    void DetachPlaylist()
    {
        if (_playlist != null)
        {
            _playlist.AddedItems.RemoveHandler(OnItemAdded);
            _playlist.RemovedItems.RemoveHandler(OnItemRemoved);
            _playlist.MovedIndices.RemoveHandler(OnItemMoved);
            _playlist.ChangedItems.RemoveHandler(OnItemChanged);
            _playlist.OrderChanged.RemoveAction(OnOrderChanged);
            _playlist.ReorderedItems.RemoveHandler(OnItemsReordered);
            _playlist.ItemsRefreshed.RemoveAction(OnItemsRefreshed);
            _playlist.ActiveChanged.RemoveAction(OnActiveChanged);
        }
        // Cleared even when it was already null, so the field is null after every call.
        _playlist = null;
    }

    void OnCurrentRackChanged(Playlist playlist)
    {
        DetachPlaylist();
        // The event argument is not used; the current rack is read again from AppHost.
        AttachPlaylist(AppHost.GetInstance().GetCurrentRack());
        // The payload is null when no rack is open, because MakePlaylistInfo returns null for a
        // null playlist.
        SendEvent(StringDecoder.GetString(1409968349), MakePlaylistInfo(_playlist));
    }

    void OnRackStateChanged()
    {
        // Sends only the source path, which is null when no playlist is attached.
        SendEvent(StringDecoder.GetString(1409968368), new
        {
            name = _playlist == null ? null : _playlist.GetSourceBasePath(),
        });
    }

    void OnItemAdded(int index, ColoredItem item)
    {
        SendEvent(StringDecoder.GetString(1409968902), new
        {
            index = index,
            song = MakeItemInfo(item),
        });
    }

    void OnItemRemoved(int index, ColoredItem item)
    {
        SendEvent(StringDecoder.GetString(1409968918), new
        {
            index = index,
        });
    }

    void OnItemMoved(int from, int to)
    {
        SendEvent(StringDecoder.GetString(1409968932), new
        {
            from = from,
            to = to,
        });
    }

    void OnItemChanged(int index, ColoredItem item)
    {
        SendEvent(StringDecoder.GetString(1409968948), new
        {
            index = index,
            song = MakeItemInfo(item),
        });
    }

    void OnOrderChanged()
    {
        // The order changed as a whole, so the full song list is resent with the current track's
        // position in the new order.
        SendEvent(StringDecoder.GetString(1409968970), new
        {
            currentIndex = _playlist.GetSongs().IndexOf(_playlist.GetCurrentTrack()),
            songs = _playlist.GetSongs().Select(x => MakeItemInfo(x))
        });
    }

    void OnItemsReordered(int index, ColoredItem item)
    {
        // Only the current position is sent here, not the songs.
        SendEvent(StringDecoder.GetString(1409968984), new
        {
            currentIndex = _playlist.GetSongs().IndexOf(_playlist.GetCurrentTrack()),
        });
    }

    void OnItemsRefreshed()
    {
        // This reports the state position inside the current song, not the song's position in the
        // playlist.
        var song = AppHost.GetInstance().GetCurrentSong();
        if (song == null)
        {
            // With no current song, index -1 and count 0 tell the client there is nothing to show;
            // the early return skips the normal payload.
            SendEvent(StringDecoder.GetString(1409969015), new
            {
                index = -1,
                count = 0
            });
            return;
        }

        // Example: states [A, B, C] with B current gives index 1 and count 3.
        SendEvent(StringDecoder.GetString(1409969015), new
        {
            index = song.GetStateList().IndexOf(song.GetCurrentState()),
            count = song.GetStateList().Count
        });
    }

    void OnActiveChanged()
    {
        SendEvent(StringDecoder.GetString(1409969042), new
        {
            preload = _playlist.IsPreloadEnabled(),
        });
    }

    /// <summary>
    /// Picks the payload shape by runtime type: songs carry name, color and program number, titles
    /// carry their text and color. Any other item type yields null, so song arrays may contain null
    /// entries.
    /// </summary>
    object MakeItemInfo(ColoredItem item)
    {
        var performance = item as SongPerformance;
        if (performance != null)
        {
            return new
            {
                type = StringDecoder.GetString(1410069293),
                name = performance.GetSongName(),
                color = (int)performance.GetColor(),
                program = performance.GetBankedProgramNumber()
            };
        }

        var title = item as TitleModel;
        if (title != null)
        {
            return new
            {
                type = StringDecoder.GetString(1409969067),
                title = title.Title,
                color = (int)title.GetColor()
            };
        }

        return null;
    }

    object MakePlaylistInfo(Playlist playlist)
    {
        // No rack open: callers get null instead of an empty list.
        if (playlist == null)
            return null;
        // The songs sequence is a deferred LINQ Select, so MakeItemInfo runs when the payload is
        // enumerated, not when it is built.
        return new
        {
            name = playlist.GetSourceBasePath(),
            preload = playlist.IsPreloadEnabled(),
            currentIndex = playlist.GetSongs().IndexOf(playlist.GetCurrentTrack()),
            songs = playlist.GetSongs().Select(x => MakeItemInfo(x)),
        };

    }


    /// <summary>
    /// returns the full details of the current set list
    /// </summary>
    [PlaylistLabel]
    [Name("/")]
    object CurrentSongDetail()
    {
        // Returns the same shape that is pushed when the rack changes.
        return MakePlaylistInfo(AppHost.GetInstance().GetCurrentRack());
    }

    /// <summary>
    /// loads a specific song by its index
    /// </summary>
    /// <param name="index">the index to load</param>
    /// <param name="delayed">whether to use the delayed load mode</param>
    [SwitchToCommandDescriptor]
    [Name("/loadSongByIndex")]
    void LoadSongByIndex(int index, bool delayed = false)
    {
        var playlist = AppHost.GetInstance().GetCurrentRack();
        // With no open set list the request is ignored rather than rejected.
        if (playlist == null)
            return;
        // Example: with 5 songs, index 5 or -1 gives a 400 error naming the index and the count.
        if (index < 0 || index >= playlist.GetSongs().Count)
            throw new HttpException(400, $"Invalid song index {index} (Set list has {playlist.GetSongs().Count} songs)");

        // Entries that are not songs, such as titles, pass the range check but are silently not
        // loaded.
        var performance = playlist.GetSongs()[index] as SongPerformance;
        if (performance != null)
        {
            // delayed selects Delayed and otherwise Instant, the same mapping every load endpoint
            // uses.
            playlist.LoadTrack(LoadTarget.Api, performance, delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, StringDecoder.GetString(1410044173), null);
        }
    }


    /// <summary>
    /// loads a specific song for the specified program
    /// </summary>
    /// <param name="pr">the program number</param>
    /// <param name="delayed">whether to use the delayed load mode</param>
    [SwitchToCommandDescriptor]
    [Name("/loadSongByProgram")]
    void LoadSongByProgram(int pr, bool delayed = false)
    {
        var playlist = AppHost.GetInstance().GetCurrentRack();
        if (playlist == null)
            return;
        // Looks up by program number, not by position in the list.
        var performance = playlist.FindTrackByNumber(pr);
        if (performance == null)
            throw new HttpException(400, $"No song found for program {pr}");

        playlist.LoadTrack(LoadTarget.Api, performance, delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, StringDecoder.GetString(1410044173), null);
    }

    /// <summary>
    /// loads the first song
    /// </summary>
    /// <param name="delayed">whether to use the delayed load mode</param>
    [SwitchToCommandDescriptor]
    [Name("/loadFirstSong")]
    void LoadFirstSong(bool delayed = false)
    {
        var playlist = AppHost.GetInstance().GetCurrentRack();
        if (playlist == null)
            return;
        // The delayed flag maps to the load mode the same way as in the other load endpoints.
        playlist.LoadFirstTrack(LoadTarget.Api, delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, null);
    }

    /// <summary>
    /// loads the last song
    /// </summary>
    /// <param name="delayed">whether to use the delayed load mode</param>
    [SwitchToCommandDescriptor]
    [Name("/loadLastSong")]
    void LoadLastSong(bool delayed = false)
    {
        var playlist = AppHost.GetInstance().GetCurrentRack();
        if (playlist == null)
            return;
        playlist.LoadLastTrack(LoadTarget.Api, delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, null);
    }

    /// <summary>
    /// loads previous/next song
    /// </summary>
    /// <param name="delayed">whether to use the delayed load mode</param>
    [SwitchToCommandDescriptor]
    [Name("/loadNextSong")]
    void LoadNextSong(int direction = 1, bool delayed = false, bool wrap = false)
    {
        // The direction and wrap values go to LoadAdjacentTrack unchanged; how they are read is up
        // to that method.
        var playlist = AppHost.GetInstance().GetCurrentRack();
        if (playlist == null)
            return;
        playlist.LoadAdjacentTrack(LoadTarget.Api, direction, delayed ? Cantabile.LoadMode.Delayed : Cantabile.LoadMode.Instant, wrap, StringDecoder.GetString(1410044173), null);
    }



    [PlaylistLabel]
    [Name("/currentSong")]
    object GetCurrentSongInfo()
    {
        var playlist = AppHost.GetInstance().GetCurrentRack();
        // Both indices are -1 when no rack is open or no track is current; the null is cast to
        // object because an anonymous type member cannot be typed from a bare null.
        if (playlist == null || playlist.GetCurrentTrack() == null)
        {
            return new
            {
                index = -1,
                songIndex = -1,
                info = (object)null
            };
        }
        else
        {
            // index and songIndex always carry the same value here.
            var index = playlist.GetSongs().IndexOf(playlist.GetCurrentTrack());
            return new
            {
                index = index,
                songIndex = index,
                info = MakeItemInfo(playlist.GetCurrentTrack())
            };
        }
    }

    /// <summary>
    /// Resolves both paths to absolute form and tests whether the relative path climbs out. A name
    /// like "..foo" still counts as inside because only ".." followed by a separator is rejected. A
    /// rooted result means the two paths share no root, for example different drives. Example:
    /// folder C:\Sets and path C:\Sets\..\x gives "..\x", so the result is false.
    /// </summary>
    static bool IsInsideFolder(string folder, string path)
    {
        var basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
        var relative = Path.GetRelativePath(basePath, Path.GetFullPath(path));
        return relative != ".."
            && !relative.StartsWith(".." + Path.DirectorySeparatorChar)
            && !relative.StartsWith(".." + Path.AltDirectorySeparatorChar)
            && !Path.IsPathRooted(relative);
    }

    static string GetRelativePath(string filepath)
    {
        // Makes the path relative to the set-lists folder before trimming it.
        filepath = PathUtil.GetRelativePath(AppHost.GetInstance().GetSetListsFolder(), filepath);
        // Drops the extension. A file at the top level has an empty directory name, so Combine
        // returns only the file name: Sets\Gigs\Friday.ext becomes Gigs\Friday and Sets\Solo.ext
        // becomes Solo.
        filepath = Path.Combine(Path.GetDirectoryName(filepath), Path.GetFileNameWithoutExtension(filepath));
        // Forward slashes give clients the same name format on every platform; LoadSetList
        // converts them back.
        filepath = filepath.Replace('\\', '/');
        return filepath;
    }

    /// <summary>
    /// returns the list of available sets
    /// </summary>
    [PlaylistLabel]
    [Name("/available")]
    object ListSetLists()
    {
        // Searches subfolders too, so nested set lists appear as folder/name entries, sorted
        // without regard to case.
        return new
        {
            filenames = SafeIo.SafeEnumerateFiles(AppHost.GetInstance().GetSetListsFolder(), $"*{AppEnvironment.transcodeExtension}", SearchOption.AllDirectories)
                .Select(x => GetRelativePath(x))
                .OrderBy(x => x, StringComparer.OrdinalIgnoreCase)
        };
    }


    /// <summary>
    /// loads a listed setlist
    /// </summary>
    /// <param name="name">the name of the set list to load, must match one of the entries returned by the /available end point</param>
    [SwitchToCommandDescriptor]
    [Name("/loadSetList")]
    void LoadSetList(string name, bool loadFirst=true)
    {
        var folder = AppHost.GetInstance().GetSetListsFolder();
        // Rebuilds the file path from a name in /available format, then turns '/' back into '\'.
        var filename = Path.Join(folder, name + StringDecoder.GetString(1410061836) + AppEnvironment.transcodeExtension).Replace('/', '\\');
        // A name that resolves outside the set-lists folder, such as one starting with "../",
        // fails here even if the file exists.
        if (IsInsideFolder(folder, filename) && SafeIo.FileExists(filename))
        {
            AppHost.GetInstance().OpenRack(filename);
            // The first track is loaded with LoadTarget.Default, not LoadTarget.Api as in the
            // other endpoints.
            if (loadFirst)
                AppHost.GetInstance().GetCurrentRack().LoadFirstTrack(LoadTarget.Default, Cantabile.LoadMode.Instant, null);
        }
        else
        {
            // The message shows the full built path, not the name that was requested.
            throw new HttpException(400, $"No set list found matching \"{filename}\"");
        }
    }
}
