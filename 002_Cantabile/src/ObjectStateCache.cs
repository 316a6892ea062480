/*
 * Keeps saved per-object settings states keyed by object id, together with four flag sets that
 * choose which parts of a state take part in each operation. The target object creates states
 * (SaveState), applies them (LoadState) and combines them (MergeStates); this class only decides
 * which states and flags to pass. Insert builds one state for an object by layering, in order, the
 * destination's stored state, a source object's state, state carried in command data and a reset
 * snapshot, cloning only once a second layer arrives. Per-kind default flags are written to and
 * read from the inherited registries by Clear, Reset and ForgetBehaviours. Stored states are
 * released through the target whenever they are replaced or removed.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.JsonKit;
using System;
using Topten.GuiKit;

internal sealed class ObjectStateCache<T> : LongValueRegistry, ISequence where T : BehaviourSettings
{
    /// <summary>
    /// Supplies, applies and merges all state; it is also the optional holder and serializer
    /// checked for with 'is'.
    /// </summary>
    IObjectState<T> target;
    /// <summary>
    /// The constructor argument; Commit re-adds it, and Reset falls back to it when the registry
    /// has no entry.
    /// </summary>
    long defaultBehaviour;
    long savedBehaviour;

    /// <summary>
    /// Serialized by JsonKit, as are the reset state and the flag properties below.
    /// </summary>
    [JsonAttribute("states")]
    Dictionary<long, T> states = new Dictionary<long, T>();

    [JsonAttribute("resetState")]
    T resetState;

    /// <summary>
    /// Flags used when saving and loading object state; each pair of Json properties below (single
    /// and indexed) reads and writes the same set.
    /// </summary>
    StateFlags behaviours = new StateFlags();
    /// <summary>
    /// Flags for state that comes from command data, and for the snapshot GetState exports.
    /// </summary>
    StateFlags externalBehaviours = new StateFlags();
    /// <summary>
    /// Flags used when one object's state is merged into another's (source in Insert, SwapItems,
    /// MoveItem).
    /// </summary>
    StateFlags nonLinkedBehaviours = new StateFlags();
    /// <summary>
    /// Ids in this set count as selected: the Has/Is queries report false for them, and their
    /// values sit in resetState.
    /// </summary>
    StateFlags resetBehaviours = new StateFlags();

    public ObjectStateCache(IObjectState<T> target, long defaultBehaviour, long savedBehaviour)
    {
        this.defaultBehaviour = defaultBehaviour;

        // The registry value replaces only the parameter, not the field, so it decides what goes
        // into behaviours but not what Commit later adds.
        if (LongValuesPrimary.TryGetValue(target.ObjectKindName, out var behaviour))
        {
            defaultBehaviour = behaviour;
        }
        if (LongValuesSecondary.TryGetValue(target.ObjectKindName, out var nonLinkedBehaviour))
        {
            nonLinkedBehaviours.Add(nonLinkedBehaviour);
        }

        this.target = target;
        behaviours.Add(defaultBehaviour);

        this.savedBehaviour = savedBehaviour;
    }

    /// <summary>
    /// The dictionary is taken over by reference and the states held before are not released.
    /// </summary>
    public void SetStates(Dictionary<long, T> statesById)
    {
        this.states = statesById;
    }

    public void SetBehaviour(long behaviourId)
    {
        behaviours.Add(behaviourId);
    }

    public void SetIndexedBehaviour(long[] behaviourIds)
    {
        behaviours.Set(behaviourIds);
    }

    public IEnumerable<T> GetStateValues()
    {
        return states.Values;
    }

    public IDictionary<long, T> GetStates()
    {
        return states;
    }

    /// <summary>
    /// Returns null when the id has no stored state.
    /// </summary>
    public T GetState(long objectId)
    {
        if (states.TryGetValue(objectId, out var s))
        {
            return s;
        }
        return null;
    }

    public IDictionary<long, T> GetStateMap()
    {
        return states;
    }

    [JsonAttribute("behaviour")]
    long behaviour
    {
        get { return behaviours.GetFirst(); }
        set { behaviours.Add(value); }
    }

    [JsonAttribute("indexedBehaviour")]
    long[] indexedBehaviour
    {
        get { return behaviours.GetIndices(); }
        set { behaviours.Set(value); }
    }

    [JsonAttribute("externalBehaviour")]
    long externalBehaviour
    {
        get { return externalBehaviours.GetFirst(); }
        set { externalBehaviours.Add(value); }
    }

    [JsonAttribute("externalIndexedBehaviour")]
    long[] ExternalBehaviourParams
    {
        get { return externalBehaviours.GetIndices(); }
        set { externalBehaviours.Set(value); }
    }

    [JsonAttribute("nonLinkedBehaviour")]
    long nonLinkedBehaviour
    {
        get { return nonLinkedBehaviours.GetFirst(); }
        set { nonLinkedBehaviours.Add(value); }
    }

    [JsonAttribute("nonLinkedIndexedBehaviour")]
    long[] nonLinkedIndexedBehaviour
    {
        get { return nonLinkedBehaviours.GetIndices(); }
        set { nonLinkedBehaviours.Set(value); }
    }

    /// <summary>
    /// No-op for null or when the target does not implement IStateHolder; ReleaseState follows the
    /// same rule.
    /// </summary>
    void RetainState(T state)
    {
        if (state == null)
            return;
        if (target is IStateHolder<T> holder)
        {
            holder.RetainState(state);
        }
    }

    void ReleaseState(T state)
    {
        if (state == null)
            return;
        if (target is IStateHolder<T> holder)
        {
            holder.ReleaseState(state);
        }
    }

    public string GetTitle()
    {
        return target.ObjectKindName;
    }

    // Save the data from an object
    public void SaveState(long objectId)
    {
        // Remove any old state
        if (states.ContainsKey(objectId))
        {
            ReleaseState(states[objectId]);
            states.Remove(objectId);
        }

        // When the target returns null, the id is left with no entry at all, since the old state
        // was already removed.
        var state = target.SaveState(behaviours);
        if (state != null)
        {
            state.SavedBehaviour = savedBehaviour;
            states[objectId] = state;
        }
    }

    // Load state from this command into another object
    public void Insert(long destId, long sourceId, SettingsDictionary commandData, bool wasResetCommand = false)
    {
        T externalState;

        // Get the external state data
        object commandState = null;
        // With no command data, or nothing stored under the target's id, there is no external
        // layer.
        if (commandData!=null)
        {
            commandState = commandData.Get(target.GetId());
        }

        if (commandState == null)
        {
            externalState = null;
        }
        else if (!(commandState is T))
        {
            // Data of another type is handed to the target for conversion before it can be merged.
            externalState = target.ConvertExternalState(commandState);
        }
        else
        {
            externalState = (T)commandState;
        }

        if (commandState != null && target is IStateSerializer<T> serializer)
            externalState = serializer.ImportState(externalState);

        // The final merge of everything
        var merge = (destination: default(T), destBehaviourIds: (StateFlags)null, wasClonedForMerge: false);

        // Get the destination state
        if (destId != 0)
        {
            // A destination with no stored state gets one captured from the object now and kept,
            // so later calls find it.
            if (!states.TryGetValue(destId, out var dest))
            {
                dest = target.SaveState(behaviours);
                if (dest != null)
                {
                    dest.SavedBehaviour = savedBehaviour;
                    states.Add(destId, dest);
                }
            }
            if (dest != null)
                HandleMergeState(dest, behaviours, ref merge);
        }

        // Load from the source
        if (sourceId != 0 && states.TryGetValue(sourceId, out var source))
        {
            // The source contributes only the fields in the non-linked set.
            HandleMergeState(source, nonLinkedBehaviours, ref merge);
        }

        // Load from the behaviour
        if (externalState != null)
        {
            HandleMergeState(externalState, externalBehaviours, ref merge);
        }

        // The reset layer is applied last, so its values are merged in after every other layer.
        if (wasResetCommand && resetState != null)
        {
            HandleMergeState(resetState, resetBehaviours, ref merge);
        }

        // Load it into the object
        if (merge.destination != null)
        {
            // Example: dest and external both present; dest becomes the destination, the external
            // layer forces a clone, the clone is loaded, then released below along with the
            // external state.
            target.LoadState(merge.destination, merge.destBehaviourIds);
        }

        // Cleanup the clone
        if (merge.wasClonedForMerge)
        {
            ReleaseState(merge.destination);
        }

        // Cleanup the external state
        if (externalState != null)
        {
            // When external state was the only layer, it was used uncloned as destination and is
            // released just once, here.
            ReleaseState(externalState);
        }
    }

    public void Remove(long objectId)
    {
        // Remove any old state
        if (states.ContainsKey(objectId))
        {
            ReleaseState(states[objectId]);
            states.Remove(objectId);
        }
    }

    public void MoveItem(long objectId, long destWithNoData)
    {
        // Any previous data at the destination is dropped before copying; the source entry is left
        // in place.
        Remove(destWithNoData);

        // Without non-linked flags the destination stays empty.
        if (nonLinkedBehaviours.HasNoBehaviour())
            return;

        var state = GetValue(objectId);
        SetValue(destWithNoData, state);
    }

    public void CopyItem(long sourceId, long destId)
    {
        // If the source has no state, GetValue gives null and SetValue leaves the destination
        // untouched.
        SetValue(destId, GetValue(sourceId));
    }

    /// <summary>
    /// Despite the name, the source's non-linked fields are merged into the destination and the
    /// source entry is then removed.
    /// </summary>
    public void SwapItems(long destId, long sourceId)
    {
        // Get the source state
        if (!states.TryGetValue(sourceId, out var src))
            return;

        // Create destination if it doesn't exist.
        if (!states.TryGetValue(destId, out var dest))
        {
            dest = target.SaveState(behaviours);
            states.Add(destId, dest);
        }

        // Merge it
        target.MergeStates(dest, src, nonLinkedBehaviours);

        // Cleanup
        Remove(sourceId);
    }

    public void ReplaceAll(HashSet<long> oldObjectIds)
    {
        // ToList takes a snapshot of the keys so that removing entries inside the loop does not
        // alter the collection being enumerated.
        foreach (var i in states.Keys.Where(x => !oldObjectIds.Contains(x)).ToList())
        {
            ReleaseState(states[i]);
            states.Remove(i);
        }
    }

    public object GetValue(long objectId)
    {
        // The caller gets an exported or JSON-cloned copy, so changes to it do not reach the
        // stored state.
        if (states.ContainsKey(objectId))
        {
            if (target is IStateSerializer<T> x)
            {
                return x.ExportState(states[objectId]);
            }
            else
            {
                return Json.Clone<T>(states[objectId]);
            }
        }
        return null;
    }

    public void SetValue(long objectId, object state)
    {
        if (state == null)
            return;

        T s;
        if (target is IStateSerializer<T> x)
        {
            // A value that is not a T makes the cast throw before anything stored is changed.
            s = x.ImportState((T)state);
        }
        else
        {
            s = Json.Clone<T>((T)state);
        }
        // Remove releases any old state before the new one is stored.
        Remove(objectId);
        states[objectId] = s;
    }

    public bool Contains(long objectId)
    {
        return states.ContainsKey(objectId);
    }

    public void ReplaceRange(IEnumerable<long> addTo, IEnumerable<long> sources)
    {
        // The object's current values for the given ids are captured once and merged into every
        // listed state.
        var mergeBehaviours = new StateFlags(sources);
        var mergeData = target.SaveState(mergeBehaviours);
        try
        {
            foreach (var i in addTo)
            {
                if (!states.TryGetValue(i, out var dest))
                {
                    dest = target.SaveState(behaviours);
                    // Ids the target cannot produce a state for are skipped rather than stored as
                    // null.
                    if (dest == null)
                        continue;
                    dest.SavedBehaviour = savedBehaviour;
                    states.Add(i, dest);
                }
                target.MergeStates(dest, mergeData, mergeBehaviours);
            }
        }
        finally
        {
            // Release the temp copy
            ReleaseState(mergeData);
        }
    }

    public void ClearBehaviours()
    {
        behaviours.Set(null);
        nonLinkedBehaviours.Set(null);
        externalBehaviours.Set(null);
        resetBehaviours.Set(null);
    }

    public void SetFlag(long objectId, bool set)
    {
        // Nothing changes when the flag already has the requested value.
        if (HasFlag(objectId) == set)
            return;

        behaviours.SetBehaviourState(objectId, set);
        // Turning a flag on copies the object's current value for that id into every stored state,
        // so none lack it.
        if (set)
            ReplaceRange(states.Select(x => x.Key), new[] { objectId });

        target.SetModified(false);
    }

    public bool HasFlag(long objectId)
    {
        // Selected ids report false here, as in IsLocked and IsHidden.
        if (IsSelected(objectId))
            return false;
        return behaviours.GetBehaviourState(objectId);
    }

    public void SetLocked(long objectId, bool set)
    {
        if (IsLocked(objectId) == set)
            return;

        nonLinkedBehaviours.SetBehaviourState(objectId, set);
        target.SetModified(false);
    }

    public bool IsLocked(long objectId)
    {
        if (IsSelected(objectId))
            return false;
        return nonLinkedBehaviours.GetBehaviourState(objectId);
    }

    public void SetHidden(long objectId, bool set)
    {
        if (IsHidden(objectId) == set)
            return;

        externalBehaviours.SetBehaviourState(objectId, set);

        target.SetModified(true);
    }

    public bool IsHidden(long objectId)
    {
        if (IsSelected(objectId))
            return false;
        return externalBehaviours.GetBehaviourState(objectId);
    }

    public object GetState()
    {
        // Returns null when no external flags are set; otherwise a snapshot limited to those
        // flags, exported when the target is a serializer.
        if (externalBehaviours.HasNoBehaviour())
            return null;
        var state = target.SaveState(externalBehaviours);
        state.SavedBehaviour = savedBehaviour;
        if (target is IStateSerializer<T> x)
            return x.ExportState(state);
        else
            return state;
    }

    [JsonAttribute("resetBehaviour")]
    long resetBehaviour
    {
        get { return resetBehaviours.GetFirst(); }
        set { resetBehaviours.Add(value); }
    }

    [JsonAttribute("resetIndexedBehaviour")]
    public long[] ResetBehaviourParams
    {
        get { return resetBehaviours.GetIndices(); }
        set { resetBehaviours.Set(value); }
    }

    public bool IsSelected(long objectId)
    {
        return resetBehaviours.GetBehaviourState(objectId);
    }

    public void SaveResetState()
    {
        // Passing null flags leaves the choice of what to capture to the target.
        resetState = target.SaveState(null);
    }

    /// <summary>
    /// Marks the ids as selected and records their current values into resetState, merging with any
    /// snapshot already held.
    /// </summary>
    public void RemoveRange(IEnumerable<long> behaviourIds)
    {
        resetBehaviours.SetBehaviourStates(behaviourIds);
        var newBehaviours = new StateFlags(behaviourIds);
        if (resetState == null)
        {
            resetState = target.SaveState(newBehaviours);
        }
        else
        {
            var newResetState = target.SaveState(newBehaviours);
            // The fresh capture is merged into the existing snapshot for these ids only, then
            // released.
            target.MergeStates(resetState, newResetState, newBehaviours);
            ReleaseState(newResetState);
        }
        target.SetModified(true);
    }

    public void AddRange(IEnumerable<long> behaviourIds)
    {
        resetBehaviours.ClearBehaviourStates(behaviourIds);
        target.SetModified(true);
        // Once no ids remain selected the snapshot is released and dropped.
        if (resetBehaviours.HasNoBehaviour())
        {
            ReleaseState(resetState);
            resetState = null;
        }
    }

    public void Clear()
    {
        // Stores the first primary and non-linked ids under the object kind; the constructor and
        // Reset read them back.
        LongValuesPrimary[target.ObjectKindName] = behaviours.GetFirst();
        LongValuesSecondary[target.ObjectKindName] = nonLinkedBehaviours.GetFirst();
    }

    public void Reset()
    {
        long behaviourId;
        if (!LongValuesPrimary.TryGetValue(target.ObjectKindName, out behaviourId))
        {
            behaviourId = defaultBehaviour;
        }
        behaviours.Add(behaviourId);
        if (!LongValuesSecondary.TryGetValue(target.ObjectKindName, out behaviourId))
        {
            // Without a stored non-linked id, 0 is added.
            behaviourId = 0;
        }
        nonLinkedBehaviours.Add(behaviourId);
        target.SetModified(false);
    }

    public void Commit()
    {
        behaviours.Add(defaultBehaviour);
        target.SetModified(false);
    }

    public void ForgetBehaviours()
    {
        LongValuesPrimary.Remove(target.ObjectKindName);
        LongValuesSecondary.Remove(target.ObjectKindName);
    }

    /// <summary>
    /// The behaviours parameter hides the field of the same name; each caller passes the flag set
    /// for its layer.
    /// </summary>
    void HandleMergeState(T state, StateFlags behaviours, ref (T destination, StateFlags destBehaviourIds, bool wasClonedForMerge) o)
    {
        if (state == null)
            return;

        // We only need clone the relevant bits of the data
        var stateBehaviours = behaviours.Clone(state.SavedBehaviour);

        if (o.destination == null)
        {
            // No existing destination state, we can just use this state, no need to clone
            o.destination = state;
            o.destBehaviourIds = stateBehaviours;
            return;
        }

        // Clone the destination if not already done
        if (!o.wasClonedForMerge)
        {
            // The first merge clones the destination so that the stored state or the command state
            // it came from is not changed; later merges reuse that clone.
            o.destination = Json.Clone<T>(o.destination);
            o.wasClonedForMerge = true;

            RetainState(o.destination);
        }

        // Merge states
        target.MergeStates(o.destination, state, stateBehaviours);
        o.destBehaviourIds.Merge(stateBehaviours);
    }

}
