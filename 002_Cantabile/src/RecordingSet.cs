/*
 * Keeps a list of recorded takes, the folder and file-name pattern for new ones, and the ports to
 * record, and reads and writes them as JSON. While attached to recording settings, it pushes its
 * folder and ports into them and reacts to three of their events: a start reserves a free file
 * name as a pending entry, a stop keeps the take and puts it at the front of the list, and a flush
 * copies the port choices back. List changes reach subscribers through delegate fields updated
 * with compare-exchange, but additions and removals are not reported while loading or clearing.
 * Loading also converts the older JamTracks.txt list and drops takes past their age limits.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed partial class RecordingSet
{
    private bool _isEnabled;
    private string _filename;
    /// <summary>
    /// True during Load and ClearRecordings so the list callbacks skip per-item notices; both
    /// methods raise _changed once at the end instead.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Set by every change that needs saving; DetachSettings saves the set when this is true.
    /// </summary>
    private bool _isDirty;
    private RecordingSettings _settings;
    private string _recordingFolder;
    private string _recordingFileNameFormat;
    private int _counter;
    private bool _enableAutoRecord;
    private Action<int, RecentFileEntry> _itemAdded;
    private Action<int, RecentFileEntry> _itemRemoved;
    private Action<int, int> _itemMoved;
    private Action<int, RecentFileEntry> _itemUpdated;
    private Action _currentChanged;
    private Action _changed;
    /// <summary>
    /// Whether the name format contains {CN}; set when a recording starts and read again when it
    /// stops to decide whether the counter moves on.
    /// </summary>
    private bool _useCountFilter;
    /// <summary>
    /// The entry for the take in progress, built when recording starts and cleared by the stop
    /// handler on every path.
    /// </summary>
    private RecentFileEntry _pendingRecording;

    /// <summary>
    /// Sets, so duplicate ports collapse and IsDefault can compare them without regard to order.
    /// </summary>
    private HashSet<string> _autoRecordPorts = [];
    private HashSet<string> _recordPorts = [];

    /// <summary>
    /// KeepInstance makes parsing fill this existing list, so the callbacks hooked in the
    /// constructor stay attached after Load.
    /// </summary>
    [Json("recordings", KeepInstance = true)]
    private ObservableList<RecentFileEntry> _recordings = new ObservableList<RecentFileEntry>();

    public RecordingSet()
    {
        SetRecordingFolder(Path.Combine(AppEnvironment.GetDocumentsFolder(), "RecordingSet"));
        RecordingFileNameFormat = "Cantabile_{RecordingSetName}_{CN}";
        Counter = 1;
        // Hooking the list's callbacks ties each added entry to this set and forwards changes to
        // subscribers.
        _recordings.onItemRemoved = _recordings_OnItemRemoved;
        _recordings.onItemAdded = _recordings_OnItemAdded;
        _recordings.onItemMoved = _recordings_OnItemMoved;
    }

    public bool IsEnabled() => _isEnabled;

    internal void SetEnabled(bool value)
    {
        _isEnabled = value;
    }

    // Underlying file name
    public string GetFilePath() => _filename;

    internal void SetFilePath(string value)
    {
        _filename = value;
    }

    /// <summary>
    /// A set made in this session and never saved has no file yet.
    /// </summary>
    public bool IsNewUntitled() => _filename == null;

    public string GetFileStem() => Path.GetFileNameWithoutExtension(_filename);

    // Save
    public void Save(string filename)
    {
        // Is this a temp default document being deleted?
        if (filename == null && IsDefault())
        {
            // Any failure to delete the file is ignored, and nothing is written.
            try
            {
                File.Delete(_filename);
            }
            catch
            {
            }


            return;
        }

        // Normal save
        var path = filename ?? _filename;
        // Each entry gets its name from the target path before writing; Load applies
        // SetPathFromName with the file it read, the matching step back.
        EnumerableExtensions2.ForEachItem(_recordings, x => x.SetNameFromPath(path));
        Json.WriteFileAtomic(path, this);
        // Only a save under a new name adopts that name, and the host is notified only when this
        // set is the active one.
        if (filename != null)
        {
            _filename = filename;
            if (AppHost.GetInstance().GetActiveRecordingSet() == this)
                AppHost.GetInstance().NotifyRecordingSetChanged();
        }
    }

    public void Load(string filename)
    {
        // The name as passed is kept apart from _filename, which the migration below may change;
        // comparing the two afterwards shows whether a migration happened.
        var tmp = new { Filename = filename };
        _filename = tmp.Filename;
        _loading = true;

        // An old JamTracks.txt holds only the list of takes; the set gets the file's folder, the
        // default name format and a new name in the same folder, so Takes/JamTracks.txt becomes
        // Takes/JamTracks.json.
        if (Path.GetFileName(_filename) == "JamTracks.txt")
        {
            Json.ParseFileInto(tmp.Filename, _recordings);

            SetRecordingFolder(Path.GetDirectoryName(_filename));
            RecordingFileNameFormat = "Cantabile_{RecordingSetName}_{CN}";
            _filename = Path.Combine(GetRecordingFolder(), "JamTracks.json");
        }
        else
        {
            Json.ParseFileInto(tmp.Filename, this);
        }

        // Entry paths are restored against the file actually read, which for a migration is the
        // .txt in the same folder.
        EnumerableExtensions2.ForEachItem(_recordings, x => x.SetPathFromName(tmp.Filename));
        // Runs while _loading is still true, so entries purged here are not reported one by one.
        PurgeExpiredRecordings();
        _loading = false;

        // If the file was migrated during the load, save it
        if (_filename != tmp.Filename)
        {
            // Targets the new .json name; the old .txt file is left in place.
            Save(null);
        }

        _changed?.Invoke();
    }

    private void PurgeExpiredRecordings()
    {
        // Limits come from the host's global recording settings, not from the attached _settings;
        // a limit of zero or less turns that purge off.
        var settings = AppHost.GetInstance().GetRecordingSettings();

        if (settings.MaximumPinnedAge > 0)
        {
            // Remove pinned entries over age limit
            foreach (var p in _recordings.Where(x => x.Pinned).ToList())
            {
                // With MaximumPinnedAge 30, a pinned take 31 days old is removed and one 29 days
                // old is kept.
                if (DateTime.Now.Subtract(p.TimeStamp) > TimeSpan.FromDays(settings.MaximumPinnedAge))
                {
                    _recordings.Remove(p);
                }
            }
        }

        if (settings.MaximumUnpinnedAge > 0)
        {
            // Remove unpinned entries over age limit
            foreach (var p in _recordings.Where(x => !x.Pinned).ToList())
            {
                if (DateTime.Now.Subtract(p.TimeStamp) > TimeSpan.FromDays(settings.MaximumUnpinnedAge))
                {
                    DeleteRecording(p);
                }
            }
        }
    }

    public void MarkDirty()
    {
        _isDirty = true;
    }

    /// <summary>
    /// Pushes this set's output folder, ports and auto-record flag into the shared settings and
    /// subscribes to their three events; DetachSettings removes the same three handlers, so each
    /// attach needs a matching detach.
    /// </summary>
    public void AttachSettings(RecordingSettings settings)
    {
        _settings = settings;
        _settings.SetOutputPath(GetEffectiveFolder());
        _settings.SetRecordPorts(RecordPorts.ToArray());
        _settings.SetAutoRecordPorts(AutoRecordPorts);
        _settings.SetAutoRecordArmed(EnableAutoRecord);
        _settings.RecordingStarted.AddAction(OnRecordingCommit, 0);
        _settings.RecordingStopped.AddHandler(OnRecordingFinished, 0);
        _settings.FlushStagedRecordingItem.AddAction(OnFlushStagedRecordingItem, 0);
    }

    /// <summary>
    /// Expects AttachSettings to have been called first; it stops any recording in progress, clears
    /// the output path and unhooks the handlers, then saves the set if it changed.
    /// </summary>
    public void DetachSettings()
    {
        _settings?.StopIfRecording();
        _settings.SetOutputPath(null);
        _settings.RecordingStarted.RemoveAction(OnRecordingCommit);
        _settings.RecordingStopped.RemoveHandler(OnRecordingFinished);
        _settings.FlushStagedRecordingItem.RemoveAction(OnFlushStagedRecordingItem);
        _settings = null;

        if (_isDirty)
        {
            Save(null);
        }
    }

    /// <summary>
    /// A set counts as default only when it is enabled, has counter 1 and no takes, and matches the
    /// host's default set in folder, name format, auto-record flag and both port sets; Save(null)
    /// deletes such a set's file instead of writing it.
    /// </summary>
    public bool IsDefault()
    {
        if (!IsEnabled()) return false;
        if (Counter != 1) return false;
        if (_recordings.Count > 0) return false;
        var defSet = AppHost.GetInstance().DefaultRecordingSet;
        if (GetRecordingFolder() != defSet.GetRecordingFolder()) return false;
        if (RecordingFileNameFormat != defSet.RecordingFileNameFormat) return false;
        if (EnableAutoRecord != false) return false;
        if (!Compares(_recordPorts, defSet._recordPorts)) return false;
        if (!Compares(_autoRecordPorts, defSet._autoRecordPorts)) return false;
        return true;
    }
    
    /// <summary>
    /// Set equality by count and membership, so {A, B} equals {B, A}.
    /// </summary>
    static bool Compares(HashSet<string> a, HashSet<string> b)
    {
        if (a.Count != b.Count) return false;
        foreach (var item in a)
        {
            if (!b.Contains(item)) return false;
        }
        return true;
    }

    void OnFlushStagedRecordingItem()
    {
        // Copies the choices made in the settings back into this set so they are saved with it.
        RecordPorts = _settings.GetRecordPorts().ToArray();
        AutoRecordPorts = _settings.GetAutoRecordPorts().ToArray();
        EnableAutoRecord = _settings.IsAutoRecordArmed();

        // Mark us as dirty so it gets saved
        MarkDirty();
    }

    public string GetEffectiveFolder()
    {
        // An empty folder setting means new takes go in the folder of the set's own file.
        if (string.IsNullOrEmpty(GetRecordingFolder()))
            return Path.GetDirectoryName(_filename);
        else
            return GetRecordingFolder();
    }

    public string GetRecordingFolder() => _recordingFolder;

    public void SetRecordingFolder(string value)
    {
        _recordingFolder = value;
    }

    [Json("recordingFolder")]
    private string StoredRecordingFolder
    {
        // Stored in JSON relative to the data root and expanded again when read.
        get => DataDirectory.ToRootRelativePath(GetRecordingFolder());
        set => SetRecordingFolder(DataDirectory.ExpandRootToken(value));
    }

    [Json("recordingFilename")]
    public string RecordingFileNameFormat
    {
        get => _recordingFileNameFormat;
        set => _recordingFileNameFormat = value;
    }

    [Json("counter")]
    public int Counter
    {
        get => _counter;
        set => _counter = value;
    }

    [Json("enableAutoRecord")]
    public bool EnableAutoRecord
    {
        get => _enableAutoRecord;
        set => _enableAutoRecord = value;
    }

    [Json("autoRecordPorts")]
    public string[] AutoRecordPorts
    {
        // Each read returns a new array, so changing it doesn't change the set; each write
        // replaces the whole set, dropping duplicates.
        get => [.. _autoRecordPorts];

        set => _autoRecordPorts = [.. value];
    }

    [Json("recordPorts")]
    public string[] RecordPorts
    {
        get => [.. _recordPorts];

        set => _recordPorts = [.. value];
    }

    public ObservableList<RecentFileEntry> GetRecordings() => _recordings;

    /// <summary>
    /// The take's file name from the name format: {RecordingSetName} is this set's file name,
    /// {CN} the counter. usesCount tells whether the counter appears, so that the caller can move
    /// it past names already taken.
    /// </summary>
    string FormatFilename(out bool usesCount)
    {
        // With format "Take_{RecordingSetName}_{CN}", set file Gigs.json and counter 7, the result
        // is "Take_Gigs_7" and usesCount is true; a set without a file puts an empty string in
        // place of its name.
        string format = RecordingFileNameFormat ?? string.Empty;
        usesCount = format.Contains("{CN}");
        return format.Replace("{RecordingSetName}", GetFileStem() ?? string.Empty).Replace("{CN}", Counter.ToString());
    }

    void OnRecordingCommit()
    {
        // Make sure there's no existing file by adding a unique identifier to the name
        string filename;
        string fullpath;
        // When the format uses {CN}, the counter rises until no .json, .wav or .mp3 file has the
        // chosen base name: if Take_Gigs_7.wav exists, the counter goes to 8 and the name is tried
        // again. Without {CN} the first name is taken even if files exist.
        while (true)
        {
            filename = FormatFilename(out _useCountFilter);
            fullpath = Path.Combine(GetEffectiveFolder(), filename);

            // Make sure path exists
            var dir = Path.GetDirectoryName(fullpath);
            try
            {
                // A failure here is only logged and the loop goes on; OnRecordingFinished tries to
                // create the folder again before opening the file.
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
            }
            catch (Exception ex)
            {
                AppLogger.LogError("Failed to create recording subdirectory: " + dir, ex);
            }

            // Check if target already exists
            if (!_useCountFilter || !(File.Exists(fullpath + ".json") || File.Exists(fullpath + ".wav") || File.Exists(fullpath + ".mp3")))
                break;

            Counter++;
        }

        var item = new RecentFileEntry();
        item.SetFullPath(fullpath);
        item.TimeStamp = DateTime.UtcNow;
        // New takes start pinned or not according to the host's global recording settings.
        item.Pinned = AppHost.GetInstance().GetRecordingSettings().PinNewRecordings;
        // Not yet in the list; OnRecordingFinished adds it only if the take is long enough and its
        // file can be used.
        _pendingRecording = item;
    }

    void OnRecordingFinished(Recorder2 recorder)
    {
        try
        {
            if (_pendingRecording == null)
                return;

            _pendingRecording.Length = (float)recorder.GetDurationSeconds();
            // A take shorter than the minimum is not kept: recorder.Begin() is called instead of
            // Open, the finally block drops the entry, and the counter stays put.
            if (_pendingRecording.Length < _settings.MinimumRecordingLength)
            {
                recorder.Begin();
                return;
            }

            // Make sure path exists
            var dir = Path.GetDirectoryName(_pendingRecording.GetFullPath());
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            recorder.Open(_pendingRecording.GetFullPath());

            var problem = recorder.GetDescription();
            if (!string.IsNullOrEmpty(problem))
            {
                AppLogger.LogErrorMessage("Recording completed with problems: " + problem, Array.Empty<object>());
                AppHost.GetInstance().ErrorReported(string.Format(Localizer.Translate("{0}", null), problem));
                // With a reported problem the take is still kept if either the source file or the
                // output file exists; only when neither exists is it dropped.
                if (!FileIsOK(recorder.GetSourceName()) && !FileIsOK(recorder.GetFileName()))
                    return;
            }

            // The counter moves past the used number only for a kept take, so the number of a
            // dropped take is used again next time.
            if (_useCountFilter)
                Counter++;

            // Newest first; the insert runs OnItemAdded, which ties the entry to this set and
            // notifies subscribers.
            _recordings.Insert(0, _pendingRecording);
            MarkDirty();
            // The list now holds at least one take, so IsDefault is false and this writes the file
            // rather than deleting it.
            Save(null);
        }
        catch (Exception ex)
        {
            AppLogger.LogError("RecordingItemException", ex);

            // Tidy up
            try
            {
                // Calls Begin on the recorder if it is still recording, and logs any further error
                // separately so the original error is still reported.
                if (recorder.GetState() == RecorderState.Recording)
                {
                    recorder.Begin();
                }
            }
            catch (Exception ex2)
            {
                AppLogger.LogError("RecordingItemExceptionXX", ex2);
            }

            AppHost.GetInstance().ErrorReported(string.Format(Localizer.Translate("{0}", null), ex.Message));
        }
        finally
        {
            // Runs on every path, including the early returns, so a stale entry is never carried
            // into the next recording.
            _pendingRecording = null;
        }
    }

    static bool FileIsOK(string filename)
    {
        return !string.IsNullOrEmpty(filename) && File.Exists(filename);        
    }

    /// <summary>
    /// Combines the handler into the field with compare-exchange, retrying whenever another thread
    /// replaced the delegate between the read and the write, so concurrent subscriptions are not
    /// lost.
    /// </summary>
    static void AddHandler<T>(ref T field, T handler) where T : Delegate
    {
        T current = field;
        T previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref field, (T)Delegate.Combine(previous, handler), previous);
        } while (!ReferenceEquals(current, previous));
    }

    static void RemoveHandler<T>(ref T field, T handler) where T : Delegate
    {
        T current = field;
        T previous;
        do
        {
            previous = current;
            current = Interlocked.CompareExchange(ref field, (T)Delegate.Remove(previous, handler), previous);
        } while (!ReferenceEquals(current, previous));
    }

    public void SubscribeItemAdded(Action<int, RecentFileEntry> value)
    {
        AddHandler(ref _itemAdded, value);
    }
    public void UnsubscribeItemAdded(Action<int, RecentFileEntry> value)
    {
        RemoveHandler(ref _itemAdded, value);
    }

    public void SubscribeItemRemoved(Action<int, RecentFileEntry> value)
    {
        AddHandler(ref _itemRemoved, value);
    }
    public void UnsubscribeItemRemoved(Action<int, RecentFileEntry> value)
    {
        RemoveHandler(ref _itemRemoved, value);
    }

    public void SubscribeItemMoved(Action<int, int> value)
    {
        AddHandler(ref _itemMoved, value);
    }
    public void UnsubscribeItemMoved(Action<int, int> value)
    {
        RemoveHandler(ref _itemMoved, value);
    }

    public void SubscribeItemUpdated(Action<int, RecentFileEntry> value)
    {
        AddHandler(ref _itemUpdated, value);
    }
    public void UnsubscribeItemUpdated(Action<int, RecentFileEntry> value)
    {
        RemoveHandler(ref _itemUpdated, value);
    }

    public void SubscribeCurrentChanged(Action value)
    {
        AddHandler(ref _currentChanged, value);
    }
    public void UnsubscribeCurrentChanged(Action value)
    {
        RemoveHandler(ref _currentChanged, value);
    }

    public void SubscribeChanged(Action value)
    {
        AddHandler(ref _changed, value);
    }
    public void UnsubscribeChanged(Action value)
    {
        RemoveHandler(ref _changed, value);
    }

    void ItemMetaDataChanged_Invoke(int index, RecentFileEntry item)
    {
        _itemUpdated?.Invoke(index, item);
    }

    public RecentFileEntry FindRecording(string name)
    {
        var fullpath = Path.Combine(GetRecordingFolder(), name);
        // The name is resolved against GetRecordingFolder and compared with each entry's full path
        // ignoring case; the first match wins, or null if none.
        return _recordings.FirstOrDefault(o => string.Compare(o.GetFullPath(), fullpath, true) == 0);
    }

    public void DeleteRecording(RecentFileEntry item)
    {
        // Delete the file
        try
        {
            // Both files are deleted on a best-effort basis: errors are ignored, and the entry
            // leaves the list and the set is marked dirty either way.
            if (item.FindFallbackFile() != null)
            {
                File.Delete(item.FindFallbackFile());
            }
        }
        catch
        {
        }

        try
        {
            if (item.FindPrimaryFile() != null)
            {
                File.Delete(item.FindPrimaryFile());
            }
        }
        catch
        {
        }

        // Remove
        _recordings.Remove(item);
        MarkDirty();
    }

    public void ClearRecordings()
    {
        // OnItemRemoved still unlinks each entry from this set, but subscribers get a single
        // _changed call instead of one notice per entry.
        _loading = true;
        _recordings.Clear();
        _loading = false;
        _changed?.Invoke();
        MarkDirty();
    }

    public void MoveRecording(int oldIndex, int newIndex)
    {
        // Raises OnItemMoved, which notifies subscribers even while loading.
        _recordings.Move(oldIndex, newIndex);
        MarkDirty();
    }

    string MakeUniqueFilename(string filename, string altname)
    {
        return Path.Combine(Path.GetDirectoryName(filename), altname + Path.GetExtension(filename));
    }

    public void RenameRecording(RecentFileEntry item, string newName)
    {
        if (item.GetDisplayPath() == newName)
            return;


        // The new name is taken relative to the effective folder; the primary file is always
        // renamed with .mp3, while the fallback file keeps its own extension, so renaming to Solo
        // turns take.wav into Solo.wav.
        var basename = Path.Combine(GetEffectiveFolder(), newName);

        if (item.FindPrimaryFile() != null)
        {
            var primaryPath = basename + ".mp3";
            if (File.Exists(item.FindPrimaryFile()))
            {
                File.Move(item.FindPrimaryFile(), primaryPath);
            }
        }

        if (item.FindFallbackFile() != null)
        {
            var audiopath = Path.GetExtension(item.FindFallbackFile());
            var wavPath = basename + audiopath;
            if (File.Exists(item.FindFallbackFile()))
            {
                File.Move(item.FindFallbackFile(), wavPath);
            }
        }

        // The full path is stored without an extension, like the paths built in OnRecordingCommit.
        item.SetFullPath(basename);
        
        ItemMetaDataChanged_Invoke(_recordings.IndexOf(item), item);
        
        MarkDirty();
    }

    public void SetPinned(RecentFileEntry item, bool pin)
    {
        // An unchanged state is a no-op, so no update is sent and the set is not marked dirty.
        if (item.Pinned == pin)
            return;

        item.Pinned = pin;
        ItemMetaDataChanged_Invoke(_recordings.IndexOf(item), item);
        MarkDirty();
    }

    public RecentFileEntry GetPendingRecording() => _pendingRecording;

    public void SetPendingRecording(RecentFileEntry item)
    {
        _pendingRecording = item;
        // Unlike the assignments in the recording handlers, this setter tells subscribers that the
        // current entry changed.
        _currentChanged?.Invoke();
    }

    void _recordings_OnItemRemoved(int idx, RecentFileEntry item)
    {
        if (!_loading)
            _itemRemoved?.Invoke(idx, item);
        // The entry is unlinked from this set after subscribers have been told, so they still see
        // it linked.
        item.SetFolder(null);
    }

    void _recordings_OnItemAdded(int idx, RecentFileEntry item)
    {
        // The link is set before subscribers are told, so they see the entry already tied to this
        // set.
        item.SetFolder(this);
        if (!_loading)
            _itemAdded?.Invoke(idx, item);
    }

    void _recordings_OnItemMoved(int oldIndex, int newIndex)
    {
        _itemMoved?.Invoke(oldIndex, newIndex);
    }
}
