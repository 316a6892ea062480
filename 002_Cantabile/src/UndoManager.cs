using Cantabile.Bindings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

public sealed class UndoManager<T0>
{
    public UndoManager(T0 owner)
    {
        m_maxHistory = 20;
        m_current = owner;
        // BeginGroup hands back this one shared disposable, so disposing any returned handle ends
        // the innermost open group.
        m_pauseHistoryDisposable = new ActionDisposable(new Action(EndGroup));
    }

    // The owner
    public T0 GetCurrent()
    {
        return m_current;
    }

    public void SetCurrent(T0 owner)
    {
        m_current = owner;
    }

    protected void RaiseBeforeChange()
    {
        ChangingHistory.Invoke();
    }

    protected void RaiseAfterChange()
    {
        ChangedHistory.Invoke();
    }

    public void RaiseChanged()
    {
        ChangedModified?.Invoke();
    }

    // Events
    // Raised before adding or removing changes from the history
    public PrioritizedEvent ChangingHistory = new PrioritizedEvent();

    // Raised when an change was added or removed from the history
    public PrioritizedEvent ChangedHistory = new PrioritizedEvent();

    // Raised when a persistent change was performed, undone or redone
    public PrioritizedEvent ChangedModified = new PrioritizedEvent();

    public void ExecuteInGroup<TGroup>(UndoableAction<T0> change) where TGroup : UndoableGroup<T0>, new()
    {
        var item = System.Activator.CreateInstance<TGroup>();
        BeginGroup(item);

        Execute(change);

        EndGroup();
    }

    public void Execute(UndoableAction<T0> change)
    {
        if (IsSuspended())
        {
            throw new System.InvalidOperationException(StringDecoder.GetString(1409878827));
        }

        // Raise event
        if (m_performanceGroups.Count == 0)
        {
            RaiseBeforeChange();
        }

        try
        {
            change.Redo(m_current);
            Record(change);
            return;
        }
        catch (ApplicationFault)
        {
            // Abort change
            return;
        }
        finally
        {
            // Raise event
            if (m_performanceGroups.Count == 0)
            {
                RaiseAfterChange();
            }
        }
    }

    public UndoableAction<T0> PeekUndo()
    {
        if (m_currentIndex > 0)
            return m_performedChanges[m_currentIndex - 1];
        return null;
    }

    // Undo
    public void Undo()
    {
        if (!CanUndo())
            return;

        RaiseBeforeChange();
        CoalesceUndoSelections();
        // Suspends recording while the stored action is undone, so any Record calls it triggers
        // are dropped instead of cutting the redo history.
        Suspend();

        // Persistence is read before undoing, so the modified event reflects the action that was
        // reversed.
        bool wasModified = m_performedChanges[m_currentIndex - 1].IsPersistant();

        try
        {
            m_performedChanges[m_currentIndex - 1].Undo(m_current);
        }
        finally
        {
            Resume();
        }

        m_currentIndex--;

        if (wasModified)
        {
            RaiseChanged();
        }

        RaiseAfterChange();
    }

    public UndoableAction<T0> PeekRedo()
    {
        if (m_currentIndex < m_performedChanges.Count)
            return m_performedChanges[m_currentIndex];

        return null;
    }

    // Redo
    public void Redo()
    {
        if (!CanRedo())
            return;

        RaiseBeforeChange();
        CoalesceUndoSelections();
        Suspend();

        bool wasModified = m_performedChanges[m_currentIndex].IsPersistant();

        try
        {
            m_performedChanges[m_currentIndex].Redo(m_current);
        }
        finally
        {
            Resume();
        }

        m_currentIndex++;

        if (wasModified)
        {
            RaiseChanged();
        }

        RaiseAfterChange();
    }

    // Record a change
    public void Record(UndoableAction<T0> change)
    {
        if (IsSuspended())
            return;

        // While a group is open, changes go into the innermost group and not into the history.
        // CutUnusableHistory would return early in that state anyway.
        if (m_performanceGroups.Count != 0)
        {
            m_performanceGroups.Peek().AddChild(change);
            return;
        }

        // Remove all undone actions
        CutUnusableHistory();

        // Add new action
        m_performedChanges.Add(change);

        // When history overflows, the oldest entry is dropped and m_currentIndex stays put. With a
        // cap of 20 the index stays at 20, still pointing just past the new last entry.
        if (m_performedChanges.Count > m_maxHistory)
        {
            m_performedChanges.RemoveAt(0);
        }
        else
        {
            m_currentIndex++;
        }

        if (change.IsPersistant())
        {
            RaiseChanged();
        }

        // The just-recorded change stays pending for GetPending until something coalesces it. Its
        // Prepare call happens once, and only then.
        m_lastUndoSelections = change;
    }

