using Cantabile.Bindings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

sealed class ScopeStack
{
    public ScopeStack(FormatContext context)
    {
        this.context = context;
        // The MarkupFactory always sits at the bottom, so it is the last scope searched.
        PushScope(new MarkupFactory(this));
    }

    public ScopeStack(FormatContext context, object root)
    {
        this.context = context;
        PushScope(new MarkupFactory(this));
        PushScope(root);
    }

    // Context reference
    public FormatContext GetContext()
    {
        return context;
    }

    // Accessors
    public void PushScope(object o)
    {
        m_stack.Add(o);
    }

    public void PopScope()
    {
        // Throws on an empty stack. Pops must pair with pushes, and popping the bottom factory
        // leaves later lookups with nothing to search.
        m_stack.RemoveAt(m_stack.Count - 1);
    }

    public void Reset()
    {
        GetContext().GetOwner().Dump(0);
    }

    public string RenderToString()
    {
        var sw = new System.IO.StringWriter();
        Render(sw);
        return sw.ToString();
    }

    public void Render(TextWriter output)
    {
        try
        {
            // The writer is only available through GetWriter while Dump runs. It is cleared even
            // when Dump throws.
            m_output = output;
            GetContext().GetOwner().Accept(this);
        }
        finally
        {
            m_output = null;
        }
    }

    public object InvokeMethod(string name, object[] parameters, int dropFrames)
    {
        // Scans from the innermost scope outward, skipping the top dropFrames scopes. With 3
        // scopes and dropFrames 1, index 1 is tried first, then index 0.
        for (int i = m_stack.Count - 1 - dropFrames; i >= 0; i--)
        {
            try
            {
                object ret;
                // A scope that implements IScriptHost gets first chance. If TryInvoke reports
                // false, reflection is still tried on that same object.
                if (m_stack[i] is IScriptHost isc && isc.TryInvoke(name, parameters, out ret))
                    return ret;
                // Any exception other than a TargetInvocationException, such as a missing member
                // or a parameter mismatch, falls through to the next outer scope. The first scope
                // that accepts the call wins.
                return m_stack[i].GetType().InvokeMember(name, BindingFlags.InvokeMethod, System.Type.DefaultBinder, m_stack[i], parameters);

            }
            catch (TargetInvocationException tie)
            {
                // Unwrap exception
                throw tie.InnerException;
            }
            catch (Exception)
            {
                // Ignore it!
                continue;
            }
        }

        // Reached when no scope accepts the call, or when dropFrames is at least the stack depth.
        throw new Exception("Failed to find binding context");
    }

    public bool TryGetValue(string identifier, out object value, int dropFrames)
    {
        // Same outward search as InvokeMethod. value stays null when every scope declines the
        // identifier.
        for (int i = m_stack.Count - 1 - dropFrames; i >= 0; i--)
        {
            if (ValueHelpers.TryGetProperty(m_stack[i], identifier, out value))
                return true;
        }

        value = null;
        return false;
    }

    public object PeekScope(int offset)
    {
        // An offset of 0 is the innermost scope. Offsets past the bottom of the stack throw, but a
        // negative offset is not checked here.
        int index = m_stack.Count - 1 - offset;
        if (index < 0)
            throw new Exception("Failed to find scope");

        return m_stack[index];
    }

    internal TextWriter GetWriter()
    {
        return m_output;
    }

    TextWriter m_output;
    FormatContext context;
    List<object> m_stack = new List<object>();

}

static class JsonPropertyReader
{
    // Helper to handle JsonAttribute
    public static T ReadJsonObject<T>(object o, PropertyInfo pi, SourceLineAttribute context) where T : class
    {
        var jo = o as IValueLookup;
        if (jo == null)
            return default(T);

        var key = GetJsonKey(o, pi, context);
        if (key == null)
            return default(T);

        // Returns null both when the key is absent and when the stored value is not a T.
        return jo.LookupValue(key) as T;
    }

    public static string GetJsonKey(object o, PropertyInfo pi, SourceLineAttribute context)
    {
        // An explicit Hint on the attribute takes precedence over the JsonKit attribute's key.
        // With neither present the key is null and ReadJsonObject returns null.
        string key = context.Hint;
        if (key == null)
        {
            var jprop = pi.GetCustomAttribute<Topten.JsonKit.JsonAttribute>();
            if (jprop != null)
            {
                key = jprop.Key;
            }
        }
        return key;
    }
}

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

        m_performedChanges[m_currentIndex - 1].Undo(m_current);
        Resume();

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

        m_performedChanges[m_currentIndex].Redo(m_current);

        Resume();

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
    public string GetUndoName()
    {
        var last = PeekUndo();
        if (last != null)
        {
            return last.GetName();
        }

        return null;
    }

    public string GetRedoName()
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

sealed class SiblingFileRenamer
{
    string m_originalDir;
    string m_originalBaseName;
    string m_originalExtension;

    string m_swapDir;
    string m_swapBaseName;

