/*
 * Exposes song and set-list navigation as bindable targets and sources, so that MIDI or other
 * bindings can load songs by program number, index, scaled value or step, and can read back the
 * current song's index, position, program and name. Each target resolves the host's current set
 * list at the moment it fires. All sources publish through the one songListChanged event. That
 * event is relayed from the current set list's ListChanged and is also raised on song changes and
 * on set-list switches. The constructor wires these event hooks and links the initial list before
 * any binding is created.
 */
using Cantabile;
using Cantabile.Bindings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

internal sealed class SongBindings : ValueBinding
{
    AppHost service;
    /// <summary>
    /// Single change event shared by every source binding, each subscribing at its own priority. It
    /// is re-linked to the active set list's ListChanged whenever the list is switched.
    /// </summary>
    PrioritizedEvent songListChanged = new PrioritizedEvent();

    public SongBindings(AppHost service) : base(StringDecoder.GetString(1410067877), Localizer.Translate(StringDecoder.GetString(1410047740), null))
    {
        this.service = service;
        this.service.currentRackChanged.AddHandler(OnSetListChanged, 0);
        this.service.songChanged.AddAction(OnSongListChanged, 0);
        // Links the starting set list by hand, since currentRackChanged only fires on later switches.
        // There is no previous list to unlink.
        SwitchPlaylist(this.service.GetCurrentRack(), null);
    }

    /// <summary>
    /// Moves the relay from one list's ListChanged to another's. Unlinking first keeps a replaced
    /// list from still driving source updates, and either argument may be null.
    /// </summary>
    protected void SwitchPlaylist(Playlist newSetList, Playlist oldSetList)
    {
        if (oldSetList != null)
        {
            songListChanged.Unlink(oldSetList.ListChanged);
        }

        if (newSetList != null)
        {
            songListChanged.Link(newSetList.ListChanged);
        }
    }

    /// <summary>
    /// Every target and source reads the list through here, so with no current set list each of
    /// them throws ConfigurationException2 instead of acting on a stale list.
    /// </summary>
    Playlist SetList
    {
        get
        {
            var setList = service.GetCurrentRack();
            if (setList == null)
                throw new ConfigurationException2();
            return setList;
        }
    }

    ReadOnlyCollection<SongPerformance> Songs => SetList.GetTracks();

