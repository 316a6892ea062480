using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile;

public sealed partial class Playlist : IJsonLoading, IJsonLoaded
{
    /// <summary>
    /// Holds the path only while a save or load is in progress, so code reached from serialization
    /// can see which file is being written or read; it is null at all other times.
    /// </summary>
    string _setListFilePath;
    string _filePath;

    /// <summary>
    /// Serialized as "Preload", so a loaded set list restores whether its songs should be
    /// preloaded.
    /// </summary>
    [Json("Preload")]
    bool _enabled = false;

    bool _modified;
    public Func<LoadTarget, SongPerformance, string, bool> TrackChangeFilter;
    bool _changingTrack;
    SongPerformance _currentTrack;
    SongPerformance _pendingTrack;
    UndoManager<Playlist> _undos;
    bool _deserializing;

    public PrioritizedEvent DirtyChanged = new PrioritizedEvent();
    public PrioritizedEvent ActiveChanged = new PrioritizedEvent();
    public PrioritizedEvent2<int, ColoredItem> AddedItems = new PrioritizedEvent2<int, ColoredItem>();
    public PrioritizedEvent2<int, ColoredItem> RemovedItems = new PrioritizedEvent2<int, ColoredItem>();
    public PrioritizedEvent2<int, int> MovedIndices = new PrioritizedEvent2<int, int>();
    public PrioritizedEvent2<int, ColoredItem> ChangedItems = new PrioritizedEvent2<int, ColoredItem>();
    public PrioritizedEvent OrderChanged = new PrioritizedEvent();
    public PrioritizedEvent2<int, ColoredItem> ReorderedItems = new PrioritizedEvent2<int, ColoredItem>();
    public PrioritizedEvent ItemsRefreshed = new PrioritizedEvent();
    public PrioritizedEvent ListChanged = new PrioritizedEvent();

    /// <summary>
    /// KeepInstance makes the loader fill this existing list, so the handlers wired up in the
    /// constructor keep working after a load.
    /// </summary>
    [Json("songs", KeepInstance = true)]
    ObservableList<ColoredItem> _all = new ObservableList<ColoredItem>();
    /// <summary>
    /// Cache of just the songs in _all, in order, with headings left out; rebuilt whenever the
    /// order changes and after a load, and used for all navigation.
    /// </summary>
    List<SongPerformance> _songs = new List<SongPerformance>();

    // Constructor
    public Playlist()
    {
        _all.onItemAdded = onItemAdded;
        _all.onItemRemoving = onItemRemoving;
        _all.onItemRemoved = onItemRemoved;
        _all.onItemMoved = onItemMoved;
        _all.onOrderChanged += onOrderChanged;

        _undos = new UndoManager<Playlist>(this);
        // Any change made through the undo manager marks the set list as modified.
        _undos.ChangedModified.AddAction(HandleAutoModified, 0);
    }

    // For the JsonKit serializer, give us a chance to get into the correct
    // state before deserialization.
    void IJsonLoading.OnJsonLoading(IJsonReader r)
    {
        // Cleared again in OnJsonLoaded, so the flag covers exactly the time the reader is filling
        // this object.
        _deserializing = true;
    }

    internal string GetCurrentFilePath()
    {
        return _setListFilePath;
    }

