/*
 * Represents a named node that holds an ordered chain of BindingSlot items and its own settings:
 * name, expanded, enabled, slot colour and user notes. The constructor hooks callbacks into the
 * observable chain. Every add, remove or move is forwarded to the owning TrackCollection, and each
 * added or removed item has its owner set or cleared. Setting changes go through MarkDirty, which
 * first invokes the registered change handlers and then asks the owner to update its session
 * binding. Enabled, user notes and colour can be saved, loaded and merged as a NodeState, selected
 * by the flags 1, 2 and 4 that GetEntries lists.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cantabile;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed class ConfigurableNode : ISourceBundle, IObjectState<ConfigurableNode.NodeState>, IColored
{
    /// <summary>
    /// Multicast list of change handlers. AddChangedHandler and RemoveChangedHandler update it, and
    /// RaiseChanged invokes it.
    /// </summary>
    Action? _onNameOrEnabledChanged;

    [Json("name")]
    string? _name;

    [Json("expanded")]
    bool _expanded;

    [Json("slotColor")]
    BasicColor _slotColor;

    [Json("userNotes")]
    string _userNotes=null!;

    Action<bool>? _onSlotChainChanged;
    TrackCollection? _production;

    /// <summary>
    /// Serialized with KeepInstance, and built in the constructor with this node as its object. It
    /// is also returned as the node's ISequence, and its flag queries decide whether the setters
    /// ask for an immediate session update.
    /// </summary>
    [Json("stateManager", KeepInstance = true)]
    ObjectStateCache<NodeState> _stateManager;

    /// <summary>
    /// A unique identifier for a slot that is not the name
    /// </summary>
    [Json("uniqueID")]
    public int UniqueId;    // This is a field so it's easy to include in the JSON serialization

    /// <summary>
    /// Order here is the item order seen by the owner's OnClipAdded, OnClipRemoved and OnClipMoved
    /// callbacks.
    /// </summary>
    ObservableList<BindingSlot> _chain = new ObservableList<BindingSlot>();

    [Json("enabled")]
    bool _enabled = true;

    public ConfigurableNode()
    {
        // onItemAdding runs before the insert, so the owner can recalculate the clip id for the
        // slot's future index. With no owner this does nothing.
        _chain.onItemAdding = (index, item) =>
        {
            GetOwner()?.RecalculateClipId(this, index, item);
        };
        _chain.onItemAdded = OnItemAdded;
        _chain.onItemRemoved = OnItemRemoved;
        _chain.onItemMoved = OnItemMoved;
        _stateManager=new (this, 0, 7);
    }

    /// <summary>
    /// Chains to the parameterless constructor so the chain callbacks and the state cache are set
    /// up before the name is stored.
    /// </summary>
    public ConfigurableNode(string name) : this()
    {
        _name = name;
        _expanded = true;   // Newly created slots are automatically expanded
    }

    /// <summary>
    /// Registers an action that is invoked whenever the settings or items
    /// of the slot have changed.
    /// </summary>
    public void AddChangedHandler(Action action)
    {
        // Lock-free update: read the current delegate, combine, and store it only if the field
        // still holds the value read. If another thread changed it meanwhile, CompareExchange
        // returns the newer value and the loop retries, so no handler is lost.
        Action? prev = _onNameOrEnabledChanged;
        Action? curr;
        do
        {
            curr = prev;
            var combined = (Action?)Delegate.Combine(curr, action);
            prev = Interlocked.CompareExchange(ref _onNameOrEnabledChanged, combined, curr);
        } while (prev != curr);
    }

    public void RemoveChangedHandler(Action action)
    {
        Action? prev = _onNameOrEnabledChanged;
        Action? curr;
        do
        {
            curr = prev;
            // Delegate.Remove returns the list unchanged when the action is not registered, so
            // removing an unknown handler is harmless.
            var combined = (Action?)Delegate.Remove(curr, action);
            prev = Interlocked.CompareExchange(ref _onNameOrEnabledChanged, combined, curr);
        } while (prev != curr);
    }

    public void RaiseChanged()
    {
        _onNameOrEnabledChanged?.Invoke();
    }

    /// <summary>
    /// Does nothing when no owner is set.
    /// </summary>
    public void RaiseModified(bool immediate)
    {
        GetOwner()?.UpdateSessionBinding(immediate);
    }

    /// <summary>
    /// Listeners are notified before the owner refreshes the session binding.
    /// </summary>
    public void MarkDirty(bool immediate)
    {
        RaiseChanged();
        RaiseModified(immediate);
    }

    public string? GetName3()
    {
        return _name;
    }

    /// <summary>
    /// There is no equality check, so even an identical name marks the node dirty, with a
    /// non-immediate update.
    /// </summary>
    public void SetName(string? name)
    {
        _name = name;
        MarkDirty(false);
    }

    public bool IsExpanded()
    {
        return _expanded;
    }

    /// <summary>
    /// Only raises the change handlers and never calls RaiseModified, so expanding or collapsing
    /// does not touch the owner's session binding.
    /// </summary>
    public void SetExpanded(bool value)
    {
        if (_expanded!=value)
        {
            _expanded=value;
            RaiseChanged();
        }
    }

    public bool IsEnabled()
    {
        return _enabled;
    }

    /// <summary>
    /// Returns early when the value is unchanged. Otherwise the new value is stored before each
    /// chained item is asked to reload, so the items see the updated state.
    /// </summary>
    public void SetEnabled(bool value)
    {
        if (_enabled == value)
            return;

        _enabled = value;

        MarkDirty(_stateManager.HasFlag(1));

        foreach (var i in _chain)
            i.ReloadIfEnabled();
    }

    public BasicColor GetSlotColor()
    {
        return _slotColor;
    }

    public void SetSlotColor(BasicColor value)
    {
        _slotColor = value;
        MarkDirty(_stateManager.HasFlag(4));
    }

    public string GetUserNotes()
    {
        return _userNotes;
    }

    public void SetUserNotes(string value)
    {
        _userNotes = value;
        MarkDirty(_stateManager.IsHidden(2));
    }

    /// <summary>
    /// Invokes the handlers registered through AddExpandedHandler with true. SetExpanded does not
    /// call this.
    /// </summary>
    internal void RaiseExpandedChanged()
    {
        _onSlotChainChanged?.Invoke(true);
    }

    public void AddExpandedHandler(Action<bool> action)
    {
        Action<bool>? prev = _onSlotChainChanged;
        Action<bool>? curr;
        do
        {
            curr = prev;
            var combined = (Action<bool>?)Delegate.Combine(curr, action);
            prev = Interlocked.CompareExchange(ref _onSlotChainChanged, combined, curr);
        } while (prev != curr);
    }

    public void RemoveExpandedHandler(Action<bool> action)
    {
        Action<bool>? prev = _onSlotChainChanged;
        Action<bool>? curr;
        do
        {
            curr = prev;
            var combined = (Action<bool>?)Delegate.Remove(curr, action);
            prev = Interlocked.CompareExchange(ref _onSlotChainChanged, combined, curr);
        } while (prev != curr);
    }

    public TrackCollection? GetOwner()
    {
        return _production;
    }

    /// <summary>
    /// Only stores the reference. Items already in the chain are not notified.
    /// </summary>
    public void SetOwner(TrackCollection? value)
    {
        _production = value;
    }

    /// <summary>
    /// The item's owner is set before the owning collection hears of the addition. On removal the
    /// order is reversed: the collection is told while the item is still linked, then the link is
    /// cleared.
    /// </summary>
    void OnItemAdded(int index, BindingSlot item)
    {
        item.SetOwner(this);
        GetOwner()?.OnClipAdded(this, index, item);
        RaiseChanged();
    }
    void OnItemRemoved(int index, BindingSlot item)
    {
        GetOwner()?.OnClipRemoved(this, index, item);
        item.SetOwner(null);
        RaiseChanged();
    }
    /// <summary>
    /// Unlike add and remove, a move does not raise the change handlers.
    /// </summary>
    void OnItemMoved(int oldIndex, int newIndex)
    {
        GetOwner()?.OnClipMoved(this, oldIndex, newIndex);
    }
    /// <summary>
    /// Returns the live chain rather than a copy.
    /// </summary>
    public IEnumerable<BindingSlot> GetItems() => _chain;
    public void AddItem(BindingSlot item) => _chain.Add(item);
    public int GetItemCount() => _chain.Count;
    public int IndexOfItem(BindingSlot item) => _chain.IndexOf(item);
    public void InsertItem(int index, BindingSlot item) => _chain.Insert(index, item);
    public void RemoveItemAt(int index) => _chain.RemoveAt(index);
    public BindingSlot this[int index]
    {
        get => _chain[index];
    }

    public void MoveItem(int index, int newIndex)
    {
        _chain.Move(index, newIndex);
    }

    /// <summary>
    /// Formats UniqueId, not the name, into the identifier string.
    /// </summary>
    public string GetId() => string.Format(StringDecoder.GetString(1410071954), UniqueId);

    string ISourceBundle.GetName4() => Localizer.Translate(StringDecoder.GetString(1410068032), null);

    ISequence ISourceBundle.GetSequence() => _stateManager;

    RackDocument? ISourceBundle.GetStream() => GetOwner()?.GetSession();

    string IObjectState<NodeState>.ObjectKindName => StringDecoder.GetString(1410068052);

    BasicColor IColored.Color
    {
        get => GetSlotColor();
        set => SetSlotColor(value);
    }

    /// <summary>
    /// Yields nothing while the node has no owner. Otherwise it yields three entries whose ids 1, 2
    /// and 4 are the flags that LoadState and MergeStates test for enabled, notes and colour.
    /// </summary>
    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        if (GetOwner() == null)
            yield break;

        yield return new IdNamePair(1, Localizer.Translate(StringDecoder.GetString(1410057632), null));
        yield return new IdNamePair(2, Localizer.Translate(StringDecoder.GetString(1410057224), null));
        yield return new IdNamePair(4, Localizer.Translate(StringDecoder.GetString(1410071096), null));
    }

    /// <summary>
    /// Ignores the flags and always captures all three values.
    /// </summary>
    NodeState IObjectState<NodeState>.SaveState(StateFlags flags)
    {
        return new NodeState()
        {
            Enabled = _enabled,
            UserNotes = _userNotes,
            SlotColor = _slotColor,
        };
    }

    /// <summary>
    /// Enabled goes through SetEnabled, so items reload and it may mark dirty itself. Notes and
    /// colour are assigned directly. Example: with flags 1 and 4, SetEnabled runs, the colour is
    /// copied, then MarkDirty(false) runs once.
    /// </summary>
    void IObjectState<NodeState>.LoadState(NodeState state, StateFlags flags)
    {
        bool changed = false;
        if (flags.Contains(1))
        {
            SetEnabled(state.Enabled);
            changed = true;
        }
        if (flags.Contains(2))
        {
            _userNotes = state.UserNotes;
            changed = true;
        }
        if (flags.Contains(4))
        {
            _slotColor = state.SlotColor;
            changed = true;
        }
        if (changed)
            MarkDirty(false);
    }

    /// <summary>
    /// Copies only the flagged fields from source into target and leaves the others as they were.
    /// </summary>
    void IObjectState<NodeState>.MergeStates(NodeState target, NodeState source, StateFlags flags)
    {
        if (flags.Contains(1))
            target.Enabled = source.Enabled;
        if (flags.Contains(2))
            target.UserNotes = source.UserNotes;
        if (flags.Contains(4))
            target.SlotColor = source.SlotColor;
    }

    /// <summary>
    /// Unlike RaiseModified, this dereferences the owner with the null-forgiving operator, so it
    /// expects an owner to be set.
    /// </summary>
    void IObjectState<NodeState>.SetModified(bool immediate)
    {
        GetOwner()!.UpdateSessionBinding(immediate);
    }

    public sealed class EmptyNodeTag
    {
    }

    sealed class NodeState : BehaviourSettings
    {
        [Json("enabled")]
        public bool Enabled;

        [Json("slotColor")]
        public BasicColor SlotColor;

        [Json("userNotes")]
        public string UserNotes = null!;
    }
}
