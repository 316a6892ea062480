/*
 * Connects managed objects to a native counterpart and exposes application events as bindable
 * points. NativeBindingHost creates a native object and forwards each property set, list change
 * and record read or write through InvokeNative with an integer selector; getters return managed
 * copies of the last values set, without asking native code. SoundControlBindings builds binding
 * points in factory methods marked with ActionAttribute. Each point subscribes to a host event
 * when it is given a priority and unsubscribes on reset. Key range bytes are rebuilt from route
 * configs and published only when they change.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// Implements three handle interfaces, each answering from a different native selector, so one
/// native object can act as source, indexed target and window holder at once.
/// </summary>
internal sealed class NativeBindingHost: RegisteredListItem, IHandleSource, IIndexedHandle, IWindowHandleHolder
{
    /// <summary>
    /// Mutations of this list reach native code through the callbacks wired in the constructor; the
    /// list holds item wrappers, while native code receives only their handles.
    /// </summary>
    ObservableList<RegisteredListItem> items = new();


    /// <summary>
    /// Keeps the callback delegate referenced for the lifetime of the host; a delegate passed only
    /// as a call argument could be collected while native code still holds it.
    /// </summary>
    private NativeIndexCallback callback;
    /// <summary>
    /// List hooks are attached before the native callback is registered, so changes made to the
    /// list after construction are forwarded. A move is reported as the (from, to) index pair
    /// through SetIntValue.
    /// </summary>
    public NativeBindingHost() : base(NativeInterop.Interop_Construct((NativeFunction)45, 0))
    {
        items.onItemAdded = this.OnItemAdded;
        items.onItemRemoved = this.OnItemRemoved;
        items.onItemReplaced = this.OnItemReplaced;
        items.onItemMoved = (int from, int to) => SetIntValue(from, to);
        callback = new NativeIndexCallback(OnNativeCallback);
        InvokeNative(0, callback);
    }
    /// <summary>
    /// Maps notification kinds 0 to 4 onto the handlers below; any other kind is ignored, and the
    /// data pointer is not read for any kind.
    /// </summary>
    private void OnNativeCallback(int kind, nint data) { switch(kind) { case 0: OnInitialized2(); break; case 1: OnShutdown(); break; case 2: OnSuspend(); break; case 3: OnResume(); break; case 4: OnRefresh(); break; } }
    /// <summary>
    /// These handlers have empty bodies, so native notifications currently have no managed effect.
    /// </summary>
    protected void OnInitialized2() { }
    protected void OnShutdown() { }
    protected void OnSuspend() { }
    protected void OnResume() { }
    protected void OnRefresh() { }

    public ObservableList<RegisteredListItem> GetItems() => items;
    private IHandleSource source;
    public IHandleSource GetSource() => source;
    /// <summary>
    /// The assignment is evaluated as the call argument, so the field already holds the new value
    /// even if the native call then throws; the same pattern is used by the setters below.
    /// </summary>
    public void SetSource(IHandleSource value) => InvokeNative(3, HandleExtensions.ToHandle(source = value));

    private IIndexedHandle target;
    public IIndexedHandle GetTarget() => target;
    public void SetTarget(IIndexedHandle value) => InvokeNative(4, NativeHandleExtensions2.ToNativeHandle(target = value));

    private IWindowHandleHolder owner;
    public IWindowHandleHolder GetOwner() => owner;
    public void SetOwner(IWindowHandleHolder value) => InvokeNative(14, NativeHandleExtensions.ToIntPtr(owner = value));

    private ControlKind kind;
    public ControlKind GetKind() => kind;
    /// <summary>
    /// The enum goes to native code as its underlying int.
    /// </summary>
    public void SetKind(ControlKind value) => InvokeNative(5, (int)(kind = value));

    private int mode;
    public int GetMode() => mode;
    public void SetMode(int value) => InvokeNative(6, mode = value);


    /// <summary>
    /// Uses a two-step protocol on selector 7: index -1 returns the record count, then each index
    /// 0..count-1 fills a stack packet through its pointer. With a count of 3, the method makes
    /// four native calls and returns 3 messages. The pointer is valid only during each call.
    /// </summary>
    public unsafe MidiMessage[] ReadRecords() { int count = (int)InvokeNative(7, -1); MidiMessage[] result = new MidiMessage[count]; for(int i = 0; i < count; i++) { MidiEventPacket packet = new(); InvokeNative(7, i, (nint)(&packet)); result[i] = MidiMessage.FromNative(ref packet); } return result; }
    /// <summary>
    /// ToNative may attach a payload blob; the finally block releases it after the native call even
    /// if that call throws, so native code must not keep the payload pointer.
    /// </summary>
    public unsafe void WriteRecord(MidiMessage message) { MidiEventPacket packet = message.ToNative(); try { InvokeNative(8, (nint)(&packet)); } finally { if(packet.Payload != nint.Zero) { NativeInterop.BlobRelease(packet.Payload); } } }
    /// <summary>
    /// The bool goes into the record as an int, 1 for true and 0 for false, because the layout is
    /// shared with native code.
    /// </summary>
    public unsafe void WriteValue(long ticks, double value, int channel, bool enabled) { NativeValueRecord record = new() { ticks = ticks, value = value, channel = channel, enabled = enabled ? 1 : 0 }; InvokeNative(13, (nint)(&record)); }
    /// <summary>
    /// Same count-then-index protocol as ReadRecords, on selector 15; a nonzero enabled field
    /// becomes true.
    /// </summary>
    public unsafe Measurement[] ReadValues() { int count = (int)InvokeNative(15, -1); Measurement[] result = new Measurement[count]; for(int i = 0; i < count; i++) { NativeValueRecord record = new(); InvokeNative(15, i, (nint)(&record)); result[i] = new(record.ticks, record.value, record.channel, record.enabled != 0); } return result; }

    /// <summary>
    /// Native code fills length and data in the descriptor, and a zero return throws. The span
    /// points straight at native memory with length counted in floats, so it is only usable while
    /// the native side keeps that buffer.
    /// </summary>
    public unsafe System.Span<float> GetFloatParameters(int index) { SpanDescriptor descriptor = new() { Index = index, isDouble = false }; if(InvokeNative(10, (nint)(&descriptor)) == nint.Zero) { throw new System.InvalidOperationException(StringDecoder.GetString(1410033756)); } return new System.Span<float>((void*)descriptor.data, descriptor.length); }

    /// <summary>
    /// Shares selector 10 with the float version; the isDouble flag alone tells native code which
    /// element type to describe.
    /// </summary>
    public unsafe System.Span<double> GetDoubleParameters(int index) { SpanDescriptor descriptor = new() { Index = index, isDouble = true }; if(InvokeNative(10, (nint)(&descriptor)) == nint.Zero) { throw new System.InvalidOperationException(StringDecoder.GetString(1410033756)); } return new System.Span<double>((void*)descriptor.data, descriptor.length); }

    private int revision;
    public int GetRevision() => revision;
    /// <summary>
    /// The revision is also what IIndexedHandle.GetIndex reports.
    /// </summary>
    public void SetRevision(int value) => InvokeNative(9, revision = value);
    /// <summary>
    /// Selector 11 returns value buffers, whereas selector 10 returns parameter buffers; the span
    /// lifetime rule is the same.
    /// </summary>
    public unsafe System.Span<float> GetFloatValues(int index) { SpanDescriptor descriptor = new() { Index = index, isDouble = false }; if(InvokeNative(11, (nint)(&descriptor)) == nint.Zero) { throw new System.InvalidOperationException(StringDecoder.GetString(1410033756)); } return new System.Span<float>((void*)descriptor.data, descriptor.length); }

    public unsafe System.Span<double> GetDoubleValues(int index) { SpanDescriptor descriptor = new() { Index = index, isDouble = true }; if(InvokeNative(11, (nint)(&descriptor)) == nint.Zero) { throw new System.InvalidOperationException(StringDecoder.GetString(1410033756)); } return new System.Span<double>((void*)descriptor.data, descriptor.length); }
    /// <summary>
    /// Each explicit handle accessor asks native code afresh rather than caching a handle.
    /// </summary>
    nint IIndexedHandle.GetHandle2() => InvokeNative(2);
    int IIndexedHandle.GetIndex() => GetRevision();
    nint IHandleSource.GetHandle2() => InvokeNative(1);
    nint IWindowHandleHolder.GetHandle2() => InvokeNative(12);

    /// <summary>
    /// Adds and removes send the affected item's handle together with its index.
    /// </summary>
    private void OnItemAdded(int index, RegisteredListItem item) => SetPointerValue(index, item.GetHandle3());
    private void OnItemRemoved(int index, RegisteredListItem item) => SetPointerRef(index, item.GetHandle3());
    /// <summary>
    /// The handle is read from the list slot at the index rather than from the callback's item
    /// argument.
    /// </summary>
    private void OnItemReplaced(int index, RegisteredListItem item) => SetPointerHook(index, items[index].GetHandle3());
    /// <summary>
    /// Field order and types must match what native code reads and writes: Index and isDouble are
    /// inputs, while length and data are filled in by the native call.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)] private struct SpanDescriptor { public int Index; public bool isDouble; public int length; public nint data; }
    /// <summary>
    /// Shared layout for one timestamped value; enabled is stored as an int so both sides agree on
    /// its size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)] private struct NativeValueRecord { public long ticks; public double value; public int channel; public int enabled; }
}

/// <summary>
/// Each ActionAttribute factory builds one bindable point; points with an IndexSetter attach to a
/// host event at the given priority and detach in their ResetHandler.
/// </summary>
internal sealed class SoundControlBindings: ValueBinding
{
    AppHost host;
    PrioritizedEvent keyRangeChanged = new();
    /// <summary>
    /// Remains null until the first route change arrives, so the key range point can report null
    /// before then.
    /// </summary>
    byte[]? keyRangeData;
    /// <summary>
    /// Subscribes at priority 0, so key range data is rebuilt from every route list the host
    /// reports.
    /// </summary>
    public SoundControlBindings(AppHost appHost) : base(StringDecoder.GetString(1410069306), Localizer.Translate(StringDecoder.GetString(1410066318), null)) { host = appHost; host.setListSongsChanged.AddHandler(this.OnRoutesChanged, 0); }
    /// <summary>
    /// A command point with only a value setter: it runs the restart when driven but never
    /// publishes anything.
    /// </summary>
    [ActionAttribute("restartEngine", "Restart Engine")] private IBindingTarget CreateRestartEngine() { BindingPoint point; point = new(); point.SetPointKind(Cantabile.Bindings.BindingPointKind.Command); point.ValueSetter = value => host.RestartEngine(); return point; }

    /// <summary>
    /// The add and remove calls receive delegates to the same local function over the same closure,
    /// so they compare equal and RemoveAction can find the registered action. Firing publishes 1.
    /// </summary>
    [ActionAttribute("allSoundsOff", "All Sounds Off")] private BindingHandle CreateAllSoundsOff() { BindingPoint point = new(); point.SetPointKind(Cantabile.Bindings.BindingPointKind.Command); point.ValueSetter = value => host.AllSoundsOff(); point.IndexSetter = priority => host.allSoundsOffEvent.AddAction(Fire, priority); point.ResetHandler = () => host.allSoundsOffEvent.RemoveAction(Fire); void Fire() => point.PublishValue(1); return point; }

    [ActionAttribute("resetAll", "Reset All")] private BindingHandle CreateResetAll() { BindingPoint point = new(); point.SetPointKind(Cantabile.Bindings.BindingPointKind.Command); point.ValueSetter = value => host.ResetAll(); point.IndexSetter = priority => host.resetAllEvent.AddAction(Fire, priority); point.ResetHandler = () => host.resetAllEvent.RemoveAction(Fire); void Fire() => point.PublishValue(1); return point; }

    /// <summary>
    /// An object point whose value is the current byte array; it republishes whenever
    /// keyRangeChanged is invoked.
    /// </summary>
    [ActionAttribute("keyRangeData", "Key Range Data")] private IBindingSource CreateKeyRangeData() { BindingPoint point = new(); point.SetPointKind(Cantabile.Bindings.BindingPointKind.Object); point.ObjectGetter = () => keyRangeData; point.IndexSetter = priority => keyRangeChanged.AddAction(point.PublishObject, priority); point.ResetHandler = () => keyRangeChanged.RemoveAction(point.PublishObject); return point; }

    [ActionAttribute("stringExpression", "String Expression")] private IBindingSource CreateStringExpression() => new StringExpressionPoint();
    /// <summary>
    /// Publishes once per host startup event; it has no value setter, so it acts only as a source.
    /// </summary>
    [ActionAttribute("applicationStart", "Application Start")] private IBindingSource CreateApplicationStart() { BindingPoint point = new(); point.SetPointKind(Cantabile.Bindings.BindingPointKind.Command); point.IndexSetter = priority => host.startupEvent.AddAction(point.PublishOne, priority); point.ResetHandler = () => host.startupEvent.RemoveAction(point.PublishOne); return point; }

    [ActionAttribute("applicationStop", "Application Stop")] private IBindingSource CreateApplicationStop() { BindingPoint point = new(); point.SetPointKind(Cantabile.Bindings.BindingPointKind.Command); point.IndexSetter = priority => host.shutdownEvent.AddAction(point.PublishOne, priority); point.ResetHandler = () => host.shutdownEvent.RemoveAction(point.PublishOne); return point; }

    /// <summary>
    /// Publishing follows the host's port activation event; the stop point below mirrors it with
    /// deactivation.
    /// </summary>
    [ActionAttribute("engineStart", "Engine Start")] private IBindingSource CreateEngineStart() { BindingPoint point = new(); point.SetPointKind(Cantabile.Bindings.BindingPointKind.Command); point.IndexSetter = priority => host.PortsActivated.AddAction(point.PublishOne, priority); point.ResetHandler = () => host.PortsActivated.RemoveAction(point.PublishOne); return point; }

    [ActionAttribute("engineStop", "Engine Stop")] private IBindingSource CreateEngineStop() { BindingPoint point = new(); point.SetPointKind(Cantabile.Bindings.BindingPointKind.Command); point.IndexSetter = priority => host.PortsDeactivated.AddAction(point.PublishOne, priority); point.ResetHandler = () => host.PortsDeactivated.RemoveAction(point.PublishOne); return point; }

    /// <summary>
    /// Emits three bytes per route: color, low key, high key. An Auto color takes the target
    /// object's color, or 0 when the target is not found. Two routes give 6 bytes. Listeners are
    /// notified only when the new array differs from the previous one. The first call always
    /// notifies, because the previous value is null, even for an empty route list.
    /// </summary>
    private void OnRoutesChanged(List<RouteConfig> routes) { List<byte> bytes = new(); foreach(RouteConfig route in routes) { if(route.GetKeyRangeColor() == Cantabile.BasicColor.Auto) { RoutableObject? target = route.GetRoute().GetDocument().FindObject(route.GetTargetKind(), route.GetTargetName()); if(target != null) { bytes.Add((byte)target.Color); } else { bytes.Add(0); } } else { bytes.Add((byte)route.GetKeyRangeColor()); } bytes.Add((byte)route.KeyRangeMin); bytes.Add((byte)route.KeyRangeMax); } byte[]? previous = keyRangeData; keyRangeData = bytes.ToArray(); if(!ArraysEqual(keyRangeData, previous)) { keyRangeChanged.Invoke(); } }

    /// <summary>
    /// Two nulls count as equal and exactly one null as unequal; otherwise arrays are compared by
    /// length and then element by element.
    /// </summary>
    private bool ArraysEqual(byte[]? first, byte[]? second) { if(first == null && second == null) { return true; } if(first == null || second == null) { return false; } if(first.Length != second.Length) { return false; } for(int i = 0; i < first.Length; i++) { if(first[i] != second[i]) { return false; } } return true; }

    [ActionAttribute("modifier", "Modifier")] private BindingHandle CreateModifier() => new ModifierPoint();
    /// <summary>
    /// A switch bound to a single bit of the native host's mode, with the bit chosen by Modifier.
    /// </summary>
    private sealed class ModifierPoint: BindingPoint, INameHolder, IValueLookup
    {
        [Json("modifier"), SourceLine("Modifier", 278, Scope = ParameterEditorKind.Popup)] public int Modifier { get => modifier; set { modifier = value; NotifyChanged(); } }
        private int modifier;
        public override Cantabile.Bindings.BindingPointKind GetKind() => Cantabile.Bindings.BindingPointKind.Switch;
        /// <summary>
        /// A value above half sets the bit and anything else clears it. With modifier 2 the mask is
        /// 4, so mode 1 becomes 5 when on, and 5 becomes 1 when off.
        /// </summary>
        public override void SetValue(double value) { NativeHost nativeHost = NativeHost.Current; if(ValueBinding.IsAboveHalf(value)) { nativeHost.SetMode(nativeHost.GetMode() | 1u << modifier); } else { nativeHost.SetMode(nativeHost.GetMode() & ~(1u << modifier)); } }
        public override double GetValue() => ((int)NativeHost.Current.GetMode() & 1 << modifier) == 0 ? 0 : 1;
        /// <summary>
        /// The mode listener is registered before the base class handles the priority;
        /// RaiseReset removes it with the same handler, so both must keep passing the same
        /// method.
        /// </summary>
        public override void RaiseIndexChanged(int priority) { NativeHost.Current.modeChanges.AddHandler(OnModeChanged, priority); base.RaiseIndexChanged(priority); }
        public override void RaiseReset() { NativeHost.Current.modeChanges.RemoveHandler(OnModeChanged); base.RaiseReset(); }
        /// <summary>
        /// Publishes only when this point's own bit changes. With mask 4, old mode 5 and new mode 1
        /// publish 0, while a change from 5 to 7 publishes nothing.
        /// </summary>
        private void OnModeChanged(uint oldMode, uint newMode) { uint mask = 1u << modifier; if((oldMode & mask) != (newMode & mask)) { PublishValue((newMode & mask) == 0 ? 0 : 1); } }
        /// <summary>
        /// Only the one choices key is supported; any other key throws.
        /// </summary>
        object IValueLookup.LookupValue(string key) { if(key == StringDecoder.GetString(1410066246)) { return new ModifierChoices(this); } throw new NotImplementedException(); }
        internal sealed class ModifierChoices: IKeyedItems
        {
            ModifierPoint owner;
            public ModifierChoices(ModifierPoint point) => owner = point;
            /// <summary>
            /// Offers modifiers 0 to 3; GetItemKey shows each one as a 1-based number.
            /// </summary>
            IEnumerable<object> IKeyedItems.GetItems() { for(int i = 0; i < 4; i++) { yield return i; } }
            string IKeyedItems.GetItemKey(object item) => string.Format(StringDecoder.GetString(1410066233), (int)item + 1);
        }
        /// <summary>
        /// The name shows the modifier number 1-based, matching the choices list.
        /// </summary>
        string INameHolder.GetName() { string text = $"{StringDecoder.GetString(1410057067)}{modifier + 1}"; return StringDecoder.GetString(1410071374) + text; }
    }

    [ActionAttribute("userTrigger", "User Trigger")] private BindingHandle CreateUserTrigger() => new TriggerNumberPoint();
    /// <summary>
    /// A trigger point that fires a numbered user trigger or listens for one.
    /// </summary>
    private sealed class TriggerNumberPoint: BindingPoint, INameHolder
    {
        [Json("triggerNumber"), SourceLine("Trigger Number", 385, Scope = ParameterEditorKind.TriggerNumber)] public int TriggerNumber { get => triggerNumber; set { triggerNumber = value; NotifyChanged(); } }
        /// <summary>
        /// -1 means unassigned: the point then carries the trigger number as a value instead of
        /// acting as a fixed command.
        /// </summary>
        private int triggerNumber = -1;
        public override Cantabile.Bindings.BindingPointKind GetKind() => triggerNumber < 0 ? Cantabile.Bindings.BindingPointKind.Value : Cantabile.Bindings.BindingPointKind.Command;
        public override Range2 GetRange() => new Range2(0, 127);
        public override ParameterValueType GetCurrentKind() => ParameterValueType.Integer;
        /// <summary>
        /// When unassigned, the incoming value becomes the trigger number, truncated toward zero,
        /// so 12.7 fires trigger 12.
        /// </summary>
        public override void SetValue(double value) { if(triggerNumber < 0) { AppHost.GetInstance().FireUserTrigger((int)value); } else { AppHost.GetInstance().FireUserTrigger(triggerNumber); } }
        public override void RaiseIndexChanged(int priority) { AppHost.GetInstance().userTriggerEvent.AddHandler(OnUserTrigger, priority); base.RaiseIndexChanged(priority); }
        public override void RaiseReset() { AppHost.GetInstance().userTriggerEvent.RemoveHandler(OnUserTrigger); base.RaiseReset(); }
        /// <summary>
        /// Only exactly -1 acts as a wildcard here, whereas GetKind and SetValue test for any
        /// negative number.
        /// </summary>
        private void OnUserTrigger(int number) { if(triggerNumber == -1 || triggerNumber == number) { PublishValue(number); } }
        /// <summary>
        /// For an unassigned trigger, the text depends on IsReady; otherwise it is a fixed prefix
        /// plus the trigger number.
        /// </summary>
        string INameHolder.GetName() { string text = triggerNumber < 0 ? this.IsReady() ? Localizer.Translate(StringDecoder.GetString(1410065437), null) : Localizer.Translate(StringDecoder.GetString(1410066298), null) : StringDecoder.GetString(1410057067) + triggerNumber.ToString(); return StringDecoder.GetString(1410071374) + text; }
    }

    [ActionAttribute("manualInvoke", "Manual Invoke")] private IBindingSource CreateManualInvoke() => new DataKindPoint();
    /// <summary>
    /// A manually invoked source whose kind, range and value type all follow the chosen DataKind.
    /// </summary>
    private sealed class DataKindPoint: BindingPoint, INameHolder, IValueLookup
    {
        [Json("kind"), SourceLine("Data Kind", 476, Scope = ParameterEditorKind.Popup)] public KeyDataKind DataKind { get => dataKind; set { dataKind = value; NotifyChanged(); } }
        private KeyDataKind dataKind;
        /// <summary>
        /// Command and Switch map to their own point kinds; every other data kind is a plain value.
        /// </summary>
        public override Cantabile.Bindings.BindingPointKind GetKind() => dataKind switch { KeyDataKind.Command => Cantabile.Bindings.BindingPointKind.Command, KeyDataKind.Switch => Cantabile.Bindings.BindingPointKind.Switch, _ => Cantabile.Bindings.BindingPointKind.Value };
        /// <summary>
        /// Only the four numeric kinds have a range; Command, Switch, program numbers, Index and
        /// GainLevel throw here.
        /// </summary>
        public override Range2 GetRange() => dataKind switch { KeyDataKind.FloatZeroToOne => new Range2(0, 1), KeyDataKind.FloatBalance => new Range2(-1, 1), KeyDataKind.Integer128 => new Range2(0, 127), KeyDataKind.Integer16384 => new Range2(0, 16383), _ => throw new NotImplementedException() };
        public override ParameterValueType GetCurrentKind() => dataKind switch { KeyDataKind.FloatZeroToOne => ParameterValueType.Float, KeyDataKind.FloatBalance => ParameterValueType.Float, KeyDataKind.Integer128 => ParameterValueType.Integer, KeyDataKind.Integer16384 => ParameterValueType.Integer, KeyDataKind.ProgramNumber => ParameterValueType.ProgramNumber, KeyDataKind.BankedProgramNumber => ParameterValueType.BankedProgramNumber, KeyDataKind.Index => ParameterValueType.Index, KeyDataKind.GainLevel => ParameterValueType.GainLevel, _ => ParameterValueType.None };
        object IValueLookup.LookupValue(string key) { if(key == StringDecoder.GetString(1410066220)) { return new DataKindChoices(this); } throw new NotImplementedException(); }
        public enum KeyDataKind { Command, Switch, FloatZeroToOne, FloatBalance, Integer128, Integer16384, ProgramNumber, BankedProgramNumber, Index, GainLevel }

        internal sealed class DataKindChoices: IKeyedItems
        {
            DataKindPoint owner;
            public DataKindChoices(DataKindPoint point) => owner = point;
            /// <summary>
            /// Lists all ten kinds in declaration order, which sets the order shown in the popup.
            /// </summary>
            IEnumerable<object> IKeyedItems.GetItems() => new object[]{ KeyDataKind.Command, KeyDataKind.Switch, KeyDataKind.FloatZeroToOne, KeyDataKind.FloatBalance, KeyDataKind.Integer128, KeyDataKind.Integer16384, KeyDataKind.ProgramNumber, KeyDataKind.BankedProgramNumber, KeyDataKind.Index, KeyDataKind.GainLevel };
            /// <summary>
            /// Each kind maps to its own translated label, and any value outside the enum throws.
            /// </summary>
            string IKeyedItems.GetItemKey(object item) { KeyDataKind kind = (KeyDataKind)item; string name; switch(kind) { case KeyDataKind.Command:
 name = Localizer.Translate(StringDecoder.GetString(1410065474), null); break; case KeyDataKind.Switch:
 name = Localizer.Translate(StringDecoder.GetString(1410065463), null); break; case KeyDataKind.FloatZeroToOne:
 name = Localizer.Translate(StringDecoder.GetString(1410065529), null); break; case KeyDataKind.FloatBalance:
 name = Localizer.Translate(StringDecoder.GetString(1410065552), null); break; case KeyDataKind.Integer128:
 name = Localizer.Translate(StringDecoder.GetString(1410065582), null); break; case KeyDataKind.Integer16384:
 name = Localizer.Translate(StringDecoder.GetString(1410065605), null); break; case KeyDataKind.ProgramNumber:
 name = Localizer.Translate(StringDecoder.GetString(1410065634), null); break; case KeyDataKind.BankedProgramNumber:
 name = Localizer.Translate(StringDecoder.GetString(1410065653), null); break; case KeyDataKind.Index:
 name = Localizer.Translate(StringDecoder.GetString(1410066193), null); break; case KeyDataKind.GainLevel:
 name = Localizer.Translate(StringDecoder.GetString(1410066205), null); break; default:
 throw new NotImplementedException(); } return name; }
        }
        /// <summary>
        /// Appends the enum member's name without translation.
        /// </summary>
        string INameHolder.GetName() => StringDecoder.GetString(1410071374) + dataKind;
    }

    /// <summary>
    /// An object point whose published value comes from the value field, exposing its expression
    /// through a read-only property.
    /// </summary>
    private sealed class StringExpressionPoint: BindingPoint, INameHolder
    {
        [Json("expression"), SourceLine("Expression", 164, Scope = ParameterEditorKind.VariableString)] public string Expression => expression;
        string? expression;
        string? value;
        object? context;
        public StringExpressionPoint() => this.SetPointKind(Cantabile.Bindings.BindingPointKind.Object);
        public override object? GetObjectValue() => value;
        /// <summary>
        /// The name is the expression placed between two fixed strings; a null expression leaves
        /// nothing between them.
        /// </summary>
        string INameHolder.GetName() => StringDecoder.GetString(1410066263) + expression + StringDecoder.GetString(1410066290);
    }


}
