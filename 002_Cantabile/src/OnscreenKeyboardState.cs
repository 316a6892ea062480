/*
 * Holds a song's two on-screen keyboard octave numbers and exposes them to a per-object state
 * cache. The cache calls SaveState to snapshot both octaves into KeyboardStateData. It calls
 * LoadState to restore the selected parts and notify listeners, and MergeStates to copy the
 * selected parts between snapshots. SetModified marks the owning song as dirty. Flag bit 1
 * controls octave A and bit 2 controls octave B in both LoadState and MergeStates, and the song is
 * also the document that GetStream returns.
 */
using System;
using System.Collections.Generic;
using Cantabile.Racks;
using Topten.JsonKit;

public sealed class OnscreenKeyboardState : ISourceBundle, IObjectState<OnscreenKeyboardState.KeyboardStateData>
{
    public OnscreenKeyboardState(Song song)
    {
        this.song = song;
        this.stateCache = new ObjectStateCache<KeyboardStateData>(this, 3, 3);
    }

    [Json("activeOctaveA")]
    public int ActiveOctaveA
    {
        get { return this.octaveA; }
        set { this.octaveA = value; }
    }

    [Json("activeOctaveB")]
    public int ActiveOctaveB
    {
        get { return this.octaveB; }
        set { this.octaveB = value; }
    }

    /// <summary>
    /// These defaults stay in effect until a setter or LoadState replaces them: octave A starts at
    /// 4 and octave B at 5.
    /// </summary>
    private int octaveA = 4;
    private int octaveB = 5;

    public void AddChangedHandler(Action act)
    {
        // This adds a handler without a lock. Combine builds a new delegate from the snapshot, and
        // CompareExchange stores it only if no other thread has replaced the field in the
        // meantime; otherwise the loop retries with the newer value.
        System.Action prior = this.changed;
        System.Action comparand;
        do
        {
            comparand = prior;
            System.Action value = (System.Action)System.Delegate.Combine(comparand, act);
            prior = System.Threading.Interlocked.CompareExchange(ref this.changed, value, comparand);
        }
        while (prior != (object)comparand);
    }

    public void RemoveChangedHandler(Action act)
    {
        // This uses the same retry loop as AddChangedHandler, but with Remove. Removing a handler
        // that was never added leaves the list unchanged.
        System.Action prior = this.changed;
        System.Action comparand;
        do
        {
            comparand = prior;
            System.Action value = (System.Action)System.Delegate.Remove(comparand, act);
            prior = System.Threading.Interlocked.CompareExchange(ref this.changed, value, comparand);
        }
        while (prior != (object)comparand);
    }

    private sealed class KeyboardStateData : BehaviourSettings
    {
        [Json("activeOctaveA")]
        public int activeOctaveA;

        [Json("activeOctaveB")]
        public int activeOctaveB;
    }

    /// <summary>
    /// These are write-only setters for deprecated JSON keys. Legacy saved data read under these
    /// keys is forwarded into stateCache, and because the setters have no getter they are only ever
    /// read from JSON.
    /// </summary>
    [Json("states", Deprecated = true)]
    private Dictionary<long, KeyboardStateData> UpdatedSavedStates { set { stateCache.SetStates(value); } }

    [Json("stateBehaviour", Deprecated = true)]
    private int UpdatedStateBehaviour { set { stateCache.SetBehaviour(value); } }

    string IObjectState<KeyboardStateData>.ObjectKindName
    {
        get
        {
            return "on-screen keyboard";
        }
    }

    KeyboardStateData IObjectState<KeyboardStateData>.SaveState(StateFlags options)
    {
        KeyboardStateData state = new KeyboardStateData();
        state.activeOctaveA = this.ActiveOctaveA;
        state.activeOctaveB = this.ActiveOctaveB;
        return state;
    }

    void IObjectState<KeyboardStateData>.LoadState(KeyboardStateData state, StateFlags options)
    {
        // Each flag restores one octave on its own. For example, options with only bit 2 set leave
        // octave A unchanged but still update octave B.
        if (options.Has(1))
        {
            this.ActiveOctaveA = state.activeOctaveA;
        }
        if (options.Has(2))
        {
            this.ActiveOctaveB = state.activeOctaveB;
        }

        // Listeners are notified after every load, even when neither flag was set.
        if (this.changed != null)
        {
            changed();
        }
    }

    void IObjectState<KeyboardStateData>.MergeStates(KeyboardStateData destinationState, KeyboardStateData sourceState, StateFlags options)
    {
        if (options.Has(1))
        {
            destinationState.activeOctaveA = sourceState.activeOctaveA;
        }
        if (options.Has(2))
        {
            destinationState.activeOctaveB = sourceState.activeOctaveB;
        }
    }

    void IObjectState<KeyboardStateData>.SetModified(bool bModified)
    {
        song.MarkModified(bModified, ModifySource.OnscreenKeyboardStateManager);
    }

    public string GetId()
    {
        return "Cantabile.OnscreenKeyboard";
    }

    IEnumerable<IdNamePair> ISourceBundle.GetEntries()
    {
        return new IdNamePair[] {
            new IdNamePair(1, Localizer.Translate("Octave Range", null)),
            new IdNamePair(2, Localizer.Translate("Min Velocity", null)),
        };
    }

    ISequence ISourceBundle.GetSequence()
    {
        return this.stateCache;
    }

    string ISourceBundle.GetName4()
    {
        return Localizer.Translate("4", null);
    }

    RackDocument ISourceBundle.GetStream()
    {
        return song;
    }

    private Song song;
    private System.Action changed;
    [Json("stateManager", KeepInstance = true)]
    private ObjectStateCache<KeyboardStateData> stateCache;
}
