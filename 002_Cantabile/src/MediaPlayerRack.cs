/*
 * Models one media player slot in a rack. It holds a list of audio and MIDI files with at most one
 * selected, lists of MIDI and audio output ports, and mixing, solo, notes and sync settings, and
 * JsonKit attributes persist them. The selected file is played through a PlaybackHost created as
 * the object's wiring path. A selection change calls OnSelectedFileChanged, which asks that host
 * to rebind. Binding builds a MediaBinding session, subscribes the position, level and state
 * handlers, and calls back OnInstanceLoaded or OnInstanceUnloaded so that transport, registration
 * and the buffer proxy follow the session. Edits to the file and port lists run as undoable
 * actions on the document's undo stack, and stored states or port assignments that refer to old
 * names are renamed with them. Saved states are captured, restored and merged through
 * StateSnapshot under a bit set, with bits 1, 2, 4, 8, 16, 32, 64, 128, 256, 512 and 1024 as used
 * in LoadState.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Topten.JsonKit;
using Cantabile;
using Cantabile.Core;
using Cantabile.Racks;

/// <summary>
/// Represents a media player in a rack
/// </summary>
public sealed class MediaPlayerRack :
    RoutableObject,
    INamedItem,
    IChildProvider,
    ISourceBundle,
    IObjectState<MediaPlayerRack.StateSnapshot>,
    IIndexedList,
    IBlockProvider,
    IJsonLoaded,
    IEditableItem,
    IToggleable,
    IGainControl,
    ProfilerReader.ICallsiteSource
{
    /// <summary>
    /// Constructor
    /// </summary>
    public MediaPlayerRack()
    {
        // This object is created here, so a loader that honours KeepInstance on the Json attribute
        // fills it rather than leaving the property null.
        UISettings = new Dictionary<string, object>();
        // The cache is bound to this player and calls back SaveState, LoadState, MergeStates and
        // SetModified through the IObjectState interface this class implements.
        stateManager = new ObjectStateCache<StateSnapshot>(this, 75, 2047);
    }

    // List of supported midi and audio file extensions
    public static string[] AllFileExtensions = new string[]
    {
        StringDecoder.GetString(1409936737), StringDecoder.GetString(1409936751), StringDecoder.GetString(1409936757),
        StringDecoder.GetString(1409936771), StringDecoder.GetString(1409936776), StringDecoder.GetString(1410047407)
    };

    // List of supported audio file extensions
    public static string[] AudioFileExtensions = new string[]
    {
        StringDecoder.GetString(1409936737), StringDecoder.GetString(1409936751), StringDecoder.GetString(1409936757),
        StringDecoder.GetString(1409936771)
    };

    // List of supported midi file extensions
    public static string[] MidiFileExtensions = new string[]
    {
        StringDecoder.GetString(1409936776), StringDecoder.GetString(1410047407)
    };

    /// <summary>
    /// The field is static, so every player shares this one preset library.
    /// </summary>
    public static PresetLibrary Presets = new PresetLibrary();

    /// <summary>
    /// The default preset names are persisted as plain strings, and their setters mark the player
    /// modified with a false first argument instead of an IsHidden bit.
    /// </summary>
    [Json("defaultMidiPreset")]
    string _defaultMidiPresetName;
    [Json("defaultAudioPreset")]
    string _defaultAudioPresetName;

    /// <summary>
    /// PlaybackHost.BindSession sets this when creating a session throws, and OnSelectedFileChanged
    /// clears it. While it is non-null, SetSelectedFileIndex runs again even for an unchanged
    /// index.
    /// </summary>
    string _loadError;
    /// <summary>
    /// These hold the lists replaced by the most recent CommitMidiPorts or CommitAudioPorts; they
    /// are assigned only there.
    /// </summary>
    List<MidiPortSettings2> _previousMidiPorts;
    List<ChannelSet> _previousAudioPorts;

    [Json("stateManager", KeepInstance = true)]
    ObjectStateCache<StateSnapshot> stateManager;

    /// <summary>
    /// ProcessDescriptor is created lazily by IBlockProvider.GetBlock and then reused for the
    /// player's lifetime.
    /// </summary>
    ProcessDescriptor _processDescriptor;

    /// <summary>
    /// These are raised with the session object by OnInstanceUnloaded and OnInstanceLoaded, after
    /// the engine has been detached or set up.
    /// </summary>
    public PriorityEvent<MediaBinding> unloadedInstances = new PriorityEvent<MediaBinding>();
    public PriorityEvent<MediaBinding> loadedInstances = new PriorityEvent<MediaBinding>();
    /// <summary>
    /// GetPluginLinks always hands out this same proxy. OnInstanceLoaded points its inner buffer at
    /// each new session's view, so holders of the proxy follow session changes without fetching it
    /// again.
    /// </summary>
    RefCountedProxy _bufferProxy = new RefCountedProxy();
    /// <summary>
    /// The three public signals are invoked from OnPositionChanged, OnLevelChanged and
    /// OnStateChanged, which BindSession subscribes to the engine's events.
    /// </summary>
    public PrioritizedEvent positionSignal = new PrioritizedEvent();
    public PrioritizedEvent levelSignal = new PrioritizedEvent();
    public PrioritizedEvent stateSignal = new PrioritizedEvent();
    PrioritizedEvent removedSignal = new PrioritizedEvent();

    /// <summary>
    /// Raised when the player is removed from its document.
    /// </summary>
    public PrioritizedEvent GetRemovedEvent() => removedSignal;

    string ProfilerReader.ICallsiteSource.GetName()
    {
        // The profiler shows this player under its display name, formatted around a translated
        // label.
        return FormatDisplayName(Localizer.Translate(StringDecoder.GetString(1409936790), null));
    }

    int ProfilerReader.ICallsiteSource.GetLine()
    {
        // A player has no source line to report, so the profiler gets 0.
        return 0;
    }

    protected override void OnColorChanged()
    {
        // Bit 32 is the colour bit in LoadState and MergeStates, so the state cache decides the
        // first argument passed to MarkModified for colour changes.
        MarkModified(stateManager.IsHidden(32), ModifySource.SlotColor);
    }

    public override void OnRemoved()
    {
        base.OnRemoved();
        // Base removal runs first, so subscribers to the removed signal see the player already
        // detached.
        removedSignal.Invoke();
    }

    public override RoutableObjectKind GetObjectKind()
    {
        return RoutableObjectKind.MediaPlayer;
    }

    public override bool IsMediaPlayer()
    {
        return true;
    }

    public override bool AcceptsInput()
    {
        return true;
    }

    public string GetDefaultMidiPreset()
    {
        return _defaultMidiPresetName;
    }

    public void SetDefaultMidiPreset(string name)
    {
        _defaultMidiPresetName = name;
        MarkModified(false, ModifySource.MediaPlayer);
    }

    public string GetDefaultAudioPreset()
    {
        return _defaultAudioPresetName;
    }

    public void SetDefaultAudioPreset(string name)
    {
        _defaultAudioPresetName = name;
        MarkModified(false, ModifySource.MediaPlayer);
    }

    void IJsonLoaded.OnJsonLoaded(IJsonReader reader)
    {
        // Deserialized ports and files do not yet point back at their owner. Each list is
        // re-pointed at this player, and the null checks cover JSON that set a list to null.
        if (_midiPorts != null)
        {
            _midiPorts.ForEach(x => x.SetDevice(this));
        }

        if (_audioPorts != null)
        {
            _audioPorts.ForEach(x => x.SetSource(this));
        }

        if (_files != null)
        {
            _files.ForEach(b => b.SetProject(this));
        }
    }

    IEnumerable<object> IChildProvider.GetChildren()
    {
        // Only MIDI ports are exposed as children; audio ports and files are not enumerated.
        return _midiPorts;
    }

    public override void InitialActivate()
    {
        // Each MIDI port must point at this device before base activation runs; deactivation
        // undoes the steps in the reverse order.
        foreach (var j in _midiPorts)
        {
            j.SetDevice(this);
        }

        base.InitialActivate();

        // Other objects resolve references to this player's ports, so they are told to refresh
        // once activation is complete.
        AppHost.GetInstance().ObjectReferencesChanged();
    }

    public override void InitialDeactivate()
    {
        base.InitialDeactivate();

        // The ports are detached only after base deactivation, mirroring InitialActivate.
        foreach (var j in _midiPorts)
        {
            j.SetDevice(null);
        }

        AppHost.GetInstance().ObjectReferencesChanged();
    }

    #region Channel Properties

    /// <summary>
    /// Gets the display text of the selected file
    /// </summary>
    public string GetSelectedFileLabel()
    {
        // The displayed number is 1-based: the selected index 0 shows as 1 together with the file
        // name. With no selection a fixed translated text is used.
        string t = SelectedFileName != null ? string.Format(StringDecoder.GetString(1410046516), GetSelectedFileIndex() + 1, SelectedFileName) : StringDecoder.GetString(1410057326);
        if (GetSelectedFile() != null && GetSelectedFile().GetCurrentPlayRange() != null)
        {
            // When the selected file has a current play range, its name is appended between two
            // fixed strings.
            t = t + StringDecoder.GetString(1410057319) + GetSelectedFile().GetCurrentPlayRange().GetName() + StringDecoder.GetString(1410061852);
        }
        if (GetLoadError() != null)
        {
            // A load error wraps the whole label built so far in an error format.
            t = string.Format(StringDecoder.GetString(1409963597), t);
        }
        // If the media player feature is disabled, this text replaces everything built above,
        // error text included.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayer))
        {
            t = StringDecoder.GetString(1409963619);
        }
        return t;
    }

    /// <summary>
    /// Gets the load error message
    /// </summary>
    public string GetLoadError()
    {
        return _loadError;
    }

    /// <summary>
    /// Sets the load error message
    /// </summary>
    public void SetLoadError(string value)
    {
        _loadError = value;
        // Notify lets bound views refresh GetSelectedFileLabel, which reflects the error.
        Notify();
    }

    #endregion

    #region Selected File

    /// <summary>
    /// The index of the currently selected file, or -1 if no file selected
    /// </summary>
    [Json("selectedFileIndex")]
    int _selectedFileIndex = -1;

    /// <summary>
    /// Gets the selected file index
    /// </summary>
    public int GetSelectedFileIndex()
    {
        // The stored index is range-checked on read because files can change after selection. For
        // example, a stored 3 with two files reads as -1.
        if (_selectedFileIndex < 0 || _selectedFileIndex >= GetFiles().Count)
            return -1;
        return _selectedFileIndex;
    }

    /// <summary>
    /// Sets the index of the selected file
    /// </summary>
    /// <param name="index">The required file index, or value less than zero for no selection</param>
    public void SetSelectedFileIndex(int index)
    {
        // Any value past the end is treated like a negative one and means no selection.
        if (index < 0 || index >= GetFiles().Count)
            index = -1;

        // An existing load error forces this branch even for the same index. OnSelectedFileChanged
        // then clears the error and asks the host to rebind, which gives the same file a new load
        // attempt.
        if (index != _selectedFileIndex || _loadError != null)
        {
            _selectedFileIndex = index;
            OnSelectedFileChanged();
            MarkModified(true, ModifySource.MediaPlayerSelectedFile);

            // The selected file determines which ports and references are live, so dependants are
            // told to re-resolve them.
            AppHost.GetInstance().ObjectReferencesChanged();
        }
    }

    /// <summary>
    /// The selection is also persisted by name. On load the setter maps the name back to an index,
    /// and a name that matches no file gives -1, meaning no selection.
    /// </summary>
    [Json("selectedFile")]
    public string SelectedFileName
    {
        get
        {
            // The raw field is bounds-checked here directly, with the same rule as
            // GetSelectedFileIndex.
            if (_selectedFileIndex >= 0 && _selectedFileIndex < GetFiles().Count)
                return GetFiles()[_selectedFileIndex].GetName();
            return null;
        }
        set
        {
            SetSelectedFileIndex(FindFileIndex(value));
        }
    }

    #endregion

    #region Play Range

    public int GetPlayRangeCount()
    {
        if (GetSelectedFile() == null)
            return 0;
        return GetSelectedFile().GetPlayRanges().Count;
    }

    public int GetPlayRangeIndex()
    {
        if (GetSelectedFile() == null)
            return -1;
        // This is -1 both with no selected file and, through IndexOf, when the current range is
        // not found in the file's list.
        return GetSelectedFile().GetPlayRanges().IndexOf(GetSelectedFile().GetCurrentPlayRange());
    }

    public string GetSelectedPlayRangeName()
    {
        if (GetSelectedFile() != null && GetSelectedFile().GetCurrentPlayRange() != null)
            return GetSelectedFile().GetCurrentPlayRange().GetName();
        return null;
    }

    public void SelectPlayRangeByName(string name)
    {
        if (GetSelectedFile() != null)
        {
            // A name that matches no range yields null, so the call clears the file's current
            // range rather than leaving it unchanged.
            var found = GetSelectedFile().GetPlayRanges().FirstOrDefault(x => x.GetName() == name);
            GetSelectedFile().SetCurrentPlayRange(found);
        }
    }

    public void MoveSelectedFile(int direction)
    {
        // Selection wraps in both directions. With 3 files, index 2 plus 1 gives 0, and -1 (no
        // selection) minus 1 gives -2, then 2. With no files, -1 plus 1 is 0, which is not below
        // Count 0, so the result is -1.
        int i = GetSelectedFileIndex() + direction;
        if (i < 0)
        {
            i = GetFiles().Count - 1;
        }
        else if (i >= GetFiles().Count)
        {
            i = GetFiles().Count > 0 ? 0 : -1;
        }
        SetSelectedFileIndex(i);
    }

    public void MovePlayRange(int direction)
    {
        // Slot 0 stands for no range and ranges occupy slots 1 to Count, so stepping can pass
        // through the unranged whole file.
        var selectedFile = GetSelectedFile();
        if (selectedFile == null)
            return;
        int index = 0;
        if (selectedFile.GetCurrentPlayRange() != null)
        {
            // The current range's list position is shifted by one into slot numbering.
            index = selectedFile.GetPlayRanges().IndexOf(selectedFile.GetCurrentPlayRange()) + 1;
        }

        // Wrap trace with 3 ranges: from slot 3 stepping +1 gives 4, above 3, so slot 0 clears the
        // range. From slot 0 stepping -1 gives -1, so slot 3 selects the last range.
        index += direction;
        if (index < 0)
        {
            index = selectedFile.GetPlayRanges().Count;
        }
        else if (index > selectedFile.GetPlayRanges().Count)
        {
            index = 0;
        }

        if (index == 0)
        {
            selectedFile.SetCurrentPlayRange(null);
            return;
        }

        // Slot n maps back to list index n - 1.
        selectedFile.SetCurrentPlayRange(selectedFile.GetPlayRanges()[index - 1]);
    }

    public MediaTrack GetSelectedFile()
    {
        // Only the lower bound is checked here, so the stored index must lie within _files or the
        // List indexer throws.
        if (_selectedFileIndex < 0)
            return null;
        return _files[_selectedFileIndex];
    }

    #endregion

    #region Files

    /// <summary>
    /// Finds a file by name returning a zero-based index
    /// </summary>
    /// <param name="name">File name to find</param>
    /// <returns>Zero-bases index or -1</returns>
    int FindFileIndex(string name)
    {
        // This returns the first file with an exactly equal name, or -1 when none matches.
        return EnumerableExtensions.FindIndex(_files, x => x.GetName() == name);
    }

    void OnSelectedFileChanged()
    {
        // The error is cleared before Notify, so the refreshed label no longer shows it. The host
        // is asked to rebind only when a wiring path exists.
        _loadError = null;
        Notify();
        if (GetWiringPath() == null)
            return;
        ((PlaybackHost)GetWiringPath())?.RebindIfChanged();
    }

    void UpdateTransport()
    {
        // Inside a Song the router decides transport for every player, so it is only asked to
        // update this item.
        var song = GetDocument() as Song;
        if (song != null)
        {
            song.GetRouter().UpdateItem(this);
            return;
        }

        // GetEditor yields the engine only while its Tag is set, so outside a song nothing happens
        // unless a session is loaded.
        ActivatableHandle editor = ((IEditableItem)this).GetEditor();
        if (editor == null)
            return;

        if (_syncMode == MediaPlayerSyncMode.Normal)
        {
            // In Normal mode the engine gets a private TransportController when it has none or is
            // sharing the application's transport.
            if (editor.GetTransport() == null || editor.GetTransport() == AppHost.GetInstance().GetTransport())
            {
                editor.SetTransport(new TransportController(), true);
                return;
            }
        }
        else if (editor.GetTransport() != AppHost.GetInstance().GetTransport())
        {
            // In the slave modes the engine is moved onto the application's shared transport if it
            // is not already on it.
            editor.SetTransport(AppHost.GetInstance().GetTransport(), false);
        }
    }

    void OnInstanceUnloaded(MediaBinding instance, Song song)
    {
        // In a song the router still owns the engine, so only the tag is dropped and the router
        // updates. Standalone engines are unregistered and closed here.
        if (song != null)
        {
            instance.GetEngine().Tag = null;
            song.GetRouter().UpdateItem(this);
        }
        else
        {
            instance.GetEngine().Unregister();
            instance.GetEngine().Close();
            instance.GetEngine().Tag = null;
        }
        // Subscribers are told only after the engine has been released or handed back.
        unloadedInstances.Raise(instance);
    }

    void OnInstanceLoaded(MediaBinding instance)
    {
        // The tag must be set before UpdateTransport, because GetEditor returns null while the tag
        // is null.
        instance.GetEngine().Tag = this;
        UpdateTransport();
        // Registration happens only outside a song, matching OnInstanceUnloaded, which unregisters
        // only in that case.
        if (!(GetDocument() is Song))
        {
            instance.GetEngine().Register();
        }
        ApplySyncMode();
        loadedInstances.Raise(instance);
        // The long-lived proxy now forwards to this session's view.
        _bufferProxy.SetInner(instance.CreateView());
    }

    public IAudioBuffer GetPluginLinks()
    {
        return _bufferProxy;
    }

    public void PlayTransport()
    {
        // Each transport command is skipped when there is no active session.
        GetActiveInstance()?.GetEngine().GetTransport().Play();
    }

    public void PauseTransport()
    {
        GetActiveInstance()?.GetEngine().GetTransport().Pause();
    }

    public void StopTransport()
    {
        GetActiveInstance()?.GetEngine().GetTransport().Next();
    }

    public void TogglePlayStop()
    {
        // TogglePlayStop stops while playing and otherwise plays; PlayOrPause below pauses instead
        // of stopping.
        if (GetTransportState() == TransportState.Playing)
        {
            StopTransport();
            return;
        }
        PlayTransport();
    }

    public void PlayOrPause()
    {
        if (GetTransportState() == TransportState.Playing)
        {
            PauseTransport();
            return;
        }
        PlayTransport();
    }

    public TransportState GetTransportState()
    {
        TransportState? state = GetActiveInstance()?.GetEngine()?.GetTransportState();
        // Without a session or engine the nullable is empty, and the default TransportState value
        // is returned.
        return state.GetValueOrDefault();
    }

    public LoopMode GetLoopMode()
    {
        // With no session, None is reported.
        return GetActiveInstance()?.GetEngine().GetLoopMode() ?? LoopMode.None;
    }

    public void SetLoopMode(LoopMode mode)
    {
        // Loop changes are ignored while the player slaves to another time source, covering both
        // slave modes.
        if (IsSlaveSync())
            return;

        if (GetActiveInstance()?.GetEngine() != null)
        {
            GetActiveInstance().GetEngine().SetLoopMode(mode);
        }
    }

    public int GetPlaybackPosition()
    {
        // This returns the engine's GetSpeed value, or -1 when no session exists.
        return GetActiveInstance()?.GetEngine().GetSpeed() ?? -1;
    }

    public int GetFileLength()
    {
        // The engine's total length is cast to a nullable int, and -1 stands for no session.
        return (int?)GetActiveInstance()?.GetEngine().GetTotalLength() ?? -1;
    }

    void OnPositionChanged()
    {
        // Position changes also call Notify so views bound to the player refresh; level and state
        // changes only fire their signals.
        positionSignal.Invoke();
        Notify();
    }

    void OnLevelChanged()
    {
        levelSignal.Invoke();
    }

    void OnStateChanged()
    {
        stateSignal.Invoke();
    }

    public void SeekToStart()
    {
        // These navigation calls forward to the session's item selection and do nothing without a
        // session.
        GetActiveInstance()?.SelectNextItem();
    }

    public void SeekToEnd()
    {
        GetActiveInstance()?.SelectPreviousItem();
    }

    /// <summary>
    /// Markers can be chosen by list position or by marker object; both overloads are no-ops
    /// without a session.
    /// </summary>
    public void SelectMarker(int index)
    {
        GetActiveInstance()?.SelectByIndex(index);
    }

    public void SelectMarker(NamedMarker marker)
    {
        GetActiveInstance()?.SelectItem(marker);
    }

    /// <summary>
    /// The list is kept as an instance for the loader, and OnJsonLoaded later points every entry
    /// back at this player.
    /// </summary>
    [Json("files", KeepInstance = true)]
    List<MediaTrack> _files = new List<MediaTrack>();

    /// <summary>
    /// Gets a list of files associated with this media player
    /// </summary>
    public List<MediaTrack> GetFiles()
    {
        return _files;
    }

    /// <summary>
    /// Replace the list of files in this media player
    /// </summary>
    /// <param name="files">The new list of files</param>
    /// <param name="selectedFileIndex">The index of the file to select</param>
    public void ReplaceFiles(List<MediaTrack> files, int selectedFileIndex)
    {
        // One undo group makes the list swap and every state rename undo as a single step.
        using (GetDocument().GetUndoStack().BeginGroup(new DisplayNameProvider(Localizer.Translate(StringDecoder.GetString(1409936813), null))))
        {
            GetDocument().GetUndoStack().Execute(new FileListReplace(this, files, selectedFileIndex));

            // A file whose label differs from its name was renamed, and states still naming the
            // old label are moved to the new name. For example, label Intro with name Intro 2
            // retargets states saved with Intro.
            foreach (var file in files.Where(x => x.GetName() != x.Label))
            {
                foreach (var kv in stateManager.GetStates().Where(y => y.Value.SelectedFileName2 == file.Label))
                {
                    GetDocument().GetUndoStack().Execute(new StateNameSwap(this, kv.Key, file.GetName()));
                }
            }
        }
    }

    /// <summary>
    /// Add files to the media player
    /// </summary>
    /// <param name="adding">The new files to add</param>
    public void AddFiles(IEnumerable<MediaTrack> adding)
    {
        // Every file, the added ones too, is pointed at this player. The new selection is the
        // first added file, and nothing happens if nothing was added.
        int i = _files.Count;
        _files.AddRange(adding);
        _files.ForEach(x => x.SetProject(this));
        if (_files.Count > i)
        {
            SetSelectedFileIndex(i);
            // Bit 1 is the selected-file bit, so the state cache decides the undo argument passed
            // to MarkModified.
            MarkModified(stateManager.IsHidden(1), ModifySource.MediaPlayerAddFiles);
        }
    }

    /// <summary>
    /// Replace the selected file
    /// </summary>
    /// <param name="file">An object describing the file info</param>
    public void ReplaceSelectedFile(MediaTrack file)
    {
        // Without a selection there is nothing to replace.
        if (GetSelectedFileIndex() < 0)
            return;

        // The old name is read before FileReplace swaps the list entry, because afterwards the
        // index holds the new file.
        var selectedFileName = GetSelectedFile().GetName();
        using (GetDocument().GetUndoStack().BeginGroup(new DisplayNameProvider(Localizer.Translate(StringDecoder.GetString(1409936839), null))))
        {
            var edit = new FileReplace(this, GetSelectedFileIndex(), file);
            GetDocument().GetUndoStack().Execute(edit);

            // States are renamed only when the name actually changes, so replacing a file with one
            // of the same name leaves states untouched.
            if (file.GetName() != selectedFileName)
            {
                // If the new file name is different to the old selected file
                // then the states bound to the old file name need renaming
                foreach (var kv in stateManager.GetStates().Where(y => y.Value.SelectedFileName2 == selectedFileName))
                {
                    GetDocument().GetUndoStack().Execute(new StateNameSwap(this, kv.Key, file.GetName()));
                }
            }
        }
    }

    /// <summary>
    /// Names are compared exactly. If "Drums" exists, the next candidate is built from "Drums" and
    /// 2, then 3 and so on until unused; a free base name is returned unchanged.
    /// </summary>
    static string GetUniqueName(IEnumerable<MediaTrack> existing, string baseName)
    {
        int number = 1;
        string t = baseName;
        while (existing.Any(x => x.GetName() == t))
        {
            number++;
            t = string.Format(StringDecoder.GetString(1410009744), baseName, number);
        }
        return t;
    }

    /// <summary>
    /// This is a lazy iterator, so no work happens until it is enumerated, and each enumeration
    /// builds new MediaTrack objects.
    /// </summary>
    public static IEnumerable<MediaTrack> ImportFiles(MediaPlayerRack player, IEnumerable<MediaTrack> existing, IEnumerable<string> paths)
    {
        // Imported files join this working copy, so names stay unique within the batch as well as
        // against existing files.
        var extractedFiles = existing.ToList();
        var tempoRegex = new Regex(StringDecoder.GetString(1409936652), RegexOptions.IgnoreCase);
        foreach (var path in paths)
        {
            var kind = GetMediaKind(path);
            // Paths whose extension is in neither list are skipped silently.
            if (kind == MediaKind.Unknown)
                continue;

            var info = new MediaTrack();
            info.SetName(GetUniqueName(extractedFiles, Path.GetFileNameWithoutExtension(path)));
            info.SetFileName(path);

            if (kind == MediaKind.Audio)
            {
                var match = tempoRegex.Match(info.GetName());
                // Group 1 of the tempo match in the file's name is parsed as an integer. 140 is
                // kept, while 400 or a failed match falls back to 120.
                if (match.Success && int.TryParse(match.Groups[1].ToString(), out int tempo) && tempo >= 5 && tempo <= 300)
                {
                    info.SetTempo(tempo);
                }
                else
                {
                    info.SetTempo(120);
                }
                // Audio files get a 4/4 time signature; MIDI files keep the MediaTrack defaults
                // for tempo and signature.
                info.SetTimeSignature(new TileSize(4, 4));
            }

            // Port assignments are derived from the player, so ports should exist before
            // importing.
            info.AssignPortsFromFile(player);
            extractedFiles.Add(info);
            yield return info;
        }
    }

    #endregion

    #region Midi Ports

    /// <summary>
    /// Both port lists are persisted and re-pointed at this player after loading; the commit
    /// methods replace them wholesale.
    /// </summary>
    [Json("midiPorts")] List<MidiPortSettings2> _midiPorts = new List<MidiPortSettings2>();
    [Json("audioPorts")] List<ChannelSet> _audioPorts = new List<ChannelSet>();

    public void AddDefaultPorts()
    {
        // One audio set with two named channels and one MIDI port are added, each pointed at this
        // player. A second call appends further sets and ports with the same names.
        var p = new ChannelSet();
        p.SetName(Localizer.Translate(StringDecoder.GetString(1409936862), null));
        var p1 = new ChannelItem();
        p1.Name = Localizer.Translate(StringDecoder.GetString(1410069597), null);
        p.GetChannels().Add(p1);
        var p2 = new ChannelItem();
        p2.Name = Localizer.Translate(StringDecoder.GetString(1410069638), null);
        p.GetChannels().Add(p2);
        p.SetSource(this);
        _audioPorts.Add(p);

        var m = new MidiPortSettings2();
        m.SetName(Localizer.Translate(StringDecoder.GetString(1409929955), null));
        m.SetDevice(this);
        _midiPorts.Add(m);
    }

    public List<MidiPortSettings2> GetMidiPorts()
    {
        return _midiPorts;
    }

    public List<ChannelSet> GetAudioPorts()
    {
        return _audioPorts;
    }

    public List<MidiPortSettings2> CloneMidiPorts()
    {
        // Json.Clone copies the ports through serialization. Each copy's label is set to its
        // current name, so a later rename shows up as a label differing from the name.
        var temp = Json.Clone(_midiPorts);
        foreach (var j in temp)
        {
            j.SetLabel(j.GetName());
        }
        return temp;
    }

    void CommitMidiPorts(List<MidiPortSettings2> newPorts)
    {
        // The swap runs inside PerformChange; the previous list is kept and the new ports are
        // pointed at this device before notification.
        PerformChange(() =>
        {
            _previousMidiPorts = _midiPorts;
            _midiPorts = newPorts;
            _midiPorts.ForEach(x => x.SetDevice(this));
            MarkModified(false, ModifySource.MediaPlayerCommitMidiPorts);
            NotifyStructureChanged();
        });
    }

    public void RenameMidiPortReferences(List<MidiPortSettings2> newPorts)
    {
        var nameLookup = new Dictionary<string, string>();
        foreach (var port in newPorts)
        {
            // Only renamed ports enter the lookup, from old label to new name. Dictionary.Add
            // throws if two ports carry the same label.
            if (port.GetLabel() != null && port.GetLabel() != port.GetName())
            {
                nameLookup.Add(port.GetLabel(), port.GetName());
            }
        }

        // The edit captures the current and the edited lists, so Redo and Undo can commit either
        // one.
        var edit = new MidiPortsEdit();
        edit.owner = this;
        edit.oldMidiPorts = _midiPorts;
        edit.newMidiPorts = newPorts;

        for (int i = 0; i < _files.Count; i++)
        {
            var file = _files[i];
            // Only MIDI files with assignments are scanned. Each assignment whose port name was
            // renamed is recorded by file and assignment index, for example file 2, assignment 0,
            // from Out 1 to Keys.
            if (file.GetMediaType() == MediaKind.Midi && file.MidiPortAssignments != null)
            {
                for (int j = 0; j < file.MidiPortAssignments.Count; j++)
                {
                    var m = file.MidiPortAssignments[j];
                    if (m.PortName != null && nameLookup.TryGetValue(m.PortName, out var newName))
                    {
                        edit.changes.Add(new MidiPortsEdit.MidiPortChange { trackIndex = i, portIndex = j, oldName = m.PortName, newName = newName });
                    }
                }
            }
        }

        // The edit is handed to the document's undo stack, which takes over applying and reverting
        // it.
        ObservableExtensions.SubscribeObserver(GetDocument().GetUndoStack(), edit);
    }

    public List<ChannelSet> CloneAudioPorts()
    {
        // Both the sets and their channels get labels, because audio assignments refer to a set
        // name and channel pair.
        var temp = Json.Clone(_audioPorts);
        foreach (var j in temp)
        {
            j.SetLabel(j.GetName());
            foreach (var port in j.GetChannels())
            {
                port.SetLabel(port.Name);
            }
        }
        return temp;
    }

    void CommitAudioPorts(List<ChannelSet> newPorts)
    {
        PerformChange(() =>
        {
            _previousAudioPorts = _audioPorts;
            _audioPorts = newPorts;
            _audioPorts.ForEach(x => x.SetSource(this));
            MarkModified(false, ModifySource.MediaPlayerAudioPorts);
            NotifyStructureChanged();
        });
    }

    public void RenameAudioPortReferences(List<ChannelSet> newPorts)
    {
        // The lookup maps an old pair of set label and channel label to the new pair of set name
        // and channel name.
        var nameLookup = new Dictionary<(string, string), (string, string)>();
        foreach (var j in newPorts)
        {
            if (j.GetLabel() != null)
            {
                foreach (var k in j.GetChannels())
                {
                    if (k.GetLabel() != null)
                    {
                        // An entry is made if either the set or the channel was renamed. For
                        // example, set Main renamed Out with channel Left unchanged maps (Main,
                        // Left) to (Out, Left).
                        if (k.GetLabel() != k.Name || j.GetLabel() != j.GetName())
                        {
                            nameLookup.Add((j.GetLabel(), k.GetLabel()), (j.GetName(), k.Name));
                        }
                    }
                }
            }
        }

        var edit = new AudioPortsEdit();
        edit.owner = this;
        // Here oldAudioPorts receives the edited list and newAudioPorts the current one;
        // AudioPortsEdit.Redo commits oldAudioPorts, so redo installs the edited ports.
        edit.newAudioPorts = _audioPorts;
        edit.oldAudioPorts = newPorts;

        for (int i = 0; i < _files.Count; i++)
        {
            var file = _files[i];
            if (file.GetMediaType() == MediaKind.Audio && file.AudioPortAssignments != null)
            {
                for (int j = 0; j < file.AudioPortAssignments.Count; j++)
                {
                    var m = file.AudioPortAssignments[j];
                    // Assignments are matched on both their port name and channel.
                    if (nameLookup.TryGetValue((m.PortName, m.PortChannel), out var newName))
                    {
                        edit.changes.Add(new AudioPortsEdit.AudioPortChange() { trackIndex = i, portIndex = j, oldPortName = m.PortName, oldPortChannel = m.PortChannel, newPortName = newName.Item1, newPortChannel = newName.Item2 });
                    }
                }
            }
        }

        ObservableExtensions.SubscribeObserver(GetDocument().GetUndoStack(), edit);
    }

    #endregion

    #region Audio Control

    [Json("gain")]
    float _gain = 1;

    public float Gain
    {
        get { return _gain; }
        set
        {
            // An unchanged value returns early, which avoids a redundant Notify and modification
            // mark.
            if (_gain == value)
                return;
            _gain = value;
            // The gain reaches both the session and every audio volume group of the host.
            GetActiveInstance()?.SetGain(_gain);
            ((PlaybackHost)GetWiringPath())?.ApplyGain(value);
            Notify();
            // Bit 2 is the gain bit in the state flags.
            MarkModified(stateManager.IsHidden(2), ModifySource.MediaPlayerGain);
        }
    }

    [Json("speed")]
    float _speed = 1;

    /// <summary>
    /// This value is stored in _speed, persisted as speed and saved under state bit 4.
    /// </summary>
    public float GetStepGain()
    {
        return _speed;
    }

    public void SetStepGain(float value)
    {
        _speed = value;
        // The value goes to the active session's SetPan, if there is a session.
        GetActiveInstance()?.SetPan(_speed);
        Notify();
        MarkModified(stateManager.IsHidden(4), ModifySource.MediaPlayerSpeed);
    }

    [Json("panPosition")]
    float _panPosition;

    /// <summary>
    /// This value is persisted as panPosition and applied to the host's volume groups through
    /// ApplyPan.
    /// </summary>
    public float GetMaxGain()
    {
        return _panPosition;
    }

    public void SetMaxGain(float value)
    {
        _panPosition = value;
        ((PlaybackHost)GetWiringPath())?.ApplyPan(_panPosition);
        Notify();
        MarkModified(stateManager.IsHidden(8), ModifySource.MediaPlayerPan);
    }

    [Json("fadePosition")]
    float _fadePosition;

    public float GetDefaultGain2()
    {
        return _fadePosition;
    }

    /// <summary>
    /// Fade shares state bit 8 with pan, which is why LoadState and MergeStates handle both under
    /// that one bit.
    /// </summary>
    public void SetDefaultGain(float value)
    {
        _fadePosition = value;
        ((PlaybackHost)GetWiringPath())?.ApplyFade(_fadePosition);
        Notify();
        MarkModified(stateManager.IsHidden(8), ModifySource.MediaPlayerFade);
    }

    #endregion

    #region UI Settings

    [Json("uiSettings", KeepInstance = true)]
    public Dictionary<string, object> UISettings { get; set; }
    #endregion

    #region User Notes

    [Json("userNotes")]
    string _userNotes;

    public string GetUserNotes()
    {
        return _userNotes;
    }

    public void SetUserNotes(string value)
    {
        _userNotes = value;
        MarkModified(false, ModifySource.MediaPlayerUserNotes);
        Notify();
    }

    #endregion

    #region SMPTE Settings

    [Json("musicalTimeFormat")]
    bool _musicalTimeFormat = true;

    public bool GetMusicalTimeFormat()
    {
        return _musicalTimeFormat;
    }

    public void SetMusicalTimeFormat(bool value)
    {
        _musicalTimeFormat = value;
    }
    #endregion

    public override void OnEnabled()
    {
        base.OnEnabled();
        // Enabling makes each file save a relative file name, and disabling makes each resolve it
        // again.
        GetFiles().ForEach(x => x.SaveRelativeFileName());
    }

    public override void OnDisabled()
    {
        base.OnDisabled();
        GetFiles().ForEach(x => x.ResolveRelativeFileName());
    }

    #region Instancing

    internal override bool CheckFeatureAllowed()
    {
        // Instancing is allowed only while the media player feature flag is on.
        return AppEnvironment.IsFormatEnabled(FeatureFlag.MediaPlayer);
    }

    internal override ModuleBase CreateWiringPath()
    {
        // The wiring path is always a PlaybackHost, which GetActiveInstance and the mixing setters
        // cast back to.
        return new PlaybackHost(this);
    }

    /// <summary>
    /// Gets the active player instance
    /// </summary>
    public MediaBinding GetActiveInstance()
    {
        // This is null when no host exists yet or the host has no bound session.
        return ((PlaybackHost)GetWiringPath())?.GetSession();
    }

    public override IEnumerable<string> GetMidiPortNames(bool includeTransient)
    {
        if (GetMidiPorts() == null)
            return Enumerable.Empty<string>();

        return GetMidiPorts().Select(x => x.GetName());
    }

    public override IEnumerable<string> GetAudioPortNames(bool includeTransient)
    {
        if (_audioPorts == null)
            return Enumerable.Empty<string>();

        return _audioPorts.Select(x => x.GetName());
    }

    public override string FindMidiPortName(string name)
    {
        // A found name is returned as given; otherwise null.
        if (GetMidiPorts() != null && GetMidiPorts().Any(x => x.GetName() == name))
            return name;

        return null;
    }

    public override string FindAudioPortName(string name)
    {
        if (_audioPorts != null && _audioPorts.Any(x => x.GetName() == name))
            return name;

        return null;
    }

    #endregion

    #region StateManager

    /// <summary>
    /// These setters exist only for reading older files and forward the deprecated keys into the
    /// state cache.
    /// </summary>
    [Json("states", Deprecated = true)]
    Dictionary<long, StateSnapshot> UpdatedSavedStates
    {
        set { stateManager.SetStates(value); }
    }

    protected override bool HasUnsavedState()
    {
        return stateManager.HasFlag(1024);
    }

    [Json("stateBehaviour", Deprecated = true)]
    int UpdatedStateBehaviour
    {
        set { stateManager.SetBehaviour(value); }
    }

    string IObjectState<StateSnapshot>.ObjectKindName => StringDecoder.GetString(1410070289);

    /// <summary>
    /// GetSyncMode is used rather than _syncMode, so a player that is the song router's active item
    /// saves Master.
    /// </summary>
    StateSnapshot IObjectState<StateSnapshot>.SaveState(StateFlags flags)
    {
        return new StateSnapshot
        {
            SelectedFileName2 = SelectedFileName,
            SelectedFilePlayRange = GetSelectedPlayRangeName(),
            Solo = IsSelected(),
            SoloControl = IsEnabled(),
            GainLevel = Gain,
            Speed2 = GetStepGain(),
            PanPosition2 = GetMaxGain(),
            FadePosition2 = GetDefaultGain2(),
            UserNotes2 = GetUserNotes(),
            SlotColor2 = Color,
            SyncMode2 = GetSyncMode(),
            SendBalance = GetSendBalance(),
        };
    }

    void IObjectState<StateSnapshot>.LoadState(StateSnapshot state, StateFlags flags)
    {
        // The file is restored before the play range, because the range is looked up among the
        // newly selected file's ranges.
        if (flags.Includes(1))
        {
            SelectedFileName = state.SelectedFileName2;
            if (flags.Includes(64))
                SelectPlayRangeByName(state.SelectedFilePlayRange);
        }

        // The solo fields are written directly, bypassing SetSelected and SetSoloControlOn, so no
        // object-mode update or modification mark follows.
        if (flags.Includes(512))
            _solo = state.Solo;

        if (flags.Includes(256))
            _soloControl = state.SoloControl;

        if (flags.Includes(2))
        {
            // Restoring goes through the public setters, so the live session and the host groups
            // receive the values.
            Gain = state.GainLevel;
        }

        if (flags.Includes(4))
        {
            SetStepGain(state.Speed2);
        }

        if (flags.Includes(8))
        {
            SetMaxGain(state.PanPosition2);
            SetDefaultGain(state.FadePosition2);
        }

        if (flags.Includes(16))
            SetUserNotes(state.UserNotes2);

        if (flags.Includes(32))
            Color = state.SlotColor2;

        // Restoring Master here makes this player the song's active router item rather than
        // storing the mode.
        if (flags.Includes(128))
            SetSyncMode(state.SyncMode2);

        if (flags.Includes(1024))
            SetSendBalance(state.SendBalance);
    }

    void IObjectState<StateSnapshot>.MergeStates(StateSnapshot existing, StateSnapshot newState, StateFlags flags)
    {
        // Only the groups selected by the flags are copied into the existing snapshot; the others
        // keep their stored values.
        if (flags.Includes(1))
        {
            existing.SelectedFileName2 = newState.SelectedFileName2;
            if (flags.Includes(64))
                existing.SelectedFilePlayRange = newState.SelectedFilePlayRange;
        }

        if (flags.Includes(512))
            existing.Solo = newState.Solo;

        if (flags.Includes(256))
            existing.SoloControl = newState.SoloControl;

        if (flags.Includes(2))
            existing.GainLevel = newState.GainLevel;

        if (flags.Includes(4))
            existing.Speed2 = newState.Speed2;

        if (flags.Includes(8))
        {
            existing.PanPosition2 = newState.PanPosition2;
            existing.FadePosition2 = newState.FadePosition2;
        }

        if (flags.Includes(16))
            existing.UserNotes2 = newState.UserNotes2;

        if (flags.Includes(32))
            existing.SlotColor2 = newState.SlotColor2;

        if (flags.Includes(128))
            existing.SyncMode2 = newState.SyncMode2;

        if (flags.Includes(1024))
            existing.SendBalance = newState.SendBalance;
    }

    void IObjectState<StateSnapshot>.SetModified(bool undo)
    {
        // Modifications from the state cache mark the whole document.
        GetDocument().MarkModified(undo, ModifySource.MediaPlayerStateManager);
    }

    #endregion

    public string GetId()
    {
        return string.Format(StringDecoder.GetString(1409936877), UniqueId);
    }

    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        // Each entry pairs a state bit with its translated label in display order; the bits are
        // the same ones LoadState tests.
        yield return new IdNamePair(128, Localizer.Translate(StringDecoder.GetString(1409936042), null));
        yield return new IdNamePair(512, Localizer.Translate(StringDecoder.GetString(1409992662), null));
        yield return new IdNamePair(256, Localizer.Translate(StringDecoder.GetString(1409992692), null));
        yield return new IdNamePair(1, Localizer.Translate(StringDecoder.GetString(1409936058), null));
        yield return new IdNamePair(64, Localizer.Translate(StringDecoder.GetString(1409936078), null));
        yield return new IdNamePair(2, Localizer.Translate(StringDecoder.GetString(1410066205), null));
        yield return new IdNamePair(1024, Localizer.Translate(StringDecoder.GetString(1409935550), null));
        yield return new IdNamePair(4, Localizer.Translate(StringDecoder.GetString(1409936100), null));
        yield return new IdNamePair(8, Localizer.Translate(StringDecoder.GetString(1409936127), null));
        yield return new IdNamePair(16, Localizer.Translate(StringDecoder.GetString(1410057224), null));
        yield return new IdNamePair(32, Localizer.Translate(StringDecoder.GetString(1410071096), null));
    }

    ISequence ISourceBundle.GetSequence()
    {
        return stateManager;
    }

    string ISourceBundle.GetName4()
    {
        return Localizer.Translate(StringDecoder.GetString(1410070289), null);
    }

    RackDocument ISourceBundle.GetStream()
    {
        return GetDocument();
    }

    /// <summary>
    /// Get the filetype for a file
    /// </summary>
    public static MediaKind GetMediaKind(string path)
    {
        // A null path is reported as Unknown.
        if (path == null)
            return MediaKind.Unknown;

        string extension = Path.GetExtension(path);
        // When the extension begins with the given prefix, the first character is dropped so it
        // can be matched against the bare extension lists.
        if (extension.StartsWith(StringDecoder.GetString(1410061836)))
            extension = extension.Substring(1);

        // Both lists are matched case-insensitively with the invariant culture.
        if (AudioFileExtensions.Contains(extension, StringComparer.InvariantCultureIgnoreCase))
        {
            return MediaKind.Audio;
        }

        if (MidiFileExtensions.Contains(extension, StringComparer.InvariantCultureIgnoreCase))
        {
            return MediaKind.Midi;
        }

        return MediaKind.Unknown;
    }

    /// <summary>
    /// Opens a media file given its path
    /// </summary>
    public static TransportClip OpenMediaFile(string path)
    {
        // A missing file throws FileNotFoundException before its type is checked.
        if (!File.Exists(path))
            throw new FileNotFoundException(string.Format(StringDecoder.GetString(1409936391), path));

        var type = GetMediaKind(path);
        // Audio files open as NativeWrapper and MIDI files as AudioMixer; any other kind throws
        // InvalidOperationException.
        if (type == MediaKind.Audio)
        {
            return new NativeWrapper(path);
        }
        if (type == MediaKind.Midi)
        {
            return new AudioMixer(path);
        }

        throw new InvalidOperationException(string.Format(StringDecoder.GetString(1409936412), path));
    }

    #region File Navigation

    public int GetCurrentIndex()
    {
        return GetFiles().Count;
    }

    public int GetItemCount()
    {
        return GetSelectedFileIndex();
    }

    public void SetCurrentIndex(int index)
    {
        SetSelectedFileIndex(index);
    }

    public string GetItemLabel(int index)
    {
        // The index must lie within the file list, or the List indexer throws.
        return GetFiles()[index].GetName();
    }

    #endregion

    #region ResendControllers

    [Json("resendControllers")]
    bool _resendControllers;

    public bool IsResendControllers()
    {
        return _resendControllers;
    }

    public void SetResendControllers(bool value)
    {
        _resendControllers = value;
        // The flag is pushed to the live session immediately and is also kept for future sessions.
        GetActiveInstance()?.SetResendControllers(value);
        MarkModified(false, ModifySource.MediaPlayerResendControllers);
    }

    #endregion

    #region Sync Mode

    [Json("syncMode")]
    MediaPlayerSyncMode _syncMode;

    /// <summary>
    /// Gets the current sync mode, including master settings
    /// </summary>
    public MediaPlayerSyncMode GetSyncMode()
    {
        var song = GetDocument() as Song;
        // Inside a song, being the router's active item makes the player Master whatever _syncMode
        // holds.
        if (song != null && song.GetRouter().GetActiveItem() == this)
        {
            return MediaPlayerSyncMode.Master;
        }
        return _syncMode;
    }

    /// <summary>
    /// Sets the sync mode
    /// </summary>
    /// <param name="value">The new sync mode</param>
    public void SetSyncMode(MediaPlayerSyncMode value)
    {
        // Without a document the call is ignored, so nothing is stored.
        if (GetDocument() == null)
            return;

        // The comparison uses the effective mode, so asking a current master for Master does
        // nothing.
        if (GetSyncMode() == value)
            return;

        // Master is never stored in _syncMode; it is expressed by making this player the router's
        // active item. Outside a song this branch changes nothing but still notifies and marks the
        // player modified.
        if (value == MediaPlayerSyncMode.Master)
        {
            var song = GetDocument() as Song;
            if (song != null)
            {
                song.GetRouter().SetActiveItem(this);
                song.GetRouter().UpdateItem(this);
            }
        }
        else
        {
            _syncMode = value;

            var song = GetDocument() as Song;
            // Leaving Master hands the router's active item back to null, but only if this player
            // held it.
            if (song != null && song.GetRouter().GetActiveItem() == this)
            {
                song.GetRouter().SetActiveItem(null);
            }

            // The transport is reassigned before the engine's sync mode is applied.
            UpdateTransport();
            ApplySyncMode();
        }
        Notify();
        MarkModified(false, ModifySource.MediaPlayerSyncMode);
    }

    /// <summary>
    /// Gets whether this media player is acting as a syncronization slave
    /// </summary>
    public bool IsSlaveSync()
    {
        var mode = GetSyncMode();
        return mode == MediaPlayerSyncMode.SlaveRealtime || mode == MediaPlayerSyncMode.SlaveMusicalTime;
    }

    string IGainControl.GetName() => GetDisplayName();

    string IGainControl.GetUnit() => GetUserNotes();

    string IGainControl.GetLabel() => GetSelectedFileLabel();

    /// <summary>
    /// The minimum gain is fixed at 0, and its setter ignores the value.
    /// </summary>
    float IGainControl.GetMinGain() => 0;

    void IGainControl.SetMinGain(float value) { }

    private void ApplySyncMode()
    {
        var t = GetActiveInstance()?.GetEngine();
        if (t == null)
            return;

        // Only the two slave modes push a time-sync mode to the engine; other values leave it
        // unchanged.
        switch (_syncMode)
        {
            case MediaPlayerSyncMode.SlaveRealtime:
                t.SetSyncMode(TimeSyncMode.Realtime);
                break;
            case MediaPlayerSyncMode.SlaveMusicalTime:
                t.SetSyncMode(TimeSyncMode.Musical);
                break;
        }
    }
    #endregion

    string IEditableItem.GetDescription() => GetDisplayName();

    string IEditableItem.GetName() => StringDecoder.GetString(1410072417) + GetDisplayName();

    /// <summary>
    /// Any mode other than Normal, including an effective Master, reports as dirty.
    /// </summary>
    bool IEditableItem.IsDirty() => GetSyncMode() != MediaPlayerSyncMode.Normal;

    ActivatableHandle IEditableItem.GetEditor()
    {
        // The engine counts as the editor only while its Tag is set, which happens between
        // OnInstanceLoaded and OnInstanceUnloaded.
        if (GetActiveInstance()?.GetEngine()?.Tag == null)
            return null;

        return GetActiveInstance()?.GetEngine();
    }

    void IEditableItem.Save()
    {
        Notify();
    }

    void IEditableItem.Revert()
    {
        Notify();
    }

    #region Solo

    [Json("solo")]
    bool _solo;

    /// <summary>
    /// The default comes from the application host each time a player is constructed, and loaded
    /// JSON can then overwrite it.
    /// </summary>
    [Json("soloControl")]
    bool _soloControl = AppHost.GetInstance().DefaultSoloControlOn;

    public bool IsSelected()
    {
        return _solo;
    }

    public void SetSelected(bool value)
    {
        _solo = value;
        // Changing solo or solo control makes the document recompute object modes before the
        // modification is marked under bit 512 or 256.
        GetDocument().UpdateObjectModes();
        MarkModified(stateManager.IsHidden(512), ModifySource.PluginSolo);
    }

    public bool IsEnabled()
    {
        return _soloControl;
    }

    public void SetSoloControlOn(bool value)
    {
        _soloControl = value;
        GetDocument().UpdateObjectModes();
        MarkModified(stateManager.IsHidden(256), ModifySource.PluginSoloControl);
    }

    #endregion

    IAliasable IBlockProvider.GetBlock()
    {
        // The descriptor is created on first request and the same one is returned afterwards.
        if (_processDescriptor == null)
            _processDescriptor = new ProcessDescriptor(this);
        return _processDescriptor;
    }

    public override bool IsSuspended()
    {
        return GetRunMode() == RunMode.Suspended;
    }

    public override IAudioDevice FindPort(bool isInput, bool midi, string id)
    {
        // A player exposes only output ports, so input lookups always fail.
        if (isInput)
            return null;

        if (GetMidiPorts() != null && midi)
        {
            // The midi flag picks which list is searched, by exact name.
            return GetMidiPorts().FirstOrDefault(a => a.GetName() == id);
        }

        if (GetAudioPorts() != null && !midi)
        {
            return GetAudioPorts().FirstOrDefault(a => a.GetName() == id);
        }

        return null;
    }

    /// <summary>
    /// The instance that holds the processing resources of this media player
    /// </summary>
    internal sealed class PlaybackHost : ModuleBase
    {
        /// <summary>
        /// The document is captured once at construction. OnInstanceUnloaded uses it to choose
        /// between the song path and the standalone path.
        /// </summary>
        readonly Song hostRack;
        MediaBinding session;
        MediaPlayerRack owner;
        /// <summary>
        /// Both binding maps are keyed by port object identity and are filled by Reset from the
        /// port lists current at that time.
        /// </summary>
        Dictionary<MidiPortSettings2, TrackBinding> trackBindings;
        Dictionary<ChannelSet, VolumeGroup> audioBindings = new Dictionary<ChannelSet, VolumeGroup>();

        public PlaybackHost(MediaPlayerRack player)
        {
            owner = player;
            hostRack = player.GetDocument() as Song;
        }

        /// <summary>
        /// Gets the media player associated with this instance
        /// </summary>
        public MediaPlayerRack GetOwner()
        {
            return owner;
        }

        public override RoutableObject CreateContext()
        {
            return owner;
        }

        public override void Reset()
        {
            // A TrackBinding is built for each current MIDI port.
            trackBindings = owner._midiPorts.ToDictionary(x => x, x => CreateTrackBinding(x));

            // Each audio set gets a volume group seeded with the current gain, pan and fade
            // values, plus one item per channel named from the player, the set and the 0-based
            // channel index.
            foreach (var port in owner._audioPorts)
            {
                var group = new VolumeGroup();
                group.SetName(port.GetName());
                group.SetVolume(owner.Gain);
                group.SetPan(owner.GetMaxGain());
                group.SetBalance(owner.GetDefaultGain2());
                for (int i = 0; i < port.GetChannels().Count; i++)
                {
                    var item = new ItemListOwner();
                    item.SetName(string.Format(StringDecoder.GetString(1409936679), owner.GetDisplayName(), port.GetName(), i));
                    group.GetItems().Add(item);
                }
                audioBindings.Add(port, group);
            }

            // The session is bound only after the port bindings exist.
            BindSession();
        }

        public override Task InitializeAsync()
        {
            return Task.CompletedTask;
        }

        public override void Release()
        {
            // The session is released before the groups and track bindings it may route through
            // are torn down.
            UnbindSession();
            foreach (var group in audioBindings.Values)
            {
                group.Dispose();
            }
            EnumerableExtensions2.ForEachItem(trackBindings.Values, a => a.ReleaseBinding());
            audioBindings.Clear();
            trackBindings.Clear();
        }

        public MediaBinding GetSession()
        {
            return session;
        }

        public void RebindIfChanged()
        {
            // The session's stream is compared by reference with the selected file, and a rebind
            // happens only when they differ.
            var selected = owner.GetSelectedFile();
            var current = session?.GetStream();
            if (selected == current)
                return;

            UnbindSession();
            BindSession();
        }

        void BindSession()
        {
            // With no selected file no session is created, and session stays as it was.
            if (owner.GetSelectedFile() == null)
                return;

            try
            {
                // The error is cleared before each attempt, so a successful load removes the old
                // message.
                owner.SetLoadError(null);
                session = MediaBinding.Create(this, owner.GetSelectedFile());
            }
            catch (Exception ex)
            {
                // A failure stores the exception message for the label, logs it with the file
                // name, and leaves no new session bound.
                owner.SetLoadError(ex.Message);
                AppLogger.LogError(StringDecoder.GetString(1409936703) + owner.GetSelectedFile().GetFileName() + StringDecoder.GetString(1410061592), ex);
                return;
            }

            if (session == null)
                return;

            // The session is attached before the engine handlers are added with priority 0 and
            // before OnInstanceLoaded runs.
            session.Attach();
            session.GetEngine().PositionChanged.AddAction(owner.OnPositionChanged, 0);
            session.GetEngine().LevelChanged.AddAction(owner.OnLevelChanged, 0);
            session.GetEngine().StateChanged.AddAction(owner.OnStateChanged, 0);
            owner.OnInstanceLoaded(session);
            // Firing a position change at once lets views pick up the new file's position.
            owner.OnPositionChanged();
        }

        void UnbindSession()
        {
            if (session == null)
                return;

            // The transport receives Next before the engine is handed back or closed.
            session.GetEngine().GetTransport()?.Next();
            owner.OnInstanceUnloaded(session, hostRack);
            session.GetEngine().PositionChanged.RemoveAction(owner.OnPositionChanged);
            session.GetEngine().LevelChanged.RemoveAction(owner.OnLevelChanged);
            session.GetEngine().StateChanged.RemoveAction(owner.OnStateChanged);
            session.Detach();
            // Clearing the session makes GetActiveInstance return null for every transport and
            // mixing call.
            session = null;
            owner.OnPositionChanged();
        }

        public void ApplyGain(float value)
        {
            // Each apply method pushes the value to every audio volume group.
            foreach (var group in audioBindings.Values)
            {
                group.SetVolume(value);
            }
        }

        public void ApplyPan(float value)
        {
            foreach (var group in audioBindings.Values)
            {
                group.SetPan(value);
            }
        }

        public void ApplyFade(float value)
        {
            foreach (var group in audioBindings.Values)
            {
                group.SetBalance(value);
            }
        }

        internal MidiOutputNode FindMidiPortTarget(string name)
        {
            var port = owner.GetMidiPorts().FirstOrDefault(x => x.GetName() == name);
            if (port == null)
                return null;
            // The port must have been present when Reset built trackBindings, or the dictionary
            // indexer throws.
            return trackBindings[port].GetTargetPort();
        }

        internal VolumeGroup FindAudioPortTarget(ChannelSet port)
        {
            // An unknown port gives null instead of throwing.
            audioBindings.TryGetValue(port, out var group);
            return group;
        }

        public override object ResolveValue(NodeKind what, string name)
        {
            // A MIDI input resolves to the port's forwarder, a MIDI output to its item host, and
            // an audio output to the volume group of a non-input set.
            if (what == NodeKind.MidiInput)
            {
                var port = owner.GetMidiPorts().FirstOrDefault(x => x.GetName() == name);
                if (port == null)
                    return null;
                return trackBindings[port].GetTargetRoute();
            }

            if (what == NodeKind.MidiOutput)
            {
                var port = owner.GetMidiPorts().FirstOrDefault(x => x.GetName() == name);
                if (port == null)
                    return null;
                return trackBindings[port].GetTargetBus();
            }

            if (what == NodeKind.AudioOutput)
            {
                var port = owner._audioPorts.FirstOrDefault(x => !x.IsInput() && x.GetName() == name);
                if (port == null)
                    return null;
                return audioBindings[port];
            }

            return null;
        }

        TrackBinding CreateTrackBinding(MidiPortSettings2 port)
        {
            return new TrackBinding(this, port);
        }

        internal sealed class TrackBinding
        {
            MidiOutputNode portTarget;
            ObservableItemHost busTarget;
            MidiFilter routeHost;
            MessageForwarder routeTarget;

            public TrackBinding(PlaybackHost host, MidiPortSettings2 port)
            {
                // The binding wires the port's own item host, forwarder and filter rather than
                // copies, so the port objects carry the routing.
                busTarget = port._itemHost;
                routeTarget = port._forwarder;
                routeHost = port.GetMidiFilter();
                var node = new MidiOutputNode();
                node.SetName(port.GetName());
                portTarget = node;
                // The chain runs from the new output node through the item host and filter into
                // the forwarder, which is then registered.
                busTarget.SetParentItem(portTarget);
                routeHost.SetInput(busTarget);
                routeTarget.SetSource(routeHost);
                routeTarget.Register();
            }

            public void ReleaseBinding()
            {
                // Teardown unregisters the forwarder first and then unlinks each stage.
                routeTarget.Unregister();
                busTarget.SetParentItem(null);
                routeHost.SetInput(null);
                routeTarget.SetSource(null);
            }

            public MidiOutputNode GetTargetPort()
            {
                return portTarget;
            }

            public ObservableItemHost GetTargetBus()
            {
                return busTarget;
            }

            public IHandleSource GetTargetRoute()
            {
                return routeTarget;
            }
        }
    }

    public sealed class EmptyMarker
    {
    }

    /// <summary>
    /// Redo writes the new names into the recorded assignments and commits oldAudioPorts; Undo
    /// writes the old names back and commits newAudioPorts.
    /// </summary>
    sealed class AudioPortsEdit : UndoableAction<RackDocument>
    {
        public MediaPlayerRack owner;
        public List<ChannelSet> oldAudioPorts;
        public List<ChannelSet> newAudioPorts;
        public List<AudioPortChange> changes = new List<AudioPortChange>();

        public override void Redo(RackDocument document)
        {
            foreach (var i in changes)
            {
                // The stored indexes are valid only while the file list and assignment lists keep
                // the order they had when the edit was built.
                var m = owner.GetFiles()[i.trackIndex].AudioPortAssignments[i.portIndex];
                m.PortName = i.newPortName;
                m.PortChannel = i.newPortChannel;
            }

            owner.CommitAudioPorts(oldAudioPorts);
        }

        public override void Undo(RackDocument document)
        {
            foreach (var i in changes)
            {
                var m = owner.GetFiles()[i.trackIndex].AudioPortAssignments[i.portIndex];
                m.PortName = i.oldPortName;
                m.PortChannel = i.oldPortChannel;
            }

            owner.CommitAudioPorts(newAudioPorts);
        }

        public sealed class AudioPortChange
        {
            public int trackIndex;
            public int portIndex;
            public string oldPortName;
            public string oldPortChannel;
            public string newPortName;
            public string newPortChannel;
        }
    }

    sealed class MidiPortsEdit : UndoableAction<RackDocument>
    {
        public MediaPlayerRack owner;
        public List<MidiPortSettings2> oldMidiPorts;
        public List<MidiPortSettings2> newMidiPorts;
        public List<MidiPortChange> changes = new List<MidiPortChange>();

        public override void Redo(RackDocument document)
        {
            foreach (var i in changes)
            {
                owner.GetFiles()[i.trackIndex].MidiPortAssignments[i.portIndex].PortName = i.newName;
            }

            owner.CommitMidiPorts(newMidiPorts);
        }

        public override void Undo(RackDocument document)
        {
            foreach (var i in changes)
            {
                owner.GetFiles()[i.trackIndex].MidiPortAssignments[i.portIndex].PortName = i.oldName;
            }

            owner.CommitMidiPorts(oldMidiPorts);
        }

        public sealed class MidiPortChange
        {
            public int trackIndex;
            public int portIndex;
            public string oldName;
            public string newName;
        }
    }

    /// <summary>
    /// The action swaps a state's file name with the held one, so Redo and Undo are the same
    /// operation.
    /// </summary>
    sealed class StateNameSwap : UndoableAction<RackDocument>
    {
        MediaPlayerRack owner;
        long stateId;
        string savedName;

        public StateNameSwap(MediaPlayerRack owner, long id, string name)
        {
            this.owner = owner;
            stateId = id;
            savedName = name;
        }

        public override void Redo(RackDocument document)
        {
            var state = owner.stateManager.GetState(stateId);
            // A state that no longer exists is skipped, and the held name then stays unchanged.
            if (state != null)
            {
                // Swap trace: a state holding A with savedName B becomes B with savedName A, and
                // running it again restores A.
                var selectedFileName = state.SelectedFileName2;
                state.SelectedFileName2 = savedName;
                savedName = selectedFileName;
            }
        }

        public override void Undo(RackDocument document)
        {
            Redo(document);
        }
    }

    /// <summary>
    /// The action swaps the whole file list and selection with the held ones, so Redo doubles as
    /// Undo.
    /// </summary>
    sealed class FileListReplace : UndoableAction<RackDocument>
    {
        MediaPlayerRack owner;
        List<MediaTrack> files;
        int index;

        public FileListReplace(MediaPlayerRack owner, List<MediaTrack> files, int selectedIndex)
        {
            this.owner = owner;
            this.files = files;
            index = selectedIndex;
        }

        public override void Redo(RackDocument document)
        {
            var oldFiles = owner.GetFiles();
            // The outgoing files are detached from the player before the incoming ones are
            // attached.
            oldFiles.ForEach(x => x.SetProject(null));
            int oldIndex = owner.GetSelectedFileIndex();
            owner._files = files;
            owner._files.ForEach(x => x.SetProject(owner));
            // The selection is set after the list swap, so it is range-checked against the
            // incoming list.
            owner.SetSelectedFileIndex(index);
            files = oldFiles;
            index = oldIndex;
            // OnSelectedFileChanged is called explicitly because SetSelectedFileIndex skips it
            // when the index is unchanged.
            owner.OnSelectedFileChanged();
            owner.MarkModified(false, ModifySource.MediaPlayerFiles);
        }

        public override void Undo(RackDocument document)
        {
            Redo(document);
        }
    }

    /// <summary>
    /// The action swaps one list slot with the held file, so repeating it restores the slot.
    /// </summary>
    sealed class FileReplace : UndoableAction<RackDocument>
    {
        MediaPlayerRack owner;
        int index;
        MediaTrack replacement;

        public FileReplace(MediaPlayerRack owner, int index, MediaTrack file)
        {
            this.owner = owner;
            this.index = index;
            replacement = file;
        }

        public override void Redo(RackDocument document)
        {
            var o = owner._files[index];
            owner._files[index] = replacement;
            replacement = o;
            // The selection-changed path runs even when the slot is the selected one, so the host
            // rebinds to the replacement file.
            owner.OnSelectedFileChanged();
            owner.MarkModified(owner.stateManager.IsHidden(1), ModifySource.MediaPlayerReplaceFile);
        }

        public override void Undo(RackDocument document)
        {
            Redo(document);
        }
    }

    /// <summary>
    /// Each field holds one setting group named by a JSON key; pan and fade share state bit 8, and
    /// the file and its play range are saved together.
    /// </summary>
    public sealed class StateSnapshot : BehaviourSettings
    {
        [Json("selectedFileName")]
        public string SelectedFileName2;

        [Json("selectedFilePlayRange")]
        public string SelectedFilePlayRange;

        [Json("solo")]
        public bool Solo;

        [Json("soloControl")]
        public bool SoloControl;

        [Json("gainLevel")]
        public float GainLevel;

        [Json("speed")]
        public float Speed2;

        [Json("panPosition")]
        public float PanPosition2;

        [Json("fadePosition")]
        public float FadePosition2;

        [Json("userNotes")]
        public string UserNotes2;

        [Json("slotColor")]
        public BasicColor SlotColor2;

        [Json("syncMode")]
        public MediaPlayerSyncMode SyncMode2;

        [Json("sendBalance")]
        public float SendBalance;
    }
}
