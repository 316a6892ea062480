/*
 * Wraps a native audio driver handle. The constructor picks the kind, id, name and instance id
 * from a DeviceInfo, builds the native driver, reads its flags, sample rate and buffer size, and
 * registers a change callback. Sample rates and the input and output channel arrays come from
 * enumeration callbacks and are cached. The native change notification drops the channel caches
 * and fetched buffer sizes, then fires the handlers added through AddChangedHandler. Setters
 * update a cached field and forward the value through numbered InvokeNative calls, while static
 * members build the driver list offered for selection.
 */
using System;
using System.Collections.Generic;
using System.Threading;

public partial class AudioDevice : NativeHandleObject
{
    /// <summary>
    /// Held in a field so the delegate handed to the driver stays reachable for as long as the
    /// device is.
    /// </summary>
    private Action _nativeChanged;
    private Action _changed;
    private AudioBackendKind _kind;
    private string _id;
    private string _displayName;
    private string _instanceId;
    private DeviceFlags _flags;
    private int[] _ids;
    private int[] _fetchedIds;
    private Channel[] _items;
    private Channel[] _nodes;
    private int _capacity;
    private int _minimum;
    private int _maximum;
    private bool _enabled;
    private static bool s_logEnabled;

    public AudioDevice(nint host, DeviceInfo info)
    {
        // When the info reports the default backend kind, the device is built as a Multi device
        // with a fixed id, a translated name of that same string, and no instance id.
        if (info.GetDeviceType() == default(AudioBackendKind))
        {
            _kind = AudioBackendKind.Multi;
            _id = StringDecoder.GetString(1410029574);
            _displayName = Localizer.Translate(StringDecoder.GetString(1410029574), null);
            _instanceId = null;
        }
        else
        {
            _kind = info.GetDeviceType();
            _id = info.GetId();
            _displayName = info.GetName();
            _instanceId = info.GetInstanceId();
        }

        // A zero handle means construction failed, and the host status becomes the exception
        // message.
        nint handle = NativeInterop.AudioDriver_construct(host, _kind, _id, _displayName, _instanceId);
        if (handle == IntPtr.Zero)
            throw new ProgramException(NativeHost.Current.GetStatus());

        Initialize(handle);
        // Flags are read only here, so IsActive, IsLocked and IsSelectable reflect the driver as
        // it was at construction.
        _flags = (DeviceFlags)(int)InvokeNative(0);
        _minimum = ReadMinimum();
        _capacity = ReadCapacity();
        _maximum = ReadMinimum();
        _nativeChanged = OnNativeChanged;
        InvokeNative(1, _nativeChanged);
    }

    private void OnNativeChanged()
    {
        // Clears the cached buffer sizes and both channel arrays so the next getter call
        // enumerates again; the sample-rate cache in _ids is not reset.
        _fetchedIds = null;
        _items = null;
        _nodes = null;
        _changed?.Invoke();
    }

    public void AddChangedHandler(Action handler)
    {
        // Compare-and-swap loop: it retries until _changed still holds the value it read, so a
        // concurrent add or remove is not lost.
        Action current, updated;
        do
        {
            current = _changed;
            updated = (Action)Delegate.Combine(current, handler);
        }
        while (Interlocked.CompareExchange(ref _changed, updated, current) != current);
    }

    public void RemoveChangedHandler(Action handler)
    {
        // Same retry loop as AddChangedHandler; removing a handler that was never added leaves the
        // list as it was.
        Action current, updated;
        do
        {
            current = _changed;
            updated = (Action)Delegate.Remove(current, handler);
        }
        while (Interlocked.CompareExchange(ref _changed, updated, current) != current);
    }

    public AudioBackendKind GetKind()
    {
        return _kind;
    }

    public string GetName8()
    {
        return _id;
    }

    public string GetCategory()
    {
        return _displayName;
    }

    public string GetSource()
    {
        return _instanceId;
    }

    public int[] GetIds()
    {
        // Sample rates are enumerated on the first call only, and later calls return the same
        // array.
        if (_ids == null)
        {
            var list = new List<int>();
            NativeInterop.AudioDriver_EnumSampleRates(GetHandle3(), new IntCallback(value => list.Add(value)));
            _ids = list.ToArray();
        }
        return _ids;
    }

    public int[] FetchIds()
    {
        // Unlike GetIds, this asks the driver for buffer sizes on every call.
        var list = new List<int>();
        NativeInterop.AudioDriver_EnumBufferSizes(GetHandle3(), new IntCallback(value => list.Add(value)));
        _fetchedIds = list.ToArray();
        return _fetchedIds;
    }

    public Channel[] GetInputChannels()
    {
        if (_items == null)
        {
            var list = new List<Channel>();
            // Each enumerated index and label becomes an input Channel. The array is reused until
            // OnNativeChanged clears it, so the same Channel objects keep their selection and
            // mixer index until then.
            NativeInterop.AudioDriver_EnumInputChannels(GetHandle3(), new NamedCallback((index, label) => list.Add(new Channel(this, true, index, label))));
            _items = list.ToArray();
        }
        return _items;
    }

    public Channel[] GetOutputChannels()
    {
        if (_nodes == null)
        {
            var list = new List<Channel>();
            // Output counterpart of GetInputChannels, built with isInput false and cached in
            // _nodes.
            NativeInterop.AudioDriver_EnumOutputChannels(GetHandle3(), new NamedCallback((index, label) => list.Add(new Channel(this, false, index, label))));
            _nodes = list.ToArray();
        }
        return _nodes;
    }

