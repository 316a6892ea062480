/*
 * Wraps a natively loaded audio plugin in a managed object. The constructor builds the native
 * instance from a path, and nearly every other member forwards to it through InvokeNative with a
 * numeric command code, or through the string and byte-array helpers. Native notifications arrive
 * through one registered callback, DispatchToUI, which re-reads the cached parameter list or
 * invokes delegate fields that callers subscribe to through lock-free Add/Remove pairs. Parameters
 * are read at construction and again on each native parameter-change notification, while MIDI
 * ports are read on first request and then kept. Setters for activity, host, time info, transport,
 * MIDI mapping and resizability store the value locally and push it to native code, so their
 * getters return the stored value without a native call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Threading;

public sealed class PluginInstance : RegisteredListItem, IIndexedHandle, IKeyLabelMap
{
    List<InputPort> _inputPorts;
    List<OutputPort> _outputPorts;
    /// <summary>
    /// Kept in a field so the delegate handed to native code in the constructor stays referenced
    /// for the life of the instance; a delegate reachable only from native code could be collected
    /// while native code still calls it.
    /// </summary>
    NativeIndexCallback _dispatcher;
    /// <summary>
    /// Invoked on the DispatchToUI notification and after SetAllBypassed, StartProcessing and
    /// StopProcessing; subscribed through AddFlushed and RemoveFlushed.
    /// </summary>
    Action RunOnMainThread;
    /// <summary>
    /// Invoked by OnLatencyChanged while IsProcessing reports true; subscribed through AddProcessed
    /// and RemoveProcessed.
    /// </summary>
    Action LatencyChanged;
    /// <summary>
    /// Invoked after each parameter-change notification, once the parameter list has been re-read;
    /// subscribed through AddClosed and RemoveClosed.
    /// </summary>
    Action ParametersChanged;
    /// <summary>
    /// Receives the cell for an automated parameter; subscribed through AddParameterChanged and
    /// RemoveParameterChanged.
    /// </summary>
    Action<ValueCell> ParameterAutomated;
    /// <summary>
    /// Raised by RaiseActivated with a was-user-action flag; subscribed through AddActivated and
    /// RemoveActivated.
    /// </summary>
    Action<bool> WindowClosed;
    /// <summary>
    /// Receives the resizable flag from native code; subscribed through AddBypassed and
    /// RemoveBypassed.
    /// </summary>
    Action<bool> OnWindowIsResizable;
    /// <summary>
    /// Count of pending HoldDispose calls; each one makes a later Dispose call return without
    /// releasing anything.
    /// </summary>
    int _refCountToPreventDisposing;
    bool _active;
    IIndexedHandle _host;
    IWindowHandleHolder _timeInfo;
    TransportController _transport;
    /// <summary>
    /// True only while OnLatencyChanged handlers run or while SetCurrentProgram switches programs.
    /// </summary>
    bool _isProcessing;
    bool _busy;
    /// <summary>
    /// Set for the duration of the four preset and bank load methods and reported by IsLoadingState
    /// and IsBusy.
    /// </summary>
    bool isLoadingBankOrProgram;
    MidiMapping2 _midiMapping;
    IEditorObserver _primaryObserver;
    IEditorObserver _secondaryObserver;
    string _filePath;
    bool _resizable;

    [DllImport("CantabileCore")]
    public static extern IntPtr Vst2Plugin_construct([MarshalAs(UnmanagedType.LPUTF8Str)] string path, out int error);

    [DllImport("CantabileCore")]
    public static extern IntPtr Vst3Plugin_construct([MarshalAs(UnmanagedType.LPUTF8Str)] string path, Guid classId, out int error);

    [DllImport("CantabileCore")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool Plugin_GetMidiPortInfo(IntPtr plugin, bool direction, int index, ItemNameCallback result);

    [DllImport("CantabileCore")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool Plugin_GetAudioPortInfo(IntPtr plugin, bool direction, int index, AudioPortCallback result);

    [DllImport("CantabileCore")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool Plugin_GetAudioBusInfo(IntPtr plugin, int portIndex, AudioBusInfoCallback result);

    [DllImport("CantabileCore")]
    public static extern unsafe void Plugin_GetAllParametersForProgram(IntPtr plugin, int program, int count, ParameterValue* values);

    [DllImport("CantabileCore")]
    static extern int Testing_pluginSaveBankToFailingStream(IntPtr plugin, int failAfter);

    [DllImport("CantabileCore")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool Vst2Plugin_GetPluginInfo(IntPtr plugin, PluginInfoCallback result);

    [DllImport("CantabileCore")]
    [return: MarshalAs(UnmanagedType.I1)]
    public static extern bool Vst2Plugin_EnumShellPlugins(IntPtr plugin, ShellPluginCallback result);

    [DllImport("CantabileCore")]
    public static extern ModulePlatform GetModulePlatform([MarshalAs(UnmanagedType.LPUTF8Str)] string path);

    /// <summary>
    /// Parameters in native order, addressed by position, and the same cells keyed by RowIndex;
    /// ReadParameters rebuilds both together.
    /// </summary>
    List<ValueCell> _parameters = new List<ValueCell>();
    Dictionary<int, ValueCell> _parameterByIndex = new Dictionary<int, ValueCell>();

    public PluginInstance(string path)
        : base(IntPtr.Zero)
    {
        // Create the plugin
        IntPtr result;
        int err;
        // A path whose plugin part ends with ".vst3::{" (case-insensitive) carries a class id, so
        // it is built as VST3 from the extracted path and the parsed id; any other path goes to
        // the VST2 constructor unchanged.
        if (ChannelNaming.ExtractVst3Path(path).EndsWith(".vst3::{", StringComparison.InvariantCultureIgnoreCase))
        {
            // Class-id paths are accepted only when ChannelNaming.IsMac is true; otherwise
            // construction throws before any native object exists.
            if (!ChannelNaming.IsMac)
                throw new InvalidOperationException("VST3:: plugins are not supported on this platform");
            // Guid.Parse throws FormatException when the extracted text is not a GUID.
            var classId = Guid.Parse(ChannelNaming.ExtractVst3ClassId(path));
            result = Vst3Plugin_construct(ChannelNaming.ExtractVst3Path(path), classId, out err);
        }
        else
        {
            result = Vst2Plugin_construct(path, out err);
        }

        // A zero handle means native construction failed; err holds the native error code, which
        // is turned into a message for the exception.
        if (result == IntPtr.Zero)
            throw new InvalidOperationException(string.Format(Localizer.Localize("Failed to load plugin '{0}'", null), path, NativeInterop.GetErrorMessage(err), err));

        // Remember the handle
        Initialize(result);
        // The path is stored as given, including any class-id part, and GetFilePath returns it.
        _filePath = path;

        // Setup default short name
        SetName(Path.GetFileNameWithoutExtension(ChannelNaming.ExtractVst3Path(path)));

        // Register the dispatcher
        _dispatcher = DispatchToUI;
        InvokeNative(0, _dispatcher);

        // Read the parameters
        ReadParameters();
    }

    #region ReadBusInfo

    /// <summary>
    /// Reads the MIDI ports once; later calls return at once because _inputPorts is no longer null.
    /// </summary>
    private void ReadBusInfo()
    {
        if (_inputPorts != null)
            return;

        List<InputPort> inputPorts = new();
        List<OutputPort> outputPorts = new();
        // true is the input side and false the output side; native codes 52 and 53 give the port
        // count for each.
        foreach (var direction in new bool[] { true, false })
        {
            var count = (int)InvokeNative(direction ? 52 : 53);
            for (int i = 0; i < count; i++)
            {
                ItemName info = default;
                // The lambda copies the reported name; if the native call reports nothing, info
                // stays default and the port's name is null.
                Plugin_GetMidiPortInfo(GetHandle3(), direction, i, p => info = p);
                if (direction)
                    inputPorts.Add(new InputPort(this, i, info));
                else
                    outputPorts.Add(new OutputPort(this, i, info));
            }
        }

        // Outputs are published before inputs because _inputPorts is the guard tested above; an
        // exception while reading leaves both fields null, so the next call reads again.
        _outputPorts = outputPorts;
        _inputPorts = inputPorts;
    }

    #endregion

    public IReadOnlyList<InputPort> GetInputPorts()
    {
        ReadBusInfo();
        return _inputPorts;
    }

    public IReadOnlyList<OutputPort> GetOutputPorts()
    {
        ReadBusInfo();
        return _outputPorts;
    }

    /// <summary>
    /// Receives native notifications: msg is a NativeNotification value, param's meaning depends on
    /// it, and values outside the enum are ignored.
    /// </summary>
    private unsafe void DispatchToUI(int msg, IntPtr param)
    {
        switch ((NativeNotification)msg)
        {
            case NativeNotification.ParametersChanged:
                OnParameterChanged();
                break;

            case NativeNotification.ParameterAutomated:
                // For automation, param points at a ParameterValue owned by native code; only its
                // index reaches subscribers, through the matching cell.
                var pv = (ParameterValue*)param;
                OnParameterAutomated(pv->Index, pv->Value);
                break;

            case NativeNotification.DispatchToUI:
                OnDispatchToUI();
                break;

            case NativeNotification.LatencyChanged:
                OnLatencyChanged();
                break;

            case NativeNotification.WindowClosed:
                // A closed editor window reaches WindowClosed subscribers as not caused by the
                // user.
                RaiseActivated(false);
                break;

            case NativeNotification.WindowIsResizable:
                // Any non-zero param counts as resizable.
                OnWindowIsResizable?.Invoke(!(param == IntPtr.Zero));
                break;
        }
    }

    private void OnDispatchToUI()
    {
        if (RunOnMainThread != null)
            RunOnMainThread();
    }

    private void OnLatencyChanged()
    {
        // Keeps the prior flag so handlers see IsProcessing true and the caller's state comes back
        // afterwards; if the plugin was already processing, the flag stays true.
        var wasProcessing = IsProcessing();

        SetProcessing(true);

        LatencyChanged?.Invoke();

        SetProcessing(wasProcessing);
    }

    private void OnParameterAutomated(int index, double value)
    {
        // Automation for an index missing from the parameter map raises nothing.
        if (_parameterByIndex.TryGetValue(index, out var p))
        {
            ParameterAutomated?.Invoke(p);
        }
    }

    private void OnParameterChanged()
    {
        // The list is rebuilt before subscribers run, so handlers see the new cells.
        ReadParameters();
        ParametersChanged?.Invoke();
    }

    public void RaiseActivated(bool wasUserAction)
    {
        if (WindowClosed != null)
            WindowClosed(wasUserAction);
    }

    public void Deactivate()
    {
        RaiseActivated(false);
    }

    // Event handlers
    static void AddHandler<T>(ref T field, T handler) where T : Delegate
    {
        // Lock-free subscribe: combines the handler with a snapshot and swaps the result in only
        // if the field still holds that snapshot, retrying otherwise, so concurrent Add or Remove
        // calls keep each other's changes.
        T current = field;
        T original;
        do
        {
            original = current;
            // Combining with a null field yields the handler itself.
            var combined = (T)Delegate.Combine(original, handler);
            current = Interlocked.CompareExchange(ref field, combined, original);
        } while (!ReferenceEquals(current, original));
    }

    static void RemoveHandler<T>(ref T field, T handler) where T : Delegate
    {
        T current = field;
        T original;
        do
        {
            original = current;
            // Delegate.Remove drops the last matching occurrence; if the handler is absent, the
            // same value is swapped back and the loop ends after one pass.
            var removed = (T)Delegate.Remove(original, handler);
            current = Interlocked.CompareExchange(ref field, removed, original);
        } while (!ReferenceEquals(current, original));
    }

    /// <summary>
    /// Each Add/Remove pair targets one delegate field: Flushed is RunOnMainThread, Processed is
    /// LatencyChanged, Closed is ParametersChanged, ParameterChanged is ParameterAutomated,
    /// Activated is WindowClosed and Bypassed is OnWindowIsResizable.
    /// </summary>
    public void AddFlushed(Action handler)
    {
        AddHandler(ref RunOnMainThread, handler);
    }

    public void RemoveFlushed(Action handler)
    {
        RemoveHandler(ref RunOnMainThread, handler);
    }

    public void AddProcessed(Action handler)
    {
        AddHandler(ref LatencyChanged, handler);
    }

    public void RemoveProcessed(Action handler)
    {
        RemoveHandler(ref LatencyChanged, handler);
    }

    public void AddClosed(Action handler)
    {
        AddHandler(ref ParametersChanged, handler);
    }

    public void RemoveClosed(Action handler)
    {
        RemoveHandler(ref ParametersChanged, handler);
    }

    public void AddParameterChanged(Action<ValueCell> handler)
    {
        AddHandler(ref ParameterAutomated, handler);
    }

    public void RemoveParameterChanged(Action<ValueCell> handler)
    {
        RemoveHandler(ref ParameterAutomated, handler);
    }

    public void AddActivated(Action<bool> handler)
    {
        AddHandler(ref WindowClosed, handler);
    }

    public void RemoveActivated(Action<bool> handler)
    {
        RemoveHandler(ref WindowClosed, handler);
    }

    public void AddBypassed(Action<bool> handler)
    {
        AddHandler(ref OnWindowIsResizable, handler);
    }

    public void RemoveBypassed(Action<bool> handler)
    {
        RemoveHandler(ref OnWindowIsResizable, handler);
    }

    public override void Dispose()
    {
        // Each HoldDispose absorbs one Dispose: after two HoldDispose calls, the first two Dispose
        // calls only decrement the counter and the third releases the plugin.
        if (_refCountToPreventDisposing != 0)
        {
            _refCountToPreventDisposing--;
            return;
        }
        using var scope = BusyIndicator.BeginBusy();
        // Observers are told the editor is inactive before the base class releases the native
        // object.
        SetEditorActive(false);
        base.Dispose();
    }

    protected override void ReleaseResources()
    {
        // Native release runs inside a busy scope, like the real disposal path.
        using var scope = BusyIndicator.BeginBusy();
        base.ReleaseResources();
    }

    public void HoldDispose()
    {
        _refCountToPreventDisposing++;
    }

    public void SetEditorActive(bool enable)
    {
        // Primary observer first, then secondary; an unset one is skipped.
        GetPrimaryObserver()?.OnActiveChanged(enable);
        GetSecondaryObserver()?.OnActiveChanged(enable);
    }

    public void NotifyEditorClosed()
    {
        GetPrimaryObserver()?.OnEditorClosed();
        GetSecondaryObserver()?.OnEditorClosed();
    }

    public bool GetActive()
    {
        return _active;
    }

    public void SetActive(bool value)
    {
        // The assignment stores the value and hands it to native code 1 in one step; GetActive
        // then reads only the stored field.
        InvokeNative(1, _active = value);
    }

    public IIndexedHandle GetHost()
    {
        return _host;
    }

    public void SetHost(IIndexedHandle value)
    {
        // The host is stored, and its native handle is sent with code 4.
        InvokeNative(4, NativeHandleExtensions2.ToNativeHandle(_host = value));
    }

    public IWindowHandleHolder GetTimeInfo()
    {
        return _timeInfo;
    }

    public void SetTimeInfo(IWindowHandleHolder value)
    {
        // The time-info holder is stored, and its pointer is sent with code 3.
        InvokeNative(3, NativeHandleExtensions.ToIntPtr(_timeInfo = value));
    }

    public TransportController GetTransport()
    {
        return _transport;
    }

    public void SetTransport(TransportController value)
    {
        // The transport is stored, and its native handle is sent with code 5.
        InvokeNative(5, HandleExtensions2.GetNativeHandle(_transport = value));
    }

    public int GetLatency()
    {
        return InvokeNative(7).ToInt32();
    }

    public int GetTailSize()
    {
        return InvokeNative(8).ToInt32();
    }

    public string GetParameterName(int index)
    {
        // Native code 69 supplies the name; a null or empty name falls back to the input-channel
        // name for this index.
        string name = GetStringValue(69, index);
        if (!string.IsNullOrEmpty(name))
            return name;
        return GetMidiIOInfoChannelDescription(index, true);
    }

    public string GetParameterLabel(int index)
    {
        // Native code 70 supplies the label, trimmed; an empty result falls back to the
        // output-channel name for this index.
        string name = GetStringValue(70, index).Trim();
        if (!string.IsNullOrEmpty(name))
            return name;
        return GetMidiIOInfoChannelDescription(index, false);
    }

    string GetMidiIOInfoChannelDescription(int requestedIndex, bool requestInput)
    {
        // Treats the index as a flat channel number across the active buses of one direction, in
        // GetAudioBusInfo order over GetChannelCount() entries.
        int busIndex = requestedIndex;
        int count = GetChannelCount();
        for (int i = 0; i < count; i++)
        {
            var info = GetAudioBusInfo(i);
            if (info.IsInput == requestInput && info.IsActive)
            {
                // Each set bit in the arrangement is one channel of the bus.
                var busChannelCount = BitOperations.PopCount((ulong)info.Arrangement);
                // Example: index 3 with a two-channel bus, then a four-channel bus. 3 is not below
                // 2, so busIndex becomes 1, and the second bus's set bit chosen by NthSetBit for 1
                // is named.
                if (busIndex < busChannelCount)
                    return BitmaskDescriber.GetSingleBitName((ChannelArrangement)BitmaskDescriber.NthSetBit((ulong)info.Arrangement, busIndex));
                busIndex -= busChannelCount;
            }
        }

        // Past the last channel, the result is localized text formatted with the 1-based index.
        return string.Format(Localizer.Localize(StringDecoder.GetString(1410034452), null), requestedIndex + 1);
    }

    public string GetVendorName()
    {
        return GetStringValue(71, 0);
    }

    public string GetProductName()
    {
        return GetStringValue(72, 0);
    }

    public MetronomeMode GetProcessPrecision()
    {
        // Precision is read with code 73 and written with code 74 as the enum's integer value.
        return (MetronomeMode)InvokeNative(73).ToInt32();
    }

    public void SetProcessPrecision(MetronomeMode value)
    {
        InvokeNative(74, (int)value);
    }

    public int FindPortIndex(bool input, string name)
    {
        ReadBusInfo();
        // FindIndex returns -1 when no port has the name, and the first match when names repeat;
        // the comparison is ordinal.
        if (input)
            return _inputPorts.FindIndex(p => p.GetName() == name);
        return _outputPorts.FindIndex(p => p.GetName7() == name);
    }

    public int GetBusCount(bool input)
    {
        // Code 54 counts input buses and 55 output buses.
        return InvokeNative(input ? 54 : 55).ToInt32();
    }

    public AudioPortInfo GetAudioPortInfo(bool input, int index)
    {
        AudioPortInfo result = default;
        // The lambda copies the reported info; if nothing is reported, the default struct is
        // returned.
        Plugin_GetAudioPortInfo(GetHandle3(), input, index, a => result = a);
        return result;
    }

    public int GetChannelCount()
    {
        return InvokeNative(56).ToInt32();
    }

    public void SetBusEnabled(int index, bool active)
    {
        // Code 57 selects the bus, then 58 applies the flag to it; the second call carries no
        // index, so the order matters.
        InvokeNative(57, index);
        InvokeNative(58, active);
    }

    public void SetBusArrangement(int index, ChannelArrangement channels)
    {
        InvokeNative(57, index);
        // The arrangement mask goes through ulong to long, so all 64 bits reach native code
        // unchanged.
        InvokeNative(59, (long)(ulong)channels);
    }

    public bool HasEditor()
    {
        // Any non-zero answer means the plugin has an editor.
        return InvokeNative(60) != IntPtr.Zero;
    }

    public AudioBusInfo GetAudioBusInfo(int index)
    {
        AudioBusInfo result = default;
        Plugin_GetAudioBusInfo(GetHandle3(), index, a => result = a);
        return result;
    }

    public IEnumerable<AudioBusInfo> GetAudioBuses()
    {
        // Evaluated lazily: each enumeration re-queries native code, using the count current at
        // that time.
        return Enumerable.Range(0, GetChannelCount()).Select(i => GetAudioBusInfo(i));
    }

    public int GetEditorWidth()
    {
        return InvokeNative(10).ToInt32();
    }

    public void SetEditorWidth(int value)
    {
        InvokeNative(11, value);
    }

    public int GetCurrentProgram()
    {
        return InvokeNative(12).ToInt32();
    }

    public void SetCurrentProgram(int value)
    {
        // No native call is made when the program is already current; IsProcessing reports true
        // during the switch.
        if (GetCurrentProgram() != value)
        {
            SetProcessing(true);
            InvokeNative(13, value);
            SetProcessing(false);
        }
    }

    public bool IsProcessing()
    {
        return _isProcessing;
    }

    void SetProcessing(bool value)
    {
        _isProcessing = value;
    }

    void ReadParameters()
    {
        _parameters.Clear();
        _parameterByIndex.Clear();

        // Code 14 gives the parameter count.
        IntPtr handle = InvokeNative(14);
        int count = handle.ToInt32();

        for (int i = 0; i < count; i++)
        {
            // Each cell gets its position and the value native code 15 returns for that position.
            var p = new ValueCell(this, i, InvokeNative(15, i).ToInt32());

            _parameters.Add(p);
            // Dictionary.Add throws if two cells report the same RowIndex.
            _parameterByIndex.Add(p.RowIndex(), p);
        }
    }

    public int GetParameterCount()
    {
        return _parameters.Count;
    }

    public IEnumerable<ValueCell> GetParameters()
    {
        return _parameters;
    }

    public ValueCell GetParameterAt(int index)
    {
        // Positional access: an index outside 0 to count-1 throws ArgumentOutOfRangeException.
        return _parameters[index];
    }

    public ValueCell FindParameter(int paramId)
    {
        // Returns null for a key absent from the map.
        if (_parameterByIndex.TryGetValue(paramId, out var p))
        {
            return p;
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// The values every parameter takes in the given program, read without selecting it.
    /// </summary>
    public unsafe ParameterValue[] GetProgramSnapshot(int program)
    {
        // Sized from the cached parameter list, so it reflects the last ReadParameters; the array
        // is pinned so native code writes into it directly, and values.Length tells native code
        // how many entries fit.
        var values = new ParameterValue[GetParameterCount()];
        fixed (ParameterValue* p = values)
            Plugin_GetAllParametersForProgram(GetHandle3(), program, values.Length, p);
        return values;
    }

    internal double GetParameterValue(int index)
    {
        return GetDoubleValue(16, index);
    }

    internal void ResetParameter(int index)
    {
        InvokeNative(18, index);
    }

    internal unsafe void SetParameterValue(int index, double value)
    {
        // The struct lives on the stack and only its address is passed, so it is valid only during
        // the native call.
        ParameterValue n;
        n.Index = index;
        n.Value = value;
        InvokeNative(17, (IntPtr)(&n));
    }

    public bool HasParameter(int index)
    {
        // Code 19 answers non-zero when the index exists.
        var handle = InvokeNative(19, index);
        return handle != IntPtr.Zero;
    }

    internal string GetParameterValueText(int index)
    {
        return GetStringValue(65, index).Trim();
    }

    internal string GetParameterDisplayValue(int index)
    {
        return GetStringValue(66, index).Trim();
    }

    internal int GetParameterFlags(int index)
    {
        return InvokeNative(20, index).ToInt32();
    }

    internal string GetParameterGroup(int index)
    {
        // Null results stay null here instead of being trimmed.
        return GetStringValue(67, index)?.Trim();
    }

    internal string GetParameterUnitName(int index)
    {
        return GetStringValue(68, index)?.Trim();
    }

    public void SetPresetName(string path)
    {
        InvokeNative(21, path);
    }

    public void SetBankName(string path)
    {
        InvokeNative(22, path);
    }

    public byte[] GetPresetData()
    {
        // Code 23 returns preset state as bytes; GetBankData uses code 24 for the whole bank.
        return GetByteArray(23);
    }

    internal int TrySaveBankToFailingStream(int failAfter)
    {
        // Passes failAfter through and returns the native result code unchanged.
        return Testing_pluginSaveBankToFailingStream(GetHandle3(), failAfter);
    }

    public byte[] GetBankData()
    {
        return GetByteArray(24);
    }

    public bool IsBusy()
    {
        // Busy when the flag is set explicitly or while a preset or bank is loading.
        return _busy || IsLoadingState();
    }

    public void SetBusy(bool value)
    {
        _busy = value;
    }

    public bool IsLoadingState()
    {
        return isLoadingBankOrProgram;
    }

    void SetIsLoadingBankOrProgram(bool value)
    {
        isLoadingBankOrProgram = value;
    }

    public void LoadPreset(string program)
    {
        // Each load runs inside a busy scope with the loading flag set; finally clears the flag
        // even when the native call throws.
        using var scope = BusyIndicator.BeginBusy();
        SetIsLoadingBankOrProgram(true);
        try
        {
            // Code 25 loads a preset from the given path; the bank form uses code 26, and the
            // byte-array forms use codes 27 and 28.
            InvokeNative(25, program);
        }
        finally
        {
            SetIsLoadingBankOrProgram(false);
        }
    }

    public void LoadPresetData(byte[] data)
    {
        using var scope = BusyIndicator.BeginBusy();
        SetIsLoadingBankOrProgram(true);
        try
        {
            SetByteArray(27, data);
        }
        finally
        {
            SetIsLoadingBankOrProgram(false);
        }
    }

    public void LoadBank(string bank)
    {
        using var scope = BusyIndicator.BeginBusy();
        SetIsLoadingBankOrProgram(true);
        try
        {
            InvokeNative(26, bank);
        }
        finally
        {
            SetIsLoadingBankOrProgram(false);
        }
    }

    public void LoadBankData(byte[] data)
    {
        using var scope = BusyIndicator.BeginBusy();
        SetIsLoadingBankOrProgram(true);
        try
        {
            SetByteArray(28, data);
        }
        finally
        {
            SetIsLoadingBankOrProgram(false);
        }
    }

    /// <summary>
    /// Each one-line getter reads a single native value: strings by code through GetStringValue
    /// with argument 0, flags as non-zero integers, and GetFilePath alone returns the path stored
    /// by the constructor.
    /// </summary>
    public string GetCategory() => GetStringValue(29, 0);
    public string GetSubCategories() => GetStringValue(30, 0);
    public string GetVersion() => GetStringValue(31, 0);
    public PluginFormat GetPlatformType() => (PluginFormat)InvokeNative(32).ToInt32();
    public string GetBinaryFolder() => GetStringValue(33, 0);
    public string GetFilePath() => _filePath;
    public string GetBinaryName() => GetStringValue(34, 0);
    public bool IsSynthesizer() => InvokeNative(35).ToInt32() != 0;
    public bool AcceptsMidi() => InvokeNative(36).ToInt32() != 0;
    public bool ProducesMidi() => InvokeNative(37).ToInt32() != 0;
    public string GetLastErrorMessage() => GetStringValue(63, 0);

    public void ApplySettings(string windowName, bool hide)
    {
        // Codes 41 and 42 take the window name and hide flag; Deactivate then reports a close not
        // caused by the user to WindowClosed subscribers.
        InvokeNative(41, windowName);
        InvokeNative(42, hide);
        Deactivate();
    }

    public bool IsInstrument() => InvokeNative(43) != IntPtr.Zero;

    public bool IsEffect() => InvokeNative(44) != IntPtr.Zero;

    public string GetChannelLayout(int index)
    {
        // An unsupported index yields fixed localized text instead of a code-64 query.
        if (!IsChannelSupported(index))
            return Localizer.Localize(StringDecoder.GetString(1410034470), null);
        return GetStringValue(64, index);
    }

    public bool IsAllBypassed()
    {
        // Code 47 with -1 asks about all channels together; IsBypassed passes a single index
        // instead.
        return InvokeNative(47, -1) != IntPtr.Zero;
    }

    public void SetAllBypassed(bool value)
    {
        // Acts only on a change, then runs RunOnMainThread subscribers synchronously on the
        // calling thread.
        if (IsAllBypassed() != value)
        {
            InvokeNative(48, value);
            OnDispatchToUI();
        }
    }

    public bool IsBypassed(int index)
    {
        return InvokeNative(47, index) != IntPtr.Zero;
    }

    public bool IsChannelSupported(int index)
    {
        return InvokeNative(46, index) != IntPtr.Zero;
    }

    public void SelectProgram(int index)
    {
        // Unlike SetCurrentProgram, this skips the equality check and the processing flag.
        InvokeNative(45, index);
    }

    public void ResetPlugin()
    {
        InvokeNative(51);
    }

    public void StartProcessing()
    {
        // Code 49 starts processing and 50 stops it; both then run RunOnMainThread subscribers
        // directly.
        InvokeNative(49);
        OnDispatchToUI();
    }

    public void StopProcessing()
    {
        InvokeNative(50);
        OnDispatchToUI();
    }

    /// <summary>
    /// The interface handle comes from native code 2, and the interface index is the plugin's tail
    /// size.
    /// </summary>
    IntPtr IIndexedHandle.GetHandle2() => InvokeNative(2);

    int IIndexedHandle.GetIndex() => GetTailSize();

    string IKeyLabelMap.GetLabel(long key)
    {
        // The long key is cast to int, keeping its low 32 bits, before lookup; an unknown key
        // gives null.
        if (_parameterByIndex.TryGetValue((int)key, out var p))
            return p.GetText();
        return null;
    }

    IEnumerable<KeyValuePair<long, string>> IKeyLabelMap.GetLabels()
    {
        // Labels come in parameter-list order, keyed by each cell's RowIndex.
        for (int i = 0; i < _parameters.Count; i++)
        {
            var p = _parameters[i];
            yield return new KeyValuePair<long, string>(p.RowIndex(), p.GetText());
        }
    }

    public bool IsEditorOpen() => InvokeNative(9).ToInt32() != 0;

    public NativeHandle GetEditorWindow()
    {
        IntPtr handle = InvokeNative(38);
        // No window gives null; otherwise the handle is wrapped as a Plugin-type NativeHandle.
        if (handle == IntPtr.Zero)
            return null;
        return new NativeHandle(NativeObjectType.Plugin, handle);
    }

    public bool IsEditorAttached() => InvokeNative(39).ToInt32() != 0;

    public MidiMapping2 GetMidiMapping()
    {
        return _midiMapping;
    }

    public void SetMidiMapping(MidiMapping2 value)
    {
        // The mapping is stored and sent to code 40 as its integer value.
        InvokeNative(40, (int)(_midiMapping = value));
    }

    public IEditorObserver GetPrimaryObserver()
    {
        return _primaryObserver;
    }

    public void SetPrimaryObserver(IEditorObserver value)
    {
        // Observers are only stored here; SetEditorActive and NotifyEditorClosed call them.
        _primaryObserver = value;
    }

    public IEditorObserver GetSecondaryObserver()
    {
        return _secondaryObserver;
    }

    public void SetSecondaryObserver(IEditorObserver value)
    {
        _secondaryObserver = value;
    }

    #region VST2 Interop

    public string[] GetSearchPaths()
    {
        var result = new List<string>();
        // Only VST3 plugins collect paths; any other format returns an empty array.
        if (GetPlatformType() == PluginFormat.Vst3)
        {
            foreach (var pluginRoot in DataDirectory.GetCandidateFolders())
            {
                // Each candidate root is joined with the plugin's binary folder and binary name,
                // and the .vst3 files inside are gathered.
                AddFilesToResult(Path.Join(pluginRoot, GetBinaryFolder(), GetBinaryName()));
            }
        }

        return result.ToArray();

        void AddFilesToResult(string path)
        {
            // Missing directories are skipped rather than enumerated.
            if (SafeIo.DirectoryExists(path))
                result.AddRange(SafeIo.SafeEnumerateFiles(path, "*.vst3"));
        }
    }

    public PluginInfo GetPluginInfo()
    {
        // Proceeds only for VST2 plugins; any other format throws.
        if (GetPlatformType() != PluginFormat.Vst2)
            throw new InvalidOperationException("GetPluginInfo can only be called on VST3 plugins");

        PluginInfo result = default;
        Vst2Plugin_GetPluginInfo(GetHandle3(), v => result = v);
        return result;
    }

    public List<NamedIdentifier> GetShellPlugins()
    {
        if (GetPlatformType() != PluginFormat.Vst2)
            throw new InvalidOperationException("GetVst3ShellPlugins can only be called on VST3 plugins");

        var result = new List<NamedIdentifier>();
        // Each native callback appends one entry, in the order reported.
        Vst2Plugin_EnumShellPlugins(GetHandle3(), r => result.Add(r));
        return result;
    }

    #endregion

    public bool IsResizable()
    {
        return _resizable;
    }

    public void SetResizable(bool value)
    {
        // Stored and pushed with code 62; IsResizable reads the stored value.
        InvokeNative(62, _resizable = value);
    }

    /// <summary>
    /// Editor position uses codes 76 and 77 for reading and 78 for setting the top.
    /// </summary>
    public int GetEditorLeft() => (int)InvokeNative(76);

    public int GetEditorTop() => (int)InvokeNative(77);

    public void SetEditorTop(int value)
    {
        InvokeNative(78, value);
    }

    public string GetPropertyName(int index)
    {
        return GetStringValue(79, index);
    }

    public string GetPropertyGroup()
    {
        return GetStringValue(80, 0);
    }

    public void ResetProperties()
    {
        InvokeNative(81);
    }

    public static string GetProcessPrecisionName(MetronomeMode mode)
    {
        // Three named modes have their own localized text; any other value gets a shared fallback.
        switch (mode)
        {
            case MetronomeMode.Default:
                return Localizer.Localize(StringDecoder.GetString(1410034521), null);
            case MetronomeMode.Single:
                return Localizer.Localize(StringDecoder.GetString(1410034549), null);
            case MetronomeMode.Double:
                return Localizer.Localize(StringDecoder.GetString(1410034583), null);
            default:
                return Localizer.Localize(StringDecoder.GetString(1410071859), null);
        }
    }

    /// <summary>
    /// The values must equal the integers native code sends to DispatchToUI.
    /// </summary>
    enum NativeNotification
    {
        ParametersChanged = 0,
        ParameterAutomated = 1,
        DispatchToUI = 2,
        LatencyChanged = 3,
        WindowClosed = 4,
        WindowIsResizable = 5,
    }

    public sealed class InputPort
    {
        IHandleSource _connection;
        PluginInstance _host;
        int _index;
        ItemName _info;

        internal InputPort(PluginInstance host, int index, ItemName info)
        {
            _host = host;
            _index = index;
            _info = info;
        }

        public PluginInstance GetHost()
        {
            return _host;
        }

        public string GetName()
        {
            return _info.Name;
        }

        public IHandleSource GetConnection()
        {
            return _connection;
        }

        public void SetConnection(IHandleSource value)
        {
            // The connection is stored, and code 61 receives this port's index with the converted
            // handle.
            _host.InvokeNative(61, _index, HandleExtensions.ToHandle(_connection = value));
        }
    }

    public sealed class OutputPort : NativeWrapper2
    {
        PluginInstance _host;
        int _index;
        ItemName _info;

        /// <summary>
        /// Host and index also go to the NativeWrapper2 base.
        /// </summary>
        internal OutputPort(PluginInstance host, int index, ItemName info)
            : base(host, index)
        {
            _host = host;
            _index = index;
            _info = info;
        }

        public PluginInstance GetHost()
        {
            return _host;
        }

        public string GetName7()
        {
            return _info.Name;
        }
    }

    /// <summary>
    /// SetEditorActive drives OnActiveChanged, and NotifyEditorClosed drives OnEditorClosed.
    /// </summary>
    public interface IEditorObserver
    {
        void OnActiveChanged(bool active);
        void OnAttached();
        void OnEditorClosed();
        bool IsVisible();
    }

    /// <summary>
    /// Filled by Plugin_GetAudioBusInfo with a UTF-8 name; Arrangement is a bitmask with one set
    /// bit per channel.
    /// </summary>
    public struct AudioBusInfo
    {
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string Name;
        public bool IsInput;
        public bool IsActive;
        public ChannelArrangement Arrangement;
    }

    public struct ItemName
    {
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string Name;
    }

    public struct AudioPortInfo
    {
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string Name;
        public int ChannelCount;
        public ChannelArrangement Arrangement;
        public int Flags;
    }

    /// <summary>
    /// Callback types handed to the native query functions; each wrapper captures the reported
    /// value in a lambda.
    /// </summary>
    public delegate void ItemNameCallback(ItemName info);

    public delegate void ShellPluginCallback(NamedIdentifier plugin);

    public delegate void AudioBusInfoCallback(AudioBusInfo info);

    /// <summary>
    /// Layout shared with native code: DispatchToUI reads one through a pointer, SetParameterValue
    /// passes one by address, and GetProgramSnapshot fills an array of them.
    /// </summary>
    public struct ParameterValue
    {
        public int Index;
        public double Value;
    }

    /// <summary>
    /// What the engine reports of a loaded VST2 plugin: its category, vendor and product names.
    /// </summary>
    public struct PluginInfo
    {
        public PluginCategory Category;
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string Vendor;
        [MarshalAs(UnmanagedType.LPUTF8Str)]
        public string Product;
    }

    public delegate void PluginInfoCallback(PluginInfo info);

    public delegate void AudioPortCallback(AudioPortInfo info);
}