    [Action("loadSongByProgram", "Load Song by Program")]
    IBindingTarget LoadSongByProgram()
    {
        var binding = new MidiLoadBehavior();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.BankedProgramNumber);
        // The incoming value is used as a banked program number; a number matching no song is
        // ignored.
        binding.ActionRequested = (mode, value, cleanup) =>
        {
            int pg = (int)value;
            var song = SetList.FindTrackByNumber(pg);
            if (song != null)
                SetList.LoadTrack(LoadTarget.OnDemand, song, mode, StringDecoder.GetString(1410044173), cleanup());
        };
        // With no resolved song this reports the fixed value 2097151; otherwise it reports that
        // song's banked program number.
        binding.DurationProvider = (mode) =>
        {
            var song = SetList.ResolveTrack(mode);
            if (song == null)
                return 2097151;
            else
                return song.GetBankedProgramNumber();
        };
        return binding;
    }

    [Action("loadSongByIndex", "Load Song by Index")]
    IBindingTarget LoadSongByIndex()
    {
        var binding = new MidiLoadBehavior();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Index);
        binding.ActionRequested = (mode, value, cleanup) =>
        {
            var songs = Songs;
            var index = (int)value;
            // The index is zero-based and out-of-range values are silently dropped, so for a
            // three-song list only 0, 1 and 2 load anything.
            if (index >= 0 && index < SetList.GetTracks().Count)
                SetList.LoadTrack(LoadTarget.OnDemand, songs[index], mode, StringDecoder.GetString(1410044173), cleanup());
        };
        binding.DurationProvider = (mode) =>
        {
            // Reports the resolved song's position in the list, which is -1 if IndexOf finds
            // nothing.
            return Songs.IndexOf(SetList.ResolveTrack(mode));
        };
        return binding;
    }

    [Action("nextSong", "Next Song")]
    IBindingTarget NextSong()
    {
        var binding = new WrapOption();
        binding.Triggered = (mode, value, cleanup) =>
        {
            // A non-null value carried by the binding overrides the host's global wrap-at-end
            // setting for this step of +1.
            SetList.LoadAdjacentTrack(LoadTarget.OnDemand, 1, mode, value ?? AppHost.GetInstance().WrapAtEndOfSetList, StringDecoder.GetString(1410044173), cleanup());
        };
        return binding;
    }

    [Action("previousSong", "Previous Song")]
    IBindingTarget PreviousSong()
    {
        var binding = new WrapOption();
        binding.Triggered = (mode, value, cleanup) =>
        {
            // Same as NextSong but steps by -1, with the same override of the host's wrap setting.
            SetList.LoadAdjacentTrack(LoadTarget.OnDemand, -1, mode, value ?? AppHost.GetInstance().WrapAtEndOfSetList, StringDecoder.GetString(1410044173), cleanup());
        };
        return binding;
    }

    [Action("firstSong", "First Song")]
    IBindingTarget FirstSong()
    {
        var binding = new MidiLoadBehavior();
        binding.SetPointKind(BindingPointKind.Command);
        binding.ActionRequested = (mode, value, cleanup) =>
        {
            SetList.LoadFirstTrack(LoadTarget.OnDemand, mode, cleanup());
        };
        return binding;
    }

    [Action("lastSong", "Last Song")]
    IBindingTarget LastSong()
    {
        var binding = new MidiLoadBehavior();
        binding.SetPointKind(BindingPointKind.Command);
        binding.ActionRequested = (mode, value, cleanup) =>
        {
            SetList.LoadLastTrack(LoadTarget.OnDemand, mode, cleanup());
        };
        return binding;
    }

    [Action("nextSongPart", "Next Part or Song")]
    IBindingTarget NextSongPart()
    {
        var binding = new WrapOption();
        binding.SetPointKind(BindingPointKind.Command);
        binding.Triggered = (mode, value, cleanup) =>
        {
            // This goes through the static Playlist.RequestTrackStep rather than the SetList
            // property, so it does not consult the current list here, and the step may land on a
            // part rather than a whole song.
            Playlist.RequestTrackStep(LoadTarget.OnDemand, 1, mode, value ?? AppHost.GetInstance().WrapAtEndOfSetList, cleanup());
        };
        return binding;
    }

    [Action("previousSongPart", "Previous Part or Song")]
    IBindingTarget PreviousSongPart()
    {
        var binding = new WrapOption();
        binding.SetPointKind(BindingPointKind.Command);
        binding.Triggered = (mode, value, cleanup) =>
        {
            Playlist.RequestTrackStep(LoadTarget.OnDemand, -1, mode, value ?? AppHost.GetInstance().WrapAtEndOfSetList, cleanup());
        };
        return binding;
    }

    [Action("loadSongWithIndex", "Load Song with Index")]
    IBindingTarget LoadSongWithIndex()
    {
        return new IndexedActionBinding
        {
            Invoked = (mode, index, cleanup) =>
            {
                var songs = Songs;
                // Bounds are checked against a single snapshot of Songs, and indexes outside that
                // range do nothing.
                if (index >= 0 && index < songs.Count)
                    SetList.LoadTrack(LoadTarget.OnDemand, songs[index], mode, StringDecoder.GetString(1410044173), cleanup());
            },
            ItemsProvider = GetSongIndexChoices,
        };
    }

    [Action("loadSongWithProgram", "Load Song with Program")]
    IBindingTarget LoadSongWithProgram()
    {
        var binding = new ProgramCommand();
        binding.ProgramSelected = (mode, pg) =>
        {
            var song = SetList.FindTrackByNumber(pg);
            if (song != null)
                SetList.LoadTrack(LoadTarget.OnDemand, song, mode, StringDecoder.GetString(1410044173), null);
        };
        binding.ProgramChoices = GetSongProgramChoices;
        return binding;
    }

    [Action("loadSongScaled", "Load Song Scaled")]
    IBindingTarget LoadSongScaled()
    {
        var binding = new MidiLoadBehavior();
        binding.SetPointKind(BindingPointKind.Value);
        binding.SetParameterKind(ParameterValueType.Float);
        binding.RangeProvider = () => new Range2(0d, 1d);
        binding.ActionRequested = (mode, value, cleanup) =>
        {
            // Maps 0..1 onto the list's indexes with a 0.49 bias before truncation. With 5 songs,
            // 0.5 gives 4*0.5+0.49 = 2.49, so index 2, and 1.0 gives 4.49, so index 4. With an
            // empty list the result is never below the count, so nothing loads.
            var index = (int)((SetList.GetTracks().Count - 1) * value + 0.49f);
            if (index >= 0 && index < SetList.GetTracks().Count)
                SetList.LoadTrack(LoadTarget.OnDemand, SetList.GetTracks()[index], mode, StringDecoder.GetString(1410044173), cleanup());
        };
        return binding;
    }

    [Action("selectedSongIndex", "Selected Song Index")]
    IBindingSource SelectedSongIndex()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.Index);
        // Gives -1 when the current track is not found in the list.
        point.ValueGetter = () => Songs.IndexOf(SetList.GetCurrentTrack());
        // Subscribing only when the binding system assigns a priority, and unsubscribing on reset,
        // keeps inactive sources from being republished.
        point.IndexSetter = (priority) => songListChanged.AddAction(point.PublishIfChanged, priority);
        point.ResetHandler = () => songListChanged.RemoveAction(point.PublishIfChanged);
        return point;
    }

    [Action("selectedSongScaled", "Selected Song Scaled")]
    IBindingSource SelectedSongScaled()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.Float);
        point.RangeProvider = () => new Range2(0d, 1d);
        point.ValueGetter = () =>
        {
            var songs = Songs;
            // Combines the current index with the song count to produce the 0..1 value declared by
            // RangeProvider.
            return ComputeFraction(songs.IndexOf(SetList.GetCurrentTrack()), songs.Count);
        };
        point.IndexSetter = (priority) => songListChanged.AddAction(point.PublishIfChanged, priority);
        point.ResetHandler = () => songListChanged.RemoveAction(point.PublishIfChanged);
        return point;
    }

    [Action("selectedSongProgram", "Selected Song Program")]
    IBindingSource SelectedSongProgram()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.BankedProgramNumber);
        point.ValueGetter = () =>
        {
            var song = SetList.GetCurrentTrack();
            // Mirrors the program target, reporting the same fixed value 2097151 when no song is
            // current.
            if (song == null)
                return 2097151;
            return song.GetBankedProgramNumber();
        };
        point.IndexSetter = (priority) => songListChanged.AddAction(point.PublishIfChanged, priority);
        point.ResetHandler = () => songListChanged.RemoveAction(point.PublishIfChanged);
        return point;
    }

    [Action("selectedSongName", "Selected Song Name")]
    IBindingSource SelectedSongName()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Object);
        point.ObjectGetter = () =>
        {
            var song = SetList.GetCurrentTrack();
            // An empty name is published when no song is current, so consumers always receive a
            // string.
            if (song == null)
                return string.Empty;
            return song.GetSongName();
        };
        point.IndexSetter = (priority) => songListChanged.AddAction(point.PublishObjectIfChanged, priority);
        point.ResetHandler = () => songListChanged.RemoveAction(point.PublishObjectIfChanged);
        return point;
    }

    [Action("name", "Name")]
    IBindingSource Name()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Object);
        // The set list's own display name is republished on the same event as song changes, which
        // also covers renames reported through ListChanged.
        point.ObjectGetter = () => SetList.GetDisplayName();
        point.IndexSetter = (priority) => songListChanged.AddAction(point.PublishObjectIfChanged, priority);
        point.ResetHandler = () => songListChanged.RemoveAction(point.PublishObjectIfChanged);
        return point;
    }

    void OnSetListChanged(Playlist oldSetList)
    {
        // The new list is read from the host because the handler receives only the old list. The
        // event is then raised so every source republishes against the new list.
        SwitchPlaylist(service.GetCurrentRack(), oldSetList);
        songListChanged.Invoke();
    }

    /// <summary>
    /// Song changes reach the sources through this handler, which adapts the host's songChanged
    /// action to the shared event.
    /// </summary>
    void OnSongListChanged()
    {
        songListChanged.Invoke();
    }

    IEnumerable<(object, string)> GetSongIndexChoices()
    {
        // The count is taken once, and the item text adds OneBasedValueFormatter.DisplayOffset for
        // display, while the yielded value stays the zero-based index that LoadSongWithIndex
        // expects.
        int count = Songs.Count;
        for (int i = 0; i < count; i++)
        {
            var text = string.Format(StringDecoder.GetString(1410047190), i + OneBasedValueFormatter.DisplayOffset, Songs[i].GetSongName());
            yield return (i, text);
        }
    }

    IEnumerable<(object, string)> GetSongProgramChoices()
    {
        int count = Songs.Count;
        for (int i = 0; i < count; i++)
        {
            var text = string.Format(StringDecoder.GetString(1410047190), ProgramNumbers.Format(Songs[i].GetBankedProgramNumber()), Songs[i].GetSongName());
            // The choice's value is the banked program number itself, matching what
            // FindTrackByNumber looks up when the choice is invoked.
            yield return (Songs[i].GetBankedProgramNumber(), text);
        }
    }
}

/// <summary>
/// Attribute carrying a single name string, set at construction and read back through GetName.
/// </summary>
internal class LookupNameAttribute : Attribute
{
    string name;

    public LookupNameAttribute(string name)
    {
        this.name = name;
    }

    public string GetName()
    {
        return name;
    }
}