    /// <summary>
    /// Attaches every item to one shared channel session. If attaching fails, items are validated
    /// before the error is passed on; a cancel or any other failure detaches everything and
    /// switches preloading off.
    /// </summary>
    public void PreloadAll()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.Preloading))
            return;

        using (BusyIndicator.BeginBusy())
        {
            try
            {
                var session = new ChannelTracker(AppHost.GetInstance());
                try
                {
                    EnumerableExtensions2.ForEachItem(_all, x => x.OnAttached(session));
                }
                catch
                {
                    EnumerableExtensions2.ForEachItem(_all, x => x.OnValidate());
                    throw;
                }
                // Reached only when every item attached without an exception.
                session.Complete();
            }
            catch (OperationCanceledException)
            {
                EnumerableExtensions2.ForEachItem(_all, x => x.OnDetached());
                _enabled = false;
            }
            catch (Exception ex)
            {
                // Logs and reports the error instead of throwing, so callers such as
                // SetPreloadEnabled finish normally.
                AppLogger.LogError(StringDecoder.GetString(1409923143) + GetSourcePath() + StringDecoder.GetString(1410061592), ex);
                EnumerableExtensions2.ForEachItem(_all, x => x.OnDetached());
                AppHost.GetInstance().ErrorReported.Invoke(string.Format(StringDecoder.GetString(1409923179), ex.Message));
                _enabled = false;
            }
        }
    }

    /// <summary>
    /// Does nothing when the preloading feature is unavailable, the same as PreloadAll.
    /// </summary>
    public void UnloadAll()
    {
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.Preloading))
            return;

        using (BusyIndicator.BeginBusy())
        {
            EnumerableExtensions2.ForEachItem(_all, x => x.OnValidate());
        }
    }

    public bool IsPreloadEnabled()
    {
        return _enabled;
    }

    public void SetPreloadEnabled(bool value)
    {
        // Returning early on no change keeps the list from being marked dirty and from preloading
        // again needlessly.
        if (_enabled == value)
            return;
        _enabled = value;
        SetDirty(true);
        if (_enabled)
            PreloadAll();
        else
            UnloadAll();

        ActiveChanged.Invoke();
    }

    // Save and load to file
    public void SaveToFile(string path, bool clearModified)
    {
        _setListFilePath = path;
        // The write is atomic, so a failure part way through leaves the existing file in place.
        Json.WriteFileAtomic(path, this, JsonOptions.AutoSavePreviousVersion, null);
        // Passing false saves a copy without clearing the modified state.
        if (clearModified)
            SetDirty(false);
        _setListFilePath = null;

        AppHost.GetInstance().NotifyPathChanged(path);
    }

    public void LoadFromFile(string path)
    {
        // The current path is set before parsing so items can see the file being loaded.
        _setListFilePath = path;
        Json.ParseFileInto(path, this, JsonOptions.None);
        // Undo steps refer to the previous contents, so the history is discarded once a new file
        // has been read in.
        _undos.Clear();
        _undos.Clear();

        _setListFilePath = null;

        // Clears the modified state that the load itself may have set.
        SetDirty(false);
    }

    public bool GetDirty()
    {
        return _modified;
    }

    public void SetDirty(bool modified)
    {
        if (_modified != modified)
        {
            _modified = modified;
            DirtyChanged.Invoke();
        }
    }

    internal void RaiseItemsRefreshed()
    {
        ItemsRefreshed.Invoke();
    }

    void UpdateSongsList()
    {
        _songs = _all.OfType<SongPerformance>().ToList();
    }

    void onItemAdded(int index, ColoredItem song)
    {
        song.SetOwner(this);
        UpdateSongsList();
        AddedItems.Raise(index, song);
        ListChanged.Invoke();
    }

    void onItemRemoving(int index, ColoredItem song)
    {
    }

    /// <summary>
    /// A removed song lets go of its loaded song and its owner.
    /// </summary>
    void onItemRemoved(int index, ColoredItem song)
    {
        song.OnDetached();
        song.SetOwner(null);
        UpdateSongsList();
        RemovedItems.Raise(index, song);
        ListChanged.Invoke();
    }

    void onItemMoved(int from, int to)
    {
        UpdateSongsList();
        MovedIndices.Raise(from, to);
        ListChanged.Invoke();
    }

    void onOrderChanged()
    {
        UpdateSongsList();
        OrderChanged.Invoke();
        ListChanged.Invoke();
    }

    public string GetSourcePath()
    {
        return _filePath;
    }

    public void SetSourcePath(string path)
    {
        _filePath = path;
    }

    public string GetDisplayName()
    {
        if (GetSourcePath() == null)
            return StringDecoder.GetString(1409923283);
        return Path.GetFileNameWithoutExtension(GetSourcePath());
    }

    public ObservableList<ColoredItem> GetSongs()
    {
        return _all;
    }

    public UndoManager<Playlist> GetCommandHistory()
    {
        return _undos;
    }

    /// <summary>
    /// A negative index appends the item at the end.
    /// </summary>
    public void InsertSong(int index, ColoredItem item)
    {
        if (index < 0)
            index = _all.Count;
        _undos.Execute(new InsertItemAction(index, item));
    }

    public void RemoveSong(ColoredItem item)
    {
        RemoveSong(_all.IndexOf(item));
    }

    /// <summary>
    /// The index must be valid; _all[index] throws otherwise. RemoveSong(item) with an item not in
    /// the list passes -1 here.
    /// </summary>
    public void RemoveSong(int index)
    {
        _undos.Execute(new ListInsertUndoable(index, _all[index]));
    }

    public void ApplySongAction(ColoredItem item, Action action)
    {
        var edit = new JsonSnapshotEdit(item, action);
        _undos.Execute(edit);
    }

    public void MoveSong(int from, int to)
    {
        _undos.Execute(new UndoMoveEntry(from, to));
    }

    public void SetTrackPosition(SongPerformance track, int position)
    {
        _undos.Execute(new SelectionChange(track, position));
    }

    public void SetSongColor(ColoredItem item, BasicColor color)
    {
        _undos.Execute(new ChangeColorCommand(item, color));
    }

    /// <summary>
    /// Splits _all into groups, one for each heading plus the items after it. Items before the
    /// first heading go into a leading group with StartIndex -1, so that in every group the items
    /// to sort begin at StartIndex + 1. For [song, song, title, song] the result is {-1,3} and
    /// {2,2}.
    /// </summary>
    public RangeGroupList BuildRangeGroups()
    {
        var groups = new RangeGroupList();
        if (_all.Count > 0 && !(_all[0] is TitleModel))
        {
            groups.Add(new GroupRange() { StartIndex = -1, Count = 1 });
        }

        for (int i = 0; i < _all.Count; i++)
        {
            if (_all[i] is TitleModel)
            {
                groups.Add(new GroupRange() { StartIndex = i, Count = 1 });
            }
            else
            {
                // Safe here because either the leading group exists or _all[0] is a heading, so
                // the list of groups is never empty at this point.
                groups[groups.Count - 1].Count++;
            }
        }
        return groups;
    }

    /// <summary>
    /// Sorts only the groups that contain the given indices, and never moves an item out of its
    /// group or past a heading. The new order is applied as one undoable step.
    /// </summary>
    public void SortSongs(IEnumerable<int> indices, IComparer<ColoredItem> comparer)
    {
        var groups = BuildRangeGroups();
        // Distinct stops a group from being sorted twice when several indices fall inside it. An
        // index outside every group gives -1, and groups[-1] then throws.
        var groupIndices = indices.Select(x => groups.FindGroupIndex(x)).Distinct();
        var items = _all.ToList();
        foreach (int groupIndex in groupIndices)
        {
            var group = groups[groupIndex];
            // Leaves out the heading slot: Count - 1 items starting at StartIndex + 1.
            items.Sort(group.StartIndex + 1, group.Count - 1, comparer);
        }
        _undos.Execute(new ColumnOrderChange(items));
    }

    void IJsonLoaded.OnJsonLoaded(IJsonReader r)
    {
        UpdateSongsList();
        // Preloading is switched off while each item is reset and restored afterwards, so the
        // reset does not trigger preloading.
        bool preload = _enabled;
        _enabled = false;
        EnumerableExtensions2.ForEachItem(_all, x => x.OnReset());
        _enabled = preload;
        _deserializing = false;
        SetDirty(false);
    }

    public string GetSourceBasePath()
    {
        if (string.IsNullOrEmpty(GetSourcePath()))
            return Localizer.Translate(StringDecoder.GetString(1410047740), null);

        string path = PathUtil.GetRelativePath(AppHost.GetInstance().GetDocumentFolder(), GetSourcePath());
        // Removes the extension but keeps the folder part, and uses forward slashes so the text is
        // the same on every platform; for example "Sets\Live.json" becomes "Sets/Live".
        path = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path));
        path = path.Replace('\\', '/');
        return path;
    }

    void HandleAutoModified()
    {
        SetDirty(true);
    }

    public sealed class GroupRange
    {
        public int StartIndex;
        public int Count;
    }

    public sealed class RangeGroupList : List<GroupRange>
    {
        /// <summary>
        /// Returns the group whose range includes the index, or -1. The leading group at -1 also
        /// covers index -1.
        /// </summary>
        public int FindGroupIndex(int index)
        {
            for (int i = 0; i < Count; i++)
            {
                var group = this[i];
                if (index >= group.StartIndex && index < group.StartIndex + group.Count)
                    return i;
            }
            return -1;
        }
    }
}