    string[] m_originalPaths;
    string[] m_swapPaths;
    public SiblingFileRenamer(string beforePath, string afterPath, string[] auxFileExtensions, bool excludeBeforePath)
    {
        m_originalBaseName = Path.GetFileNameWithoutExtension(beforePath);
        m_swapBaseName = Path.GetFileNameWithoutExtension(afterPath);
        m_originalExtension = Path.GetExtension(beforePath);

        m_originalDir = Path.GetDirectoryName(beforePath);
        m_swapDir = Path.GetDirectoryName(afterPath);

        // Matching ignores case, and exclusions match only exact paths as built here. beforePath
        // must be given in the same form that Directory.GetFiles returns.
        var exclude = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        if (excludeBeforePath)
        {
            exclude.Add(beforePath);
        }
        foreach (var i in auxFileExtensions)
        {
            exclude.Add(Path.Combine(m_originalDir, m_originalBaseName + i));
        }

        // The prefix match also catches longer names. With base "song", "songbook.txt" matches and
        // maps to the new base plus "book.txt".
        m_originalPaths = Directory.GetFiles(m_originalDir, m_originalBaseName + "*")
            .Where(x => !exclude.Contains(x))
            .ToArray();

        m_swapPaths = m_originalPaths
            .Select(x => Path.Combine(m_swapDir, m_swapBaseName + Path.GetFileName(x).Substring(m_originalBaseName.Length)))
            .ToArray();
    }

    public static bool ValidateFile(string From, string To, string[] auxFileExtensions)
    {
        try
        {
            return true;
        }
        catch (Exception e)
        {
            Topten.GuiKit.MessageBox.Error(e);
            return false;
        }
    }

    public static bool TryMoveFile(string From, string To, string[] auxFileExtensions)
    {
        try
        {
            // Failures are shown to the user and reported as false instead of thrown. The
            // auxFileExtensions parameter is not used here.
            File.Move(From, To);
            return true;
        }
        catch (Exception e)
        {
            Topten.GuiKit.MessageBox.Error(e);
            return false;
        }
    }
}


sealed class GainLevelBinding : IGainSetter
{
    public GainLevelBinding(Func<IAudioBuffer> GetLiveSource)
    {
        m_GetLiveSource = GetLiveSource;
    }

    // Create a binding point that publishes the current gain level
    public IBindingSource CreateControl()
    {
        var point = new BindingPoint();
        point.SetPointKind(BindingPointKind.Value);
        point.SetParameterKind(ParameterValueType.GainLevel);
        point.ValueGetter = () => m_Level;
        // Every index set registers PublishValue again, so it may be registered more than once.
        // Each Reset removes only one registration.
        point.IndexSetter = (index) =>
        {
            EnqueueAction(point.PublishValue);
        };
        point.ResetHandler = () =>
        {
            DequeueAction(point.PublishValue);
        };
        return point;
    }

    // Start or stop watching the source depending on whether
    // anybody is listening
    public void UpdateTarget()
    {
        // Get the source
        var newSource = m_Actions != null ? m_GetLiveSource() : null;

        // Anything changed?
        if ((object)newSource == (object)m_LiveSource)
            return;

        // Stop listening to old source
        StopSourceChangeWatch();

        m_LiveSource = newSource;

        // Start listening to source
        if (m_LiveSource != null)
        {
            AppHost.GetInstance().LiveScanThread.StartWatching(m_LiveSource, this);
        }
    }

    void StopSourceChangeWatch()
    {
        // Anything to do?
        if (m_LiveSource == null)
            return;

        // Stop watching
        AppHost.GetInstance().LiveScanThread.StopWatching(this);
        m_LiveSource = null;
        // The published level falls back to 0 once nothing is watched.
        m_Level = 0f;
    }

    // Handle incoming level changes
    void IGainSetter.SetLevel(float level)
    {
        // Update level
        m_Level = level;

        // Notify callbacks
        if (m_Actions == null)
            return;

        // Iterates over a snapshot, so a callback may enqueue or dequeue without breaking the
        // loop.
        foreach (var a in m_Actions.ToArray())
        {
            a();
        }
    }

    // Register a callback action
    void EnqueueAction(Action a)
    {
        if (m_Actions == null)
            m_Actions = new List<Action>();
        m_Actions.Add(a);
        UpdateTarget();
    }

    // Unregister a callback action
    void DequeueAction(Action a)
    {
        if (m_Actions == null)
            return;
        m_Actions.Remove(a);
        if (m_Actions.Count == 0)
        {
            // The list returns to null and not just empty, because UpdateTarget uses null to mean
            // nobody is listening.
            m_Actions = null;
            StopSourceChangeWatch();
        }
    }

    readonly Func<IAudioBuffer> m_GetLiveSource;
    IAudioBuffer m_LiveSource;
    float m_Level;
    List<Action> m_Actions;
}

sealed class ValueSwapAction : UndoableAction<RackDocument>
{
    ConfigurableNode m_node;
    int m_a;
    int m_b;

    public ValueSwapAction(ConfigurableNode node, int a, int b)
    {
        SetName(Localizer.Translate(StringDecoder.GetString(1410044392), null));
        m_node = node;
        m_a = a;
        m_b = b;
    }

    public override void Redo(RackDocument editable)
    {
        m_node.MoveItem(m_a, m_b);
    }

    public override void Undo(RackDocument editable)
    {
        // Undo moves the item from m_b back to m_a, which reverses Redo when MoveItem is a single
        // move.
        m_node.MoveItem(m_b, m_a);
    }
}
