/*
 * Builds a hub of numbered message variables and event sinks for a performance session, each
 * stored by a generated name. A variable pairs a MidiEventSender store with a Subscription. An
 * event pairs a PluginSlot with a NativeObject target that the slot hands out. The hub attaches
 * and loads everything when the session's ports are activated and detaches and unloads it when
 * they are deactivated. Writing to a variable requires it to be attached. Reading an event drains
 * its target into a list that keeps growing until ClearItems empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

// Numbered message variables and event sinks attached to a performance session
sealed class VariableEventHub
{
    private readonly Dictionary<string, VariableSlot> _variables = new Dictionary<string, VariableSlot>();
    private readonly Dictionary<string, EventBinding> _events = new Dictionary<string, EventBinding>();

    /// <summary>
    /// Both counts may be zero, which leaves the matching dictionary empty. Names are numbered from
    /// 1, so variableCount 3 gives VariableName(1) through VariableName(3).
    /// </summary>
    private VariableEventHub(PerformanceSession session, int variableCount, int eventCount)
    {
        ArgumentOutOfRangeException.ThrowIfNegative(variableCount, StringDecoder.GetString(1409896731));
        ArgumentOutOfRangeException.ThrowIfNegative(eventCount, StringDecoder.GetString(1409896736));

        for (int i = 1; i <= variableCount; i++)
        {
            var name = VariableName(i);
            var store = new MidiEventSender();
            store.SetName(name);
            _variables.Add(name, new VariableSlot(new Subscription(session, name, store), store));
        }

        for (int i = 1; i <= eventCount; i++)
        {
            var name = EventName(i);
            var target = new NativeObject();
            target.SetName(name);
            // The factory callback binds the shared target to the binding and returns it, and the
            // release callback clears that owner. The same target object is reused on every load.
            var handler = new PluginSlot(session, name,
                binding =>
                {
                    target.SetOwner(binding);
                    return target;
                },
                item => target.SetOwner(null));
            _events.Add(name, new EventBinding(handler, target));
        }

        // Registering these handlers here ties every slot to the session's port lifecycle, with no
        // further calls needed.
        session.PortsActivated.AddAction(OnLoaded, 0);
        session.PortsDeactivated.AddAction(OnUnloaded, 0);
    }

    public static string FormatNameList(IEnumerable<string> allNames, IEnumerable<string> availableNames)
    {
        string available = string.Join(StringDecoder.GetString(1410061829), availableNames);
        // When no name is available, a fixed text takes the place of the empty list.
        return StringDecoder.GetString(1409896749) + string.Join(StringDecoder.GetString(1410061829), allNames) + StringDecoder.GetString(1409896791) + (available.Length == 0 ? StringDecoder.GetString(1410040357) : available);
    }

    public static string VariableName(int index)
    {
        return $"{StringDecoder.GetString(1409896806)}{index}";
    }

    public static string EventName(int index)
    {
        return $"{StringDecoder.GetString(1409896826)}{index}";
    }

    public static VariableEventHub Create(PerformanceSession session, int variableCount, int eventCount)
    {
        var hub = new VariableEventHub(session, variableCount, eventCount);
        session.RegisterExtension<VariableEventHub>(hub, null);
        return hub;
    }

    public IReadOnlyList<string> VariableNames()
    {
        return _variables.Keys.ToList();
    }

    public IReadOnlyList<string> EventNames()
    {
        return _events.Keys.ToList();
    }

    public bool IsAvailable(string name)
    {
        if (name == null)
            return false;

        // Variable names are checked before event names. An unknown name gives false.
        if (_variables.TryGetValue(name, out var slot))
            return slot.Variable.IsAttached();

        return _events.TryGetValue(name, out var binding) && binding.Handler.IsLoaded();
    }

    public void Write(string name, byte[] data, long? time)
    {
        var slot = GetVariableSlot(name);
        // An unknown name throws ArgumentException from GetVariableSlot. A known but unattached
        // variable throws InvalidOperationException here.
        if (!slot.Variable.IsAttached())
            throw new InvalidOperationException(StringDecoder.GetString(1409896845) + name + StringDecoder.GetString(1409896868));

        if (time.HasValue)
        {
            slot.Store.SendMessageAtTime(data, time.Value);
            return;
        }
        slot.Store.SendMessage(data);
    }

    public int GetPendingCount(string name)
    {
        var slot = GetVariableSlot(name);
        // Example: with 5 messages queued and a read mark of 3, this returns 2.
        return slot.Store.GetQueuedCount() - slot.readMark;
    }

    public void MarkRead(string name)
    {
        var slot = GetVariableSlot(name);
        slot.readMark = slot.Store.GetQueuedCount();
    }

    public IReadOnlyList<TimedEvent> ReadItems(string name)
    {
        var binding = GetEventBinding(name);
        // Drained events are added to Items, so repeated reads return everything since the last
        // ClearItems. The returned array is a copy.
        binding.Items.AddRange(binding.Target.DrainEvents());
        return binding.Items.ToArray();
    }

    public void ClearItems(string name)
    {
        var binding = GetEventBinding(name);
        binding.Target.Reset();
        binding.Items.Clear();
    }

    public int CountItems(string name)
    {
        // This reads the target's own length, not the number of events gathered in Items.
        return GetEventBinding(name).Target.GetLength();
    }

    private VariableSlot GetVariableSlot(string name)
    {
        if (name == null || !_variables.TryGetValue(name, out var slot))
        {
            // The error message lists every valid variable name.
            throw new ArgumentException($"{StringDecoder.GetString(1410061592)}{name}{StringDecoder.GetString(1409896956)}{string.Join(StringDecoder.GetString(1410061829), VariableNames())}{StringDecoder.GetString(1409896496)}", StringDecoder.GetString(1409896511));
        }
        return slot;
    }

    private EventBinding GetEventBinding(string name)
    {
        if (name == null || !_events.TryGetValue(name, out var binding))
        {
            throw new ArgumentException($"{StringDecoder.GetString(1410061592)}{name}{StringDecoder.GetString(1409896516)}{string.Join(StringDecoder.GetString(1410061829), EventNames())}{StringDecoder.GetString(1409896496)}", StringDecoder.GetString(1409896575));
        }
        return binding;
    }

    private void OnLoaded()
    {
        foreach (var slot in _variables.Values)
        {
            slot.Variable.Attach();
        }
        foreach (var binding in _events.Values)
        {
            binding.Handler.Load();
        }

        var names = VariableNames().Concat(EventNames()).ToList();
        // The log lists all names and then the ones that became available after attaching and
        // loading.
        AppLogger.Log(FormatNameList(names, names.Where(IsAvailable)));
    }

    private void OnUnloaded()
    {
        foreach (var slot in _variables.Values)
        {
            slot.Variable.Detach();
        }
        foreach (var binding in _events.Values)
        {
            binding.Handler.Unload();
        }
    }

    private sealed record EventBinding(PluginSlot Handler, NativeObject Target)
    {
        /// <summary>
        /// This list of gathered events is mutable state held outside the record's positional
        /// members.
        /// </summary>
        public readonly List<TimedEvent> Items = new List<TimedEvent>();
    }

    private sealed record VariableSlot(Subscription Variable, MidiEventSender Store)
    {
        /// <summary>
        /// Starts at 0 and is moved forward only by MarkRead.
        /// </summary>
        public int readMark;
    }
}