    public void SetParentWindow(nint window)
    {
        InvokeNative(2, window);
    }

    public bool IsActive()
    {
        return (_flags & DeviceFlags.Active) != 0;
    }

    public bool IsLocked()
    {
        return (_flags & DeviceFlags.Locked) != 0;
    }

    public bool IsSelectable()
    {
        return (_flags & DeviceFlags.Selectable) != 0;
    }

    public int GetBufferSize()
    {
        return _capacity;
    }

    public void SetBufferSize(int value)
    {
        // The cached value is set before the driver call, so GetBufferSize returns the requested
        // size rather than one read back; ReadCapacity asks the driver.
        InvokeNative(3, _capacity = value);
    }

    public int GetState()
    {
        return (int)InvokeNative(4);
    }

    /// <summary>
    /// Queries the driver on each call, unlike GetBufferSize, which returns the value cached at
    /// construction or at the last set.
    /// </summary>
    public int ReadCapacity()
    {
        return InvokeNative(5).ToInt32();
    }

    public int GetSampleRate()
    {
        return _minimum;
    }

    public void SetSampleRate(int value)
    {
        // Same pattern as SetBufferSize: cache first, then forward to the driver.
        InvokeNative(6, _minimum = value);
    }

    /// <summary>
    /// Live driver query; GetSampleRate returns the copy of this value cached at construction or at
    /// the last set.
    /// </summary>
    public int ReadMinimum()
    {
        return InvokeNative(8).ToInt32();
    }

    public int GetMaximum()
    {
        return _maximum;
    }

    public void Refresh()
    {
        InvokeNative(9);
    }

    /// <summary>
    /// Only an ASIO driver brings its own settings dialog (opened through SetParentWindow).
    /// </summary>
    public bool HasSettingsDialog()
    {
        return _kind == AudioBackendKind.Asio;
    }

    /// <summary>
    /// Shared mode is a choice of the WASAPI backend only.
    /// </summary>
    public bool CanWasapiSharedMode()
    {
        return _kind == AudioBackendKind.WASAPIOut;
    }

    public bool IsSharedMode()
    {
        return _enabled;
    }

    public void SetSharedMode(bool value)
    {
        // Caches the flag and forwards it. _enabled starts false and is not read from the driver.
        InvokeNative(7, _enabled = value);
    }

    public string GetDeviceGroup()
    {
        if (_displayName == null)
            return null;
        // The decoded marker is compared against the lowercased display name: a name containing it
        // maps to a fixed group, and any other name maps to null.
        if (_displayName.ToLowerInvariant().Contains(StringDecoder.GetString(1410029589)))
            return StringDecoder.GetString(1410029611);
        return null;
    }

    public static bool IsTestDriverAvailable()
    {
        // Returns the flag set by SetLogEnabled, which GetAvailableDrivers uses to decide whether
        // the test entry is appended.
        return s_logEnabled;
    }

    public static void SetLogEnabled(bool value)
    {
        s_logEnabled = value;
    }

    public static List<DeviceInfo> GetAvailableDrivers()
    {
        var infos = new List<DeviceInfo>();
        // Each driver the native enumeration reports becomes a DeviceInfo, kept in enumeration
        // order.
        NativeInterop.EnumerateAudioDrivers(new BackendConfigCallback((kind, id, name, instanceId) => infos.Add(new DeviceInfo(kind, id, name, instanceId))));
        return BuildList(infos, IsTestDriverAvailable());
    }

    public static List<DeviceInfo> BuildList(IEnumerable<DeviceInfo> infos, bool includeTest)
    {
        var list = new List<DeviceInfo>();
        // The list starts with a Null-kind entry using the constructor's fallback id and
        // translated name, then the given infos, then the test entry if asked for; for example,
        // two drivers with includeTest true give four entries.
        list.Add(new DeviceInfo(AudioBackendKind.Null, StringDecoder.GetString(1410029574), Localizer.Translate(StringDecoder.GetString(1410029574), null), null));
        list.AddRange(infos);
        if (includeTest)
            list.Add(DeviceInfo.Test);
        return list;
    }

    /// <summary>
    /// One input or output channel of its owning device; selection changes go to the driver, while
    /// the mixer index stays local.
    /// </summary>
    public sealed class Channel
    {
        private AudioDevice _owner;
        private bool _isInput;
        private int _index;
        private string _label;
        private bool _selected;
        private int _tag;

        public Channel(AudioDevice owner, bool isInput, int index, string label)
        {
            _owner = owner;
            _isInput = isInput;
            _index = index;
            _label = label;
            // Items start selected, so SetActive(true) on a fresh item never reaches the driver.
            _selected = true;
        }

        public bool IsInput()
        {
            return _isInput;
        }

        public int GetIndex()
        {
            return _index;
        }

        public string GetName()
        {
            return _label;
        }

        public bool IsActive()
        {
            return _selected;
        }

        public void SetActive(bool value)
        {
            // Setting the current state again makes no driver call.
            if (_selected == value)
                return;
            _selected = value;
            // Passes the owner's handle, direction and index so the driver switches exactly this
            // channel.
            NativeInterop.AudioDriver_EnableChannel(_owner.GetHandle3(), _isInput, _index, value);
        }

        public int GetMixerIndex()
        {
            return _tag;
        }

        public void SetIndex(int value)
        {
            _tag = value;
        }
    }
}
