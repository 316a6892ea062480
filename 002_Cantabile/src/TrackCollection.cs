/*
 * Owns a document's ordered list of racks (ConfigurableNode) and the slots (BindingSlot) inside
 * them, and keeps them consistent. ObservableList hooks assign ids before a rack is added, attach
 * the rack and apply the current run mode after it is added, and unload and detach it on removal.
 * Public edits run as command objects through the UndoManager from GetCommandQueue, so
 * SetCommandQueue must be called first. After loading, pending legacy bindings and slots are held
 * until MigrateLegacyData places them into racks. Listeners subscribe through Add/Remove pairs
 * that update delegate fields atomically.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cantabile;
using Cantabile.Racks;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class TrackCollection
{
    /// <summary>
    /// This text is translated once, at type initialization. GetOrCreateDefaultTrack finds the
    /// default rack by comparing names against it, so any rack with this exact name counts as the
    /// default.
    /// </summary>
    static string DefaultRackName = Localizer.Translate(StringDecoder.GetString(1410068073), null);

    /// <summary>
    /// Get the document's list of racks
    /// </summary>
    public ObservableList<ConfigurableNode> GetTracks()
    {
        return _racks;
    }

    /// <summary>
    /// Get the default rack, creating it if necessary
    /// </summary>
    public ConfigurableNode GetOrCreateDefaultTrack()
    {
        // The first rack whose name matches wins. A new rack is added directly to the list, not
        // through GetCommandQueue, but it still passes through the list hooks, which give it an
        // id, an owner and the run mode.
        var r = _racks.FirstOrDefault(x => x.GetName3() == DefaultRackName);
        if (r == null)
        {
            _racks.Add(r = new ConfigurableNode(DefaultRackName));
        }
        return r;
    }

    /// <summary>
    /// The next unique id to be assigned
    /// </summary>
    [Json("nextUniqueID")]
    public int NextUniqueId = 1;
    void DoModifyUid(ref int uid)
    {
        // The candidate id, the NextUniqueId counter and every id currently used by racks and
        // slots go to IndexAllocator.FindNextFreeIndex. It may rewrite both values by reference.
        // Rack and slot ids are checked together, so they share one id space.
        IndexAllocator.FindNextFreeIndex(ref uid, ref NextUniqueId, GetTrackSequence().Select(x => x.UniqueId).Concat(GetAllClips().Select(x => x.uniqueId)));
    }

    /// <summary>
    /// These hold legacy bindings and slots from loading until MigrateLegacyData places them and
    /// clears them. While either one is set, UpdateSessionBinding does nothing.
    /// </summary>
    IEnumerable<MidiBinding> _tempWireSources;
    IEnumerable<BindingSlot> _tempWireTargets;

    ObservableList<ConfigurableNode> _racks = new ObservableList<ConfigurableNode>();
    TickAllocator _extraData = new TickAllocator();

    Action<TrackCollection, int, ConfigurableNode> _itemAdded;
    Action<TrackCollection, int, ConfigurableNode> _itemRemoved;
    Action<TrackCollection, int, int> _itemMoved;
    Action<TrackCollection, ConfigurableNode, int, BindingSlot> _clipAdded;
    Action<TrackCollection, ConfigurableNode, int, BindingSlot> _clipRemoved;
    Action<TrackCollection, ConfigurableNode, int, int> _clipMoved;
    Action<int, bool> _channelStateChanged;

    // Constructor
    public TrackCollection()
    {
        // The hooks are installed before the default rack is added below, so that first rack also
        // gets an id, an owner and the run mode.
        _racks.onItemAdding = OnItemAdding;

        // Renumbering happens before the added notification, so listeners already see the final
        // flat slot positions.
        _racks.onItemAdded = (index, rack) =>
        {
            // Attach the rack to the document, and set the run mode
            rack.SetOwner(this);
            foreach (var p in rack.GetItems())
            {
                p.SetRunMode(_runMode);
            }

            // Notifications
            RenumberClips();
            _itemAdded?.Invoke(this, index, rack);
        };

        _racks.onItemRemoved = OnItemRemoved;
        _racks.onItemMoved = OnItemMoved;

        // Ensure there's always at least one rack
        _racks.Add(new ConfigurableNode(DefaultRackName));
    }

    void OnItemAdding(int index, ConfigurableNode rack)
    {
        // The rack's own id, and then each slot's id, go through DoModifyUid, which can rewrite
        // them against the ids already present.
        DoModifyUid(ref rack.UniqueId);
        foreach (var p in rack.GetItems())
        {
            DoModifyUid(ref p.uniqueId);
        }
    }

    void OnItemRemoved(int index, ConfigurableNode rack)
    {
        // Set all plugins in unloaded state
        foreach (var p in rack.GetItems())
        {
            // Slots are unloaded first. The rack is detached only after the removed notification,
            // so handlers still see it owned by this collection.
            p.SetRunMode(RunMode.Unloaded);
        }

        // Notifications
        _itemRemoved?.Invoke(this, index, rack);

        // Detach
        rack.SetOwner(null);
    }

    /// <summary>
    /// A rack move changes every later slot's flat position, so positions are recomputed after
    /// notifying.
    /// </summary>
    void OnItemMoved(int fromIndex, int toIndex)
    {
        // Notifications
        _itemMoved?.Invoke(this, fromIndex, toIndex);

        // Update rack indicies
        RenumberClips();
    }

    public void UpdateSessionBinding(bool value)
    {
        // While either pending list is set, the session is not marked modified. Both lists are
        // cleared at the end of MigrateLegacyData.
        if (_tempWireTargets != null || _tempWireSources != null)
            return;

        GetSession().MarkModified(value, ModifySource.BindingContext);
    }

    int m_syncTarget;

    public int GetDisplayIndex()
    {
        return m_syncTarget;
    }

    public void SetDisplayIndex(int value)
    {
        // The index is stamped onto every slot by RenumberClips, so slots are renumbered only when
        // the value actually changes.
        if (m_syncTarget != value)
        {
            m_syncTarget = value;
            RenumberClips();
        }
    }

    public void SetPendingLegacyItems(IEnumerable<MidiBinding> sources)
    {
        _tempWireSources = sources;
    }

    public IEnumerable<BindingSlot> GetAllClips()
    {
        return _racks.SelectMany(x => x.GetItems());
    }

    public void SetPendingItems(IEnumerable<BindingSlot> targets)
    {
        _tempWireTargets = targets;
    }

    public IEnumerable<ConfigurableNode> GetTrackSequence()
    {
        return _racks;
    }

    /// <summary>
    /// If value is empty, the list is left with no racks. GetOrCreateDefaultTrack creates the
    /// default rack again the next time it is needed.
    /// </summary>
    public void ReplaceTracks(IEnumerable<ConfigurableNode> value)
    {
        _racks.Clear();
        _racks.AddRange(value);
    }

    internal void Initialize()
    {
    }

    /// <summary>
    /// Only one source name, paired with one of two point names, is rewritten, and then both values
    /// change. On a false return, neither ref parameter is modified.
    /// </summary>
    internal static bool TryMigrateLegacyName(ref string from, ref string to)
    {
        if (from != StringDecoder.GetString(1410069293))
            return false;

        if (to == StringDecoder.GetString(1410068091))
            to = StringDecoder.GetString(1410068122);
        else if (to == StringDecoder.GetString(1410068107))
            to = StringDecoder.GetString(1410068142);
        else
            return false;

        from = StringDecoder.GetString(1410068161);
        return true;
    }

    internal void MigrateLegacyData()
    {
        // Sessions saved by a build below 4400 have the renames applied to both the source end and
        // the target end of each pending slot.
        if (GetSession().SavedByBuild < 4400)
        {
            if (_tempWireTargets != null)
            {
                foreach (var t in _tempWireTargets)
                {
                    var tt = t.GetSourceBindableId();
                    var tn = t.GetSourceBindingPointId();
                    if (TryMigrateLegacyName(ref tt, ref tn))
                    {
                        t.SetSourceBindableId(tt);
                        t.SetSourceBindingPointId(tn);
                    }

                    tt = t.GetTargetBindableId();
                    tn = t.GetTargetBindingPointId();
                    if (TryMigrateLegacyName(ref tt, ref tn))
                    {
                        t.SetTargetBindableId(tt);
                        t.SetTargetBindingPointId(tn);
                    }
                }
            }
        }

        // ToDictionary throws if two racks share a UniqueId, so ids must already be unique at this
        // point. The map is built once, before the default rack may be created below.
        var entityFromUid = _racks.ToDictionary(x => x.UniqueId, x => x);

        if (_tempWireSources != null)
        {
            foreach (var w in _tempWireSources)
            {
                // A binding whose group id matches no rack goes to the default rack, which is
                // created if it is missing. Legacy sources are turned into slots by CreateBinding,
                // while pending targets are added as they are.
                if (!entityFromUid.TryGetValue(w.GroupId, out var entity))
                    entity = GetOrCreateDefaultTrack();

                entity.AddItem(w.CreateBinding(entity));
            }
        }

        if (_tempWireTargets != null)
        {
            foreach (var w in _tempWireTargets)
            {
                if (!entityFromUid.TryGetValue(w.groupIdValue, out var entity))
                    entity = GetOrCreateDefaultTrack();

                entity.AddItem(w);
            }
        }

        // Clearing both lists makes a second call place nothing and lets UpdateSessionBinding
        // resume.
        _tempWireTargets = null;
        _tempWireSources = null;
    }

    public void RenumberClips()
    {
        // Positions run across racks in list order. For example, racks holding 2 and 3 slots give
        // positions 0 and 1, then 2, 3 and 4, each tagged with m_syncTarget.
        int next = 0;
        foreach (var wire in GetAllClips())
            wire.SetGroupPosition(m_syncTarget, next++);
    }

    // Get the changeset manager
    public UndoManager<RackDocument> GetCommandQueue()
    {
        return m_changeSetManager;
    }

    public void SetCommandQueue(UndoManager<RackDocument> value)
    {
        m_changeSetManager = value;
    }

    UndoManager<RackDocument> m_changeSetManager;

    public RackDocument GetSession()
    {
        return _deserializeSource;
    }

    internal void SetSession(RackDocument value)
    {
        _deserializeSource = value;
    }

    RackDocument _deserializeSource;

    RunMode _runMode;
    public RunMode GetRunMode() => _runMode;

    public void SetRunMode(RunMode runMode)
    {
        if (_runMode == runMode)
            return;

        // Under an offline render backend, a request to run becomes Suspended.
        if (runMode == RunMode.Running && AppHost.GetInstance().GetAudioDriver().GetDeviceType() == AudioBackendKind.OfflineRender)
            runMode = RunMode.Suspended;

        // Only transitions into or out of Unloaded pop or push StartAllClips as a foreground
        // operation. Changes between loaded modes leave it alone.
        if (_runMode != RunMode.Unloaded && runMode == RunMode.Unloaded)
        {
            AppHost.GetInstance().ForegroundTracker.PopForegroundOperation(StartAllClips);
        }
        else if (_runMode == RunMode.Unloaded && runMode != RunMode.Unloaded)
        {
            AppHost.GetInstance().ForegroundTracker.PushForegroundOperation(StartAllClips, 0);
        }

        _runMode = runMode;
        EnumerableExtensions2.ForEachItem(GetAllClips(), x => x.SetRunMode(runMode));
    }

    #region Plugin state on run state loaded
    public void StartAllClips()
    {
        foreach (var plugin in GetAllClips())
        {
            plugin.ReattachTypes();
        }
    }

    public void StartPlayingClips()
    {
        if (_runMode != RunMode.Running)
            return;

        // Matching slots are copied to a list first, so the set being iterated is fixed before any
        // ReattachTypes call.
        foreach (var plugin in GetAllClips().Where(x => x.IsConnected()).ToList())
        {
            plugin.ReattachTypes();
        }
    }

    public void StartClipsMatching(IAliasable alias)
    {
        if (_runMode == RunMode.Unloaded)
            return;

        foreach (var plugin in GetAllClips().Where(x => x.MatchesBindable(alias)).ToList())
        {
            plugin.ReattachTypes();
        }
    }
    #endregion

    #region Handlers
    /// <summary>
    /// This is a lock-free update. The code reads the field, builds the combined delegate and swaps
    /// it in only if the field still holds the value that was read. Otherwise it retries with the
    /// newer value, so concurrent subscribers are not lost. RemoveHandler follows the same loop.
    /// </summary>
    static void CombineHandler<T>(ref T field, T handler) where T : Delegate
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

    public void AddItemAddedHandler(Action<TrackCollection, int, ConfigurableNode> handler) => CombineHandler(ref _itemAdded, handler);
    public void RemoveItemAddedHandler(Action<TrackCollection, int, ConfigurableNode> handler) => RemoveHandler(ref _itemAdded, handler);
    public void AddItemRemovedHandler(Action<TrackCollection, int, ConfigurableNode> handler) => CombineHandler(ref _itemRemoved, handler);
    public void RemoveItemRemovedHandler(Action<TrackCollection, int, ConfigurableNode> handler) => RemoveHandler(ref _itemRemoved, handler);
    public void AddItemMovedHandler(Action<TrackCollection, int, int> handler) => CombineHandler(ref _itemMoved, handler);
    public void RemoveItemMovedHandler(Action<TrackCollection, int, int> handler) => RemoveHandler(ref _itemMoved, handler);
    public void AddClipAddedHandler(Action<TrackCollection, ConfigurableNode, int, BindingSlot> handler) => CombineHandler(ref _clipAdded, handler);
    public void RemoveClipAddedHandler(Action<TrackCollection, ConfigurableNode, int, BindingSlot> handler) => RemoveHandler(ref _clipAdded, handler);
    public void AddClipRemovedHandler(Action<TrackCollection, ConfigurableNode, int, BindingSlot> handler) => CombineHandler(ref _clipRemoved, handler);
    public void RemoveClipRemovedHandler(Action<TrackCollection, ConfigurableNode, int, BindingSlot> handler) => RemoveHandler(ref _clipRemoved, handler);
    public void AddClipMovedHandler(Action<TrackCollection, ConfigurableNode, int, int> handler) => CombineHandler(ref _clipMoved, handler);
    public void RemoveClipMovedHandler(Action<TrackCollection, ConfigurableNode, int, int> handler) => RemoveHandler(ref _clipMoved, handler);
    public void AddChannelStateHandler(Action<int, bool> handler) => CombineHandler(ref _channelStateChanged, handler);
    public void RemoveChannelStateHandler(Action<int, bool> handler) => RemoveHandler(ref _channelStateChanged, handler);

    internal void RaiseChannelStateChanged(int channel, bool state)
    {
        _channelStateChanged?.Invoke(channel, state);
    }
    #endregion

    #region Clip notifications
    internal void RecalculateClipId(ConfigurableNode rack, int index, BindingSlot p)
    {
        // The rack and index are not used here. Only the slot's id passes through DoModifyUid.
        DoModifyUid(ref p.uniqueId);
    }

    internal void OnClipAdded(ConfigurableNode rack, int index, BindingSlot p)
    {
        // The slot takes the collection's run mode before listeners hear of it. Renumbering runs
        // last.
        p.SetRunMode(_runMode);
        _clipAdded?.Invoke(this, rack, index, p);
        RenumberClips();
    }

    internal void OnClipRemoved(ConfigurableNode rack, int index, BindingSlot p)
    {
        // Listeners are notified while the slot is still loaded, and then it is unloaded.
        _clipRemoved?.Invoke(this, rack, index, p);
        p.SetRunMode(RunMode.Unloaded);
    }

    internal void OnClipMoved(ConfigurableNode rack, int fromIndex, int toIndex)
    {
        _clipMoved?.Invoke(this, rack, fromIndex, toIndex);
        RenumberClips();
    }
    #endregion

    #region Add/Remove/Move Racks

    public void InsertTrack(int index, ConfigurableNode rack)
    {
        // A negative index appends the rack at the end.
        if (index < 0)
            index = _racks.Count;
        GetCommandQueue().Execute(new InsertItemCommand(this, index, rack));
    }

    public void RemoveTrack(ConfigurableNode rack)
    {
        GetCommandQueue().Execute(new ListInsertUndo(rack));
    }

    public void MoveTrack(int fromIndex, int toIndex)
    {
        GetCommandQueue().Execute(new MoveCommand(this, fromIndex, toIndex));
    }

    public void RenameTrack(ConfigurableNode rack, string newName)
    {
        GetCommandQueue().Execute(new SetValueCommand(this, rack, newName));
    }
    #endregion

    #region Add Plugins


    public void InsertClip(ConfigurableNode rack, int index, BindingSlot p)
    {
        // A null rack means the default rack, and a negative index appends. Bindings are synced
        // only after the insert command has run.
        if (rack == null)
            rack = GetOrCreateDefaultTrack();

        if (index < 0)
            index = rack.GetItemCount();

        GetCommandQueue().Execute(new ItemObserver(rack, index, p));
        GetSession().SyncStateBindings(p);
    }


    public void RemoveClip(BindingSlot p)
    {
        // The slot must have an owner, because its position is looked up in that owner rack.
        GetCommandQueue().Execute(new UndoSetEntry(p.GetOwner(), p.GetOwner().IndexOfItem(p)));
    }


    public void MoveClip(ConfigurableNode rack, int fromIndex, int toIndex)
    {
        GetCommandQueue().Execute(new ValueSwapAction(rack, fromIndex, toIndex));
    }

    public void MoveClips(IEnumerable<BindingSlot> plugins, ConfigurableNode toRack, int toIndex)
    {
        if (toRack == null)
            return;

        if (toIndex < 0)
            toIndex = toRack.GetItemCount();

        var cleaned = plugins.ToList();

        if (cleaned.Count == 0)
            return;

        // Moving several slots is grouped into one translated undo step.
        if (cleaned.Count > 1)
            GetCommandQueue().BeginGroup(Localizer.Translate(StringDecoder.GetString(1410068182), null));

        foreach (var p in cleaned)
        {
            // If moving inside the rack and the source index is lower than the destination
            // index, bump it down by one after the remove operation
            if (toRack == p.GetOwner() && toRack.IndexOfItem(p) < toIndex)
                toIndex--;

            GetCommandQueue().Execute(new TransferCommand(p, toRack, toIndex));
            toIndex++;
        }

        if (cleaned.Count > 1)
            GetCommandQueue().EndGroup();
    }
    #endregion

    public void RemoveClipsByName(string name)
    {
        if (string.IsNullOrEmpty(name))
            return;

        // Matches are collected first, because each RemoveClip changes the rack lists that
        // GetAllClips enumerates.
        GetAllClips().Where(x => x.GetSourceBindableId() == name || x.GetTargetBindableId() == name).ToList().ForEach(x =>
        {
            RemoveClip(x);
        });
    }


    internal object FindClipMatches(string oldName, string newName)
    {
        // Every slot adds its rename changes to one list. Null means nothing matched. Otherwise
        // the list is returned as an object, meant to be passed back to ApplyClipMatches.
        var plugins = new List<BindingSlot.RenameChange>();
        foreach (var p in GetAllClips())
            p.RenameBindableIds(oldName, newName, plugins);

        if (plugins.Count == 0)
            return null;

        return plugins;
    }

    internal void ApplyClipMatches(object op)
    {
        if (op == null)
            return;

        // The argument must be a value returned by FindClipMatches. Each recorded change is
        // reverted through its own slot's UndoRename.
        foreach (var p in (List<BindingSlot.RenameChange>)op)
            p.slot.UndoRename(p);
    }

    public void RefreshClips()
    {
        foreach (var p in GetAllClips())
        {
            p.PushValue();
        }
    }

    internal TickAllocator GetExtraData()
    {
        return _extraData;
    }

}
