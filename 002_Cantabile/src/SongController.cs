using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

/// <summary>
/// Web remote routes for the current song, listing song files and loading one, plus change events
/// pushed to clients.
/// </summary>
class SongController : HttpRouter
{
    Song _currentSelectedSong;

    public override void OnEnter()
    {
        // Register
        AppHost.Instance.songChangedHandler.AddHandler(OnSongChanged, 0);
        LoadSong(AppHost.Instance.GetCurrentSong(), true);
        base.OnEnter();
    }


    public override void OnClose()
    {
        LoadSong(null, false);
        AppHost.Instance.songChangedHandler.RemoveHandler(OnSongChanged);
        base.OnClose();
    }

    /// <summary>
    /// Each request reads the host's current song fresh, and AfterRoute releases it again so no
    /// song stays hooked between requests.
    /// </summary>
    protected override void BeforeRoute()
    {
        LoadSong(AppHost.Instance.GetCurrentSong(), false);
    }

    protected override void AfterRoute()
    {
        LoadSong(null, false);
    }

    object FormatSongEventualPerformerInfo()
    {
        if (_currentSelectedSong == null)
            return null;

        // A song without a file path reports a null name instead of failing.
        string name = _currentSelectedSong.GetFilePath() == null ? null : Path.GetFileNameWithoutExtension(_currentSelectedSong.GetFilePath());
        Playlist setList = AppHost.Instance.GetCurrentRack();
        SongPerformance track = setList?.FindTrackByName(_currentSelectedSong.GetFilePath());
        int? index = track == null ? null : setList.GetSongs().IndexOf(track);
        // Index is -1 when no set list is loaded or the song is not in it.
        return new NamedState<string, int, string>(name, index.GetValueOrDefault(-1), _currentSelectedSong?.GetCurrentState()?.GetName());
    }

    /// <summary>
    /// Handlers are removed from the old song before hooking the new one, so switching songs never
    /// leaves duplicate or stale registrations.
    /// </summary>
    void LoadSong(Song song, bool bInEvent)
    {
        if (_currentSelectedSong!=null)
        {
            _currentSelectedSong.nameChanged.RemoveAction(OnNameChanged);
            _currentSelectedSong.stateHistory.RemoveHandler(OnStateChanged);
        }

        _currentSelectedSong = song;

        if (_currentSelectedSong != null)
        {
            _currentSelectedSong.nameChanged.AddAction(OnNameChanged, 0);
            _currentSelectedSong.stateHistory.AddHandler(OnStateChanged, 0);
        }
    }

    void OnSongChanged(Song song)
    {
        LoadSong(AppHost.Instance.GetCurrentSong(), true);
        SendEvent(StringDecoder.GetString(1409969152), FormatSongEventualPerformerInfo());
    }

    void OnNameChanged()
    {
        SendEvent(StringDecoder.GetString(1409968368), new NamedItem<string>(_currentSelectedSong.GetFilePath() == null ? null : Path.GetFileNameWithoutExtension(_currentSelectedSong.GetFilePath())));
    }

    void OnStateChanged(RackState state)
    {
        SendEvent(StringDecoder.GetString(1409969174), new ContentValue<string>(_currentSelectedSong?.GetCurrentState()?.GetName()));
    }

    [PlaylistLabel]
    [Name("/")]
    object GetCurrentSongInfo()
    {
        return FormatSongEventualPerformerInfo();
    }

    static string ToRelativeFileName(string fileName)
    {
        fileName = PathUtil.GetRelativePath(AppHost.Instance.GetSongsFolder(), fileName);
        // Drops the extension but keeps subfolders, for example "Live\Opener.ext" becomes
        // "Live/Opener".
        fileName = Path.Combine(Path.GetDirectoryName(fileName), Path.GetFileNameWithoutExtension(fileName));
        fileName = fileName.Replace('\\', '/');
        return fileName;
    }



    [PlaylistLabel]
    [Name("/available")]
    object GetAllSongs()
    {
        // Every song file under the songs folder, as relative names without extension, sorted
        // ignoring case.
        return new ValueHolder3<IOrderedEnumerable<string>>(
            SafeIo.SafeEnumerateFiles(AppHost.Instance.GetSongsFolder(), "*"+ AppEnvironment.GetDefaultExtension(), SearchOption.AllDirectories).Select(x => ToRelativeFileName(x))
            .OrderBy((x) =>x, StringComparer.OrdinalIgnoreCase));
    }

    [SwitchToCommandDescriptor]
    [Name("/loadSong")]
    void LoadSongFile(string name, string state=null)
    {
        // Calculate full path
        string fileName = Path.Join(AppHost.Instance.GetSongsFolder(), 
                name + StringDecoder.GetString(1410061836) + AppEnvironment.GetDefaultExtension()).Replace('/', '\\');

        // The resolved path must lie under the songs folder, so names with ".." cannot reach files
        // outside it.
        if (IsInsideFolder(AppHost.Instance.GetSongsFolder(), fileName) && SafeIo.FileExists(fileName))
        {
            AppHost.Instance.OpenSong(fileName, state);
            return;
        }

        throw new HttpException(400, "Could not find song file '" + fileName + "'");
    }

    static bool IsInsideFolder(string baseFolder, string path)
    {
        // An empty or null base means the working folder.
        string fullBase = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
        // A trailing separator makes "Songs2" fail the prefix test against "Songs".
        if (!fullBase.EndsWith(Path.DirectorySeparatorChar) && !fullBase.EndsWith(Path.AltDirectorySeparatorChar))
            fullBase += Path.DirectorySeparatorChar;
        string fullPath = Path.GetFullPath(path);
        return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
    }


}
