/*
 * Connects a MIDI event filter, held in a MidiHook, to the binding system, and lets a learn
 * session fill that filter from incoming MIDI. The EventKind, Channel and Index properties read
 * and write the hook directly and call NotifyChanged. RaiseIndexChanged and ResolveBinding both go
 * through StartObserving, which configures the hook and adds it to the host returned by
 * appHostFunc. RaiseReset and Unbind undo this through StopObserving. Incoming events reach
 * WatcherCallback, which publishes their value and works with GetCompletionAction in Blocking
 * mode, while Subscribe starts learning, where a MessageForwarder feeds LearnCallback and then
 * OnLearnEvent until CancelLearn tears it down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cantabile.Bindings;
using Cantabile.Core;
using Topten.JsonKit;

internal sealed class MidiHookBinding : BindingPoint, IValueLookup, INameHolder, IStringResolver, ISessionService, IBindingSource, IBindingPoint, IAudioHost, FilterHost, IFlagged
{
    public MidiHookBinding(Func<ObservableItemHost> appHostFunc)
    {
        this.appHostFunc = appHostFunc;
    }

    MidiHookRoutingMode routingMode;
    bool fullBidiMode;
    Func<ObservableItemHost> appHostFunc;
    /// <summary>
    /// Shared by all instances and incremented atomically in ResolveBinding, so each resolved
    /// binding gets its own nonzero id; the watcher path passes 0 instead, and Unbind puts the hook
    /// back to 0.
    /// </summary>
    static long s_objId;
    bool active;
    ObservableItemHost host;
    /// <summary>
    /// True only while WatcherCallback is inside PublishValue; it blocks re-entry and tells
    /// GetCompletionAction that a publish is under way.
    /// </summary>
    bool m_Updating;
    /// <summary>
    /// Set when GetCompletionAction has handed out a deferred invalidation during the current
    /// publish, so WatcherCallback does not invalidate the owner a second time.
    /// </summary>
    bool m_weBlocked;
    Action m_LearnCallback;
    MessageForwarder m_learnForwarder;
    MidiEventSubscriber m_learnSubscriber;
    /// <summary>
    /// Holds the filter state (event kind, note or controller, channel) that the properties read
    /// and write, and is the item added to and removed from the host.
    /// </summary>
    MidiHook hook = new MidiHook();

    public override bool CanWrite()
    {
        return true;
    }

    [Json("event")]
    [SourceLine("Event", 38, Scope = ParameterEditorKind.Popup)]
    public MidiCompositeEventKind EventKind
    {
        get => hook.GetEventKind();
        set
        {
            // The filter is only adjusted when the kind really changes: program or transport kinds
            // get -1, other kinds keep their index unless it is negative, which becomes 0. For
            // example, going from ProgramChange with index -1 to Note gives index 0.
            if (value != hook.GetEventKind())
            {
                if (!MidiCompositeEvent2.IsProgramOrTransport(value))
                {
                    if (hook.GetNoteFilter() < 0)
                        hook.SetNoteFilter(0);
                }
                else
                {
                    hook.SetNoteFilter(-1);
                }
            }
            hook.SetEventKind(value);
            NotifyChanged();
        }
    }

    [Json("channel")]
    public int Channel
    {
        get => hook.GetChannelFilter();
        set
        {
            hook.SetChannelFilter(value);
            NotifyChanged();
        }
    }

    [Json("controller")]
    public int Index
    {
        get => hook.GetNoteFilter();
        set
        {
            hook.SetNoteFilter(value);
            NotifyChanged();
        }
    }

    [SourceLine("$(controllerNumberName)", 83)]
    public MidiCompositeEvent EventSpec
    {
        get
        {
            return new MidiCompositeEvent(hook.GetEventKind(), hook.GetNoteFilter(), hook.GetChannelFilter(), MidiCompositeEvent2.IsProgramOrTransport(EventKind) ? StringDecoder.GetString(1410065437) : null, true);
        }
        set
        {
            // Events carrying SysEx data are rejected; otherwise FirstData becomes the note filter
            // and SecondData the channel filter, and the event kind stays as it is.
            if (value.SysExData != null)
                throw new InvalidOperationException();

            hook.SetNoteFilter(value.FirstData);
            hook.SetChannelFilter(value.SecondData);
            NotifyChanged();
        }
    }

    public override bool IsBindingValid()
    {
        return fullBidiMode;
    }

    string INameHolder.GetName()
    {
        // Builds the name from up to three parts: the kind's display name, a value label when the
        // kind has values, and channel text when the kind has a unit suffix. A negative index on a
        // program or transport kind shows a fixed label instead of a value label.
        var parts = new List<string>();
        string kindName = MidiCompositeEvent2.GetDisplayName(EventKind);
        if (kindName != null)
        {
            parts.Add(kindName);
            if (MidiCompositeEvent2.GetMaxValue(EventKind) > 0)
            {
                if (MidiCompositeEvent2.IsProgramOrTransport(EventKind) && Index < 0)
                    parts.Add(StringDecoder.GetString(1410065437));
                else
                    parts.Add(MidiCompositeEvent2.GetValueLabel(EventKind, Index));
            }

            string suffix = MidiCompositeEvent2.GetUnitSuffix(EventKind);
            if (suffix != null)
            {
                // Channel is stored 0-based and shown 1-based, so a stored 9 displays as 10; a
                // negative channel gets its own translated text.
                if (Channel >= 0)
                    parts.Add(string.Format(Localizer.Translate(StringDecoder.GetString(1410046516), null), suffix, Channel + 1));
                else
                    parts.Add(Localizer.Translate(StringDecoder.GetString(1410046533), null));
            }
        }

        // With no kind name there are no parts, and a fixed fallback name is returned instead of
        // the prefixed join.
        if (parts.Count == 0)
            return StringDecoder.GetString(1410046546);

        return StringDecoder.GetString(1410046568) + string.Join(StringDecoder.GetString(1410068699), parts);
    }

    [Json("routingMode")]
    [SourceLine("Routing Mode", 152, Scope = ParameterEditorKind.Popup)]
    public MidiHookRoutingMode RoutingMode
    {
        get => routingMode;
        set
        {
            routingMode = value;
            NotifyChanged();
        }
    }

    [Json("fullBidiMode")]
    [SourceLine("Bi-di Mode", 165, Scope = ParameterEditorKind.Popup)]
    public bool FullBidiMode
    {
        get => fullBidiMode;
        set
        {
            fullBidiMode = value;
            NotifyChanged();
        }
    }

    public override BindingPointKind GetKind()
    {
        // For these kinds, a specific index (0 or more) makes the binding a Command and a negative
        // index makes it a Value.
        switch (EventKind)
        {
            case MidiCompositeEventKind.Note:
            case MidiCompositeEventKind.NoteOff:
            case MidiCompositeEventKind.SongSelect:
                return Index >= 0 ? BindingPointKind.Command : BindingPointKind.Value;

            case MidiCompositeEventKind.ProgramChange:
                return Index >= 0 ? BindingPointKind.Command : BindingPointKind.Value;

            case MidiCompositeEventKind.BankedProgramChangeMask:
                // The mask kind is a Command only when none of the 0x80 bits of its three bytes is
                // set: 0x010203 gives Command, while 0x808080, as set during learning, gives
                // Value.
                return (Index & 0x808080) == 0 ? BindingPointKind.Command : BindingPointKind.Value;

            case MidiCompositeEventKind.BankedProgramChange:
                return Index >= 0 ? BindingPointKind.Command : BindingPointKind.Value;

            case MidiCompositeEventKind.SysEx:
                return BindingPointKind.Object;
        }

        // Every other kind is chosen by how many values it has: none gives a Command, one gives a
        // Switch, and more give a Value.
        switch (MidiCompositeEvent2.GetValueCount(EventKind, Index))
        {
            case 0:
                return BindingPointKind.Command;

            case 1:
                return BindingPointKind.Switch;

            default:
                return BindingPointKind.Value;
        }
    }

    public override bool CanRead()
    {
        return false;
    }

    /// <summary>
    /// The flag is true exactly when the routing mode is Suppress; clearing it selects Continue,
    /// whatever the mode was before.
    /// </summary>
    bool IFlagged.GetFlag()
    {
        return routingMode == MidiHookRoutingMode.Suppress;
    }

    void IFlagged.SetFlag(bool value)
    {
        RoutingMode = value ? MidiHookRoutingMode.Suppress : MidiHookRoutingMode.Continue;
    }

    public override Range2 GetRange()
    {
        // The range runs from 0 to one less than the value count, so a count of 128 gives 0 to
        // 127.
        return new Range2(0d, MidiCompositeEvent2.GetValueCount(EventKind, Index) - 1);
    }

    public override ParameterValueType GetCurrentKind()
    {
        switch (EventKind)
        {
            case MidiCompositeEventKind.BankedProgramChangeMask:
                return ParameterValueType.BankedProgramMask;

            case MidiCompositeEventKind.BankedProgramChange:
                return ParameterValueType.BankedProgramNumber;

            case MidiCompositeEventKind.ProgramChange:
                return ParameterValueType.ProgramNumber;

            case MidiCompositeEventKind.PitchBend:
                return ParameterValueType.PitchBend;

            default:
                return ParameterValueType.Integer;
        }
    }

    private ObservableItemHost StartObserving(int priority, MidiHookRoutingMode routingMode, Action<NoteEvent> handler, long objId)
    {
        // The hook is fully configured before it is added to the host. If appHostFunc returns
        // null, nothing is added, yet active is still set and host stays null.
        hook.SetCallback(handler);
        hook.SetOffset(objId);
        hook.SetPriority(priority);
        hook.SetRoutingMode(routingMode);
        hook.SetDeviceId(GetEditor().GetWindowId());

        var host = appHostFunc();
        host?.GetItems().Add(hook);

        this.active = true;
        this.host = host;

        return host;
    }

    private void StopObserving()
    {
        // Removes the hook from whatever owner it reports rather than from the stored host.
        hook.GetOwner()?.GetItems().Remove(hook);

        this.active = false;
        this.host = null;
    }

    public override bool IsCalculated()
    {
        // True only while observing and while IsReferenceChanged reports a change between the
        // stored host and what appHostFunc now gives.
        return active && IsReferenceChanged<ObservableItemHost>(host, appHostFunc);
    }

    public override void RaiseIndexChanged(int priority)
    {
        // When the editor's target has a binding source, Suppress is raised to Blocking, so
        // WatcherCallback and GetCompletionAction take their Blocking paths; this path also uses
        // id 0 and receives events through WatcherCallback.
        var mode = routingMode;
        if ((GetEditor().GetTarget()?.HasBindingSource() ?? false) && mode == MidiHookRoutingMode.Suppress)
            mode = MidiHookRoutingMode.Blocking;

        StartObserving(priority, mode, WatcherCallback, 0L);
        base.RaiseIndexChanged(priority);
    }

    public override void RaiseReset()
    {
        StopObserving();
        base.RaiseReset();
    }

    public override IWindowHandleHolder ResolveBinding(int priority, out long objId)
    {
        // Here Blocking is lowered to Suppress, no callback is set, and a fresh id is drawn.
        var hookRoutingMode = routingMode == MidiHookRoutingMode.Blocking ? MidiHookRoutingMode.Suppress : routingMode;
        objId = Interlocked.Increment(ref s_objId);
        return StartObserving(priority, hookRoutingMode, null, objId);
    }

    public override void Unbind(IWindowHandleHolder handle)
    {
        StopObserving();
        hook.SetOffset(0L);
    }

    private void WatcherCallback(NoteEvent message)
    {
        // A nested event that arrives during PublishValue is dropped; the finally block clears the
        // guard even if publishing throws.
        if (m_Updating)
            return;

        try
        {
            m_Updating = true;
            m_weBlocked = false;
            PublishValue(message.Value);
        }
        finally
        {
            m_Updating = false;
        }

        // In Blocking mode the owner is invalidated once: either here, or by the action
        // GetCompletionAction returned if one was handed out during the publish.
        if (!m_weBlocked && hook.GetRoutingMode() == MidiHookRoutingMode.Blocking)
        {
            hook.GetOwner()?.Invalidate();
        }
    }

    public override Action GetCompletionAction()
    {
        // An action is only produced during a Blocking publish; asking a second time in the same
        // publish throws. The owner is captured at the time of the call.
        if (m_Updating && hook != null && hook.GetRoutingMode() == MidiHookRoutingMode.Blocking)
        {
            if (m_weBlocked)
                throw new InvalidOperationException(StringDecoder.GetString(1410046603));

            m_weBlocked = true;

            var owner = hook.GetOwner();
            return () => owner.Invalidate();
        }

        return null;
    }

    object IValueLookup.LookupValue(string name)
    {
        // Three names map to item sources for popup editors; any other name throws
        // NotSupportedException.
        if (name == StringDecoder.GetString(1410070418))
            return new EventKindSource(this);

        if (name == StringDecoder.GetString(1410072513))
            return new RoutingModeSource(this);

        if (name == StringDecoder.GetString(1410070445))
            return new BoolSource(this);

        throw new NotSupportedException();
    }

    string IStringResolver.ResolveText(string name)
    {
        // One name gives the kind's category name, or a translated fallback when that is null; any
        // other name is returned with a fixed prefix.
        if (name == StringDecoder.GetString(1410046648))
            return MidiCompositeEvent2.GetCategoryName(EventKind) ?? Localizer.Translate(StringDecoder.GetString(1410046677), null);

        return StringDecoder.GetString(1410046692) + name;
    }

    public void Subscribe(Action callback)
    {
        // Refresh3 ends any earlier learn session and clears the callback, so the new callback has
        // to be stored after it. Without a parent item or default registry, the method returns
        // with the callback stored but nothing registered.
        Refresh3();
        m_LearnCallback = callback;

        var source = appHostFunc()?.GetParentItem();
        if (source == null || RegisteredListItem.DefaultRegistry == null)
            return;

        m_learnSubscriber = new MidiEventSubscriber();
        var forwarder = new MessageForwarder();
        forwarder.SetName(StringDecoder.GetString(1410046700));
        forwarder.SetSource(source);
        forwarder.SetCallback(LearnCallback);
        m_learnForwarder = forwarder;
        m_learnForwarder.Register();

        // A delayed post cancels learning five seconds on, the time a learn popup waits for a
        // note. CancelLearn removes that post if learning ends first.
        AppHost.GetInstance().GuiSyncContext.PostDelayed(CancelLearn, 5000);
    }

    public void Refresh3()
    {
        // Clearing the callback first makes OnLearnEvent ignore anything still on its way.
        m_LearnCallback = null;
        CancelLearn();
    }

    void CancelLearn()
    {
        // The null check makes repeated calls, including the delayed post after a manual cancel,
        // do nothing. The forwarder is unregistered and detached before it is disposed.
        if (m_learnForwarder == null)
            return;

        AppHost.GetInstance().GuiSyncContext.CancelDelayed(CancelLearn);
        m_learnForwarder.Unregister();
        m_learnForwarder.SetCallback(null);
        m_learnForwarder.SetSource(null);
        m_learnForwarder.Dispose();
        m_learnForwarder = null;
        m_learnSubscriber.Dispose();
        m_learnSubscriber = null;
    }

    private void OnLearnEvent(MidiCompositeEvent2 e)
    {
        // Setting EventKind first runs that setter's index adjustment, which the cases below then
        // overwrite.
        if (m_LearnCallback == null)
            return;

        EventKind = e.Kind;
        Channel = e.Channel;

        switch (e.Kind)
        {
            case MidiCompositeEventKind.Note:
                // Notes and program changes report twice: first with index -1, then with the
                // specific value, so the callback sees both forms.
                Index = -1;
                m_LearnCallback?.Invoke();
                Index = e.Value;
                m_LearnCallback?.Invoke();
                return;

            case MidiCompositeEventKind.ProgramChange:
                Index = -1;
                m_LearnCallback?.Invoke();
                Index = e.Parameter;
                m_LearnCallback?.Invoke();
                return;

            case MidiCompositeEventKind.BankedProgramChange:
                EventKind = MidiCompositeEventKind.BankedProgramChangeMask;
                // 0x808080 is reported first, which GetKind treats as a Value.
                Index = 0x808080;
                m_LearnCallback?.Invoke();
                // Packs the three 7-bit fields of the banked program number into separate bytes:
                // 16643 (1, 2, 3) becomes 0x010203, which GetKind treats as a Command.
                Index = (((e.Parameter >> 14) & 127) << 16) | (((e.Parameter >> 7) & 127) << 8) | (e.Parameter & 127);
                m_LearnCallback?.Invoke();
                return;

            default:
                Index = e.Value;
                m_LearnCallback?.Invoke();
                return;
        }
    }

    bool FilterHost.DisplayProperty(string name)
    {
        // The bi-di property is enabled only when the binding slot editing it is bidirectional. All
        // other properties are always enabled.
        return name != StringDecoder.GetString(1410070445) || (GetEditor() is BindingSlot slot && slot.GetBidirectional());
    }

    private void LearnCallback(MidiMessage message)
    {
        // The null check drops messages once CancelLearn has cleared the subscriber.
        m_learnSubscriber?.Subscribe(message, OnLearnEvent);
    }

    /// <summary>
    /// Offers only Continue and Suppress as choices, but can still name Blocking and other values.
    /// </summary>
    private sealed class RoutingModeSource : IKeyedItems
    {
        private MidiHookBinding owner;

        public RoutingModeSource(MidiHookBinding owner)
        {
            this.owner = owner;
        }

        IEnumerable<object> IKeyedItems.GetItems()
        {
            yield return MidiHookRoutingMode.Continue;
            yield return MidiHookRoutingMode.Suppress;
        }

        string IKeyedItems.GetItemKey(object item)
        {
            switch ((MidiHookRoutingMode)item)
            {
                case MidiHookRoutingMode.Continue:
                    return Localizer.Translate(StringDecoder.GetString(1410046953), null);

                case MidiHookRoutingMode.Suppress:
                    return Localizer.Translate(StringDecoder.GetString(1410046970), null);

                case MidiHookRoutingMode.Blocking:
                    return Localizer.Translate(StringDecoder.GetString(1410046475), null);

                default:
                    return Localizer.Translate(StringDecoder.GetString(1410071859), null);
            }
        }
    }

    /// <summary>
    /// Supplies false then true, with a translated label for each.
    /// </summary>
    private sealed class BoolSource : IKeyedItems
    {
        private MidiHookBinding owner;

        public BoolSource(MidiHookBinding owner)
        {
            this.owner = owner;
        }

        IEnumerable<object> IKeyedItems.GetItems()
        {
            yield return false;
            yield return true;
        }

        string IKeyedItems.GetItemKey(object item)
        {
            if ((bool)item)
                return Localizer.Translate(StringDecoder.GetString(1410046865), null);

            return Localizer.Translate(StringDecoder.GetString(1410046913), null);
        }
    }

    /// <summary>
    /// Lists the selectable event kinds under their display names.
    /// </summary>
    private sealed class EventKindSource : IKeyedItems
    {
        private MidiHookBinding owner;

        public EventKindSource(MidiHookBinding owner)
        {
            this.owner = owner;
        }

        IEnumerable<object> IKeyedItems.GetItems()
        {
            return MidiCompositeEvent2.SelectableKinds.Select(kind => (object)kind);
        }

        string IKeyedItems.GetItemKey(object item)
        {
            return MidiCompositeEvent2.GetDisplayName((MidiCompositeEventKind)item);
        }
    }
}
