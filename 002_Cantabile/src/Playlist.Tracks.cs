/*
 * Tracks which set-list song is current or pending, and drives loading and playing songs.
 * LoadTrack marks a track pending and asks the app host to load its song. When that load succeeds
 * while this playlist is still the current rack, it calls PlayTrack. PlayTrack sets the current
 * track, runs TrackChangeFilter under the _changingTrack guard, and raises change events.
 * Navigation starts from ResolveTrack, so in delayed mode steps count on from the pending track.
 * Positions are taken in _songs, the SongPerformance-only view of _all, so other items are
 * skipped.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Cantabile;

public partial class Playlist
{
    public void SetCurrentTrackByName(string name)
    {
        // Ignored while PlayTrack runs the filter, so a change started from inside a track change
        // cannot re-enter. A name that matches no track clears the current track.
        if (_changingTrack)
            return;

        if (_currentTrack?.GetSongFilePath() == name)
            return;

        var track = _songs.FirstOrDefault(x => x.GetSongFilePath() == name);
        if (track != _currentTrack)
        {
            var previous = _currentTrack;
            // The index is taken in _all, the full item list that the list events report positions
            // in.
            int previousIndex = _all.IndexOf(_currentTrack);
            _currentTrack = track;
            OnTrackChanged(previousIndex, previous);
        }
    }

    public SongPerformance FindTrackByName(string name)
    {
        if (name == null)
            return null;

        return _songs.FirstOrDefault(x => x.GetSongFilePath() == name);
    }

    internal void OnSongChanged(LoadTarget target, ColoredItem item)
    {
        SetDirty(true);
        ChangedItems.Raise(_all.IndexOf(item), item);
        ListChanged.Invoke();
    }

    /// <summary>
    /// Raises the same notifications as OnSongChanged but leaves the dirty flag alone.
    /// </summary>
    internal void NotifySongChanged(ColoredItem item)
    {
        ChangedItems.Raise(_all.IndexOf(item), item);
        ListChanged?.Invoke();
    }

    public ReadOnlyCollection<SongPerformance> GetTracks()
    {
        return _songs.AsReadOnly();
    }

    public void PlayTrack(LoadTarget target, SongPerformance track, string label)
    {
        if (track == null)
            return;

        // Only tracks owned by this playlist can be played; onItemAdded sets the owner.
        if (track.GetOwner() != this)
            return;

        AppHost.GetInstance().GetCurrentSong();

        var previous = _currentTrack;
        _currentTrack = track;

        // This handler is registered only while the filter runs. A song loaded in that time is
        // bound to the track if its file path matches; otherwise its tempo and transpose sources
        // are cleared.
        Action onSongLoaded = () =>
        {
            Song song = AppHost.GetInstance().GetCurrentSong();
            if (song == null)
                return;

            if (song.GetFilePath() == track.GetSongFilePath())
            {
                track.BindSong(song);
                return;
            }

            song.Metronome.SetTempoSource(null);
            song.GetMainInput().SetTransposeSource(null);
        };

        AppHost.GetInstance().songLoadedEvent.AddAction(onSongLoaded, 0);
        // The finally block clears the guard and removes the handler even if the filter throws or
        // rejects the change.
        _changingTrack = true;
        try
        {
            if (!TrackChangeFilter(target, track, label))
            {
                // A rejected change restores the previous track and raises no events.
                _currentTrack = previous;
                return;
            }
        }
        finally
        {
            _changingTrack = false;
            AppHost.GetInstance().songLoadedEvent.RemoveAction(onSongLoaded);
        }

        OnTrackChanged(_all.IndexOf(previous), previous);
        AppHost.GetInstance().RefreshSongState();
    }

    public void LoadTrack(LoadTarget target, SongPerformance track, LoadMode mode, string label, Action completed)
    {
        if (track == null)
        {
            completed?.Invoke();
            return;
        }

        // A non-blank formatted program number is wrapped in a format string and put before the
        // song name in the load label.
        string prefix = ProgramNumbers.Format(track.GetBankedProgramNumber());
        if (!string.IsNullOrWhiteSpace(prefix))
            prefix = string.Format(StringDecoder.GetString(1409934470), prefix);

        // Stays set until the load callback runs, so delayed navigation and GetTargetTrack see
        // this track meanwhile.
        _pendingTrack = track;
        AppHost.GetInstance().LoadWithMode(mode, StateLoadTarget.Song, prefix + track.GetSongName(), loaded =>
        {
            // If the load fails or another set list became active meanwhile, the track is not
            // played and is no longer pending, unless a newer load has made another track pending.
            if (loaded && AppHost.GetInstance().GetCurrentRack() == this)
            {
                _pendingTrack = null;
                PlayTrack(target, track, label);
            }
            else if (_pendingTrack == track)
                _pendingTrack = null;
            completed?.Invoke();
        });
        AppHost.GetInstance().RefreshSongState();
    }

    public SongPerformance GetCurrentTrack()
    {
        return _currentTrack;
    }

    public SongPerformance GetFirstTrack()
    {
        return _songs.FirstOrDefault();
    }

    public SongPerformance GetLastTrack()
    {
        if (GetTracks().Count > 0)
            return GetTracks()[GetTracks().Count - 1];
        return null;
    }

    /// <summary>
    /// Navigates to the next or previous song, wrapping as required
    /// </summary>
    /// <param name="song">The currrently active song</param>
    /// <param name="delta">The delta to move in the set list (usually 1 or -1)</param>
    /// <param name="wrap">True to enable wrap around mode</param>
    /// <returns>The song instance, or null if none found</returns>
    public SongPerformance GetAdjacentTrack(SongPerformance song, int delta, bool wrap)
    {
        // With no reference song or an empty list, this falls back to the first track, which is
        // null when there are none.
        if (song == null || _songs.Count == 0)
            return GetFirstTrack();

        // Example with 5 songs: the last song (index 4) plus 1 gives 5, which wraps to 0; without
        // wrap the result is null. A song not in the list gives IndexOf -1, so a delta of 1 lands
        // on index 0.
        int index = _songs.IndexOf(song) + delta;
        if (wrap)
        {
            if (index < 0)
                index = _songs.Count - 1;
            if (index >= _songs.Count)
                index = 0;
        }

        if (index >= 0 && index < _songs.Count)
            return _songs[index];

        return null;
    }

    public SongPerformance ResolveTrack(LoadMode mode)
    {
        // Only delayed mode looks at the pending track; other modes always use the current one.
        if (mode == LoadMode.Delayed && _pendingTrack != null)
            return _pendingTrack;
        return GetCurrentTrack();
    }

    public SongPerformance GetTargetTrack()
    {
        return ResolveTrack(LoadMode.Delayed);
    }

    public string GetTargetTrackPosition()
    {
        var track = GetTargetTrack();
        if (track == null)
            return StringDecoder.GetString(1410057326);
        // This is a 1-based position among songs only; for example, the third song shows "3".
        return (_songs.IndexOf(track) + 1).ToString();
    }

    public string GetTrackCountText()
    {
        if (_songs.Count == 0)
            return StringDecoder.GetString(1410057326);
        return _songs.Count.ToString();
    }

    public void LoadFirstTrack(LoadTarget target, LoadMode mode, Action completed)
    {
        LoadTrack(target, GetFirstTrack(), mode, StringDecoder.GetString(1410044173), completed);
    }

    public void LoadLastTrack(LoadTarget target, LoadMode mode, Action completed)
    {
        LoadTrack(target, GetLastTrack(), mode, StringDecoder.GetString(1410044173), completed);
    }

    public void LoadAdjacentTrack(LoadTarget target, int delta, LoadMode mode, bool wrap, string label, Action completed)
    {
        LoadTrack(target, GetAdjacentTrack(ResolveTrack(mode), delta, wrap), mode, label, completed);
    }

    public static void RequestTrackStep(LoadTarget target, int delta, LoadMode mode, bool wrap, Action completed)
    {
        var song = AppHost.GetInstance().GetCurrentSong();
        // If the current song's LoadAdjacentState reports that it handled the step, the set list
        // does not move.
        if (song != null && song.LoadAdjacentState(delta, mode, false, completed))
            return;

        if (AppHost.GetInstance().GetCurrentRack() == null)
            return;

        // Outside delayed mode, steps are ignored while a load is still pending, so a second one
        // cannot start before the first completes; a delayed step counts on from the pending song.
        if (mode != LoadMode.Delayed && AppHost.GetInstance().GetCurrentRack()._pendingTrack != null)
            return;

        AppHost.GetInstance().GetCurrentRack().LoadAdjacentTrack(target, delta, mode, wrap,
            delta < 0 ? StringDecoder.GetString(1409934435) : StringDecoder.GetString(1410044173), completed);
    }

    public string GetNextTrackName()
    {
        // Previews start from the target track, so during a delayed load they name neighbours of
        // the pending song.
        var track = GetAdjacentTrack(GetTargetTrack(), 1, AppHost.GetInstance().WrapAtEndOfSetList);
        if (track == null)
            return string.Empty;
        return track.GetSongName();
    }

    public string GetPreviousTrackName()
    {
        var track = GetAdjacentTrack(GetTargetTrack(), -1, AppHost.GetInstance().WrapAtEndOfSetList);
        if (track == null)
            return string.Empty;
        return track.GetSongName();
    }

    public SongPerformance FindTrackByNumber(int number)
    {
        // If several tracks share a program number, the first in list order wins.
        return _songs.FirstOrDefault(x => x.GetBankedProgramNumber() == number);
    }

    void OnTrackChanged(int index, ColoredItem item)
    {
        // A track change is reported as ReorderedItems with the previous track's index, followed
        // by ListChanged.
        ReorderedItems.Raise(index, item);
        ListChanged.Invoke();
    }
}