    void CoalesceUndoSelections()
    {
        if (m_lastUndoSelections != null)
        {
            m_lastUndoSelections.Prepare();
            m_lastUndoSelections = null;
        }
    }

    void CutUnusableHistory()
    {
        if (m_performanceGroups.Count != 0)
            return;

        // Recording after an undo discards every redoable entry. At index 3 of 5, entries 3 and 4
        // are removed.
        while (m_currentIndex < m_performedChanges.Count)
            m_performedChanges.RemoveAt(m_currentIndex);

        CoalesceUndoSelections();
    }

    public TItem GetPending<TItem>() where TItem : UndoableAction<T0>
    {
        // Get the current top of the undo stack
        return m_lastUndoSelections as TItem;
    }

    // Returns the pending change of the given type, recording a new one if there is none
    public TItem GetOrCreatePending<TItem>() where TItem : UndoableAction<T0>, new()
    {
        // Get the current top of the undo stack
        var undo = GetPending<TItem>();    
        if (undo != null)
            return undo;

        undo = new TItem();

        // Record it...
        Record(undo);

        return undo;
    }


    // Performance groups used for complex atomic updates

    // Perform a group
    public IDisposable BeginGroup(UndoableGroup<T0> group)
    {
        // Returns null while suspended. A using block tolerates that, but the caller must not call
        // EndGroup on it.
        if (IsSuspended())
            return null;

        // We need to commit the current undo change before we mess
        // with the history by shifting put a performance group
        CoalesceUndoSelections();

        // Start a group
        m_performanceGroups.Push(group);

        // Raise event
        if (m_performanceGroups.Count == 1)
        {
            RaiseBeforeChange();
        }

        group.OnBeforeTraversal(m_current, false);

        return m_pauseHistoryDisposable;
    }

    public IDisposable BeginGroup(string name)
    {
        return BeginGroup(new UndoableGroup<T0>(name));
    }

    // Perform a performance group
    public void EndGroup()
    {
        // Silently ignored while suspended, which pairs with BeginGroup pushing nothing in that
        // state.
        if (IsSuspended())
            return;

        if (m_performanceGroups.Count == 0)
            throw new System.InvalidOperationException(StringDecoder.GetString(1409878890));

        // Save any undo history that happened during the group
        CoalesceUndoSelections();

        var g = m_performanceGroups.Pop();
        
        g.OnAfterTraversal(m_current, false);

        // If nobody recorded any changes, cancel
        if (!g.IsEmpty())
        {
            Record(g);
        }

        // Raise event
        if (m_performanceGroups.Count == 0)
        {
            RaiseAfterChange();
        }
    }

    // Pause change recording
    public bool IsSuspended()
    {
        return m_pauseCount > 0;
    }

    public void Suspend()
    {
        m_pauseCount++;
        CoalesceUndoSelections();
    }

    // End pausing of change recording
    public void Resume()
    {
        if (m_pauseCount == 0)
            throw new System.InvalidOperationException(StringDecoder.GetString(1409878929));

        m_pauseCount--;
    }

    // Reset
    public void Clear()
    {
        // Forced reset. Open groups are dropped without OnAfterTraversal, and any outstanding
        // Suspend calls no longer need Resume.
        m_performedChanges.Clear();
        m_currentIndex = 0;
        m_performanceGroups.Clear();
        m_pauseCount = 0;
        CoalesceUndoSelections();
    }

    // Can undo/redo
    public bool CanUndo()
    {
        return PeekUndo() != null;
    }

    public bool CanRedo()
    {
        return PeekRedo() != null;
    }

    // Undo text
    public string GetUndoDescription()
    {
        var last = PeekUndo();
        if (last != null)
        {
            return last.GetName();
        }

        return null;
    }

    public string GetRedoDescription()
    {
        var next = PeekRedo();
        if (next != null)
        {
            return next.GetName();
        }

        return null;
    }

    ActionDisposable m_pauseHistoryDisposable;

    T0 m_current;

    int m_pauseCount;

    // List of currently executed actions
    List<UndoableAction<T0>> m_performedChanges = new List<UndoableAction<T0>>();
    int m_maxHistory;

    // Index into history of next redo action
    int m_currentIndex;

    // List of actions being performed atomically (part of single undo entry)
    Stack<UndoableGroup<T0>> m_performanceGroups = new Stack<UndoableGroup<T0>>();
    UndoableAction<T0> m_lastUndoSelections;
}
