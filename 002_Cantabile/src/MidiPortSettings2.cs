using System;
using System.Collections.Generic;
using Topten.JsonKit;

public sealed partial class MidiPortSettings2 : IAliasedChannel, IAudioDevice, ISearchable, INamedItem, INamedText
{
    string _label;
    internal ObservableItemHost _itemHost;
    internal MessageForwarder _forwarder;
    MediaPlayerRack _device;
    [Json("name")]
    string _name;
    string _mediaPlayerPortName;
    FallbackLookup _fallback;
    readonly PrioritizedEvent _primaryImage = new PrioritizedEvent();
    readonly PrioritizedEvent _secondaryImage = new PrioritizedEvent();
    bool _enabled = true;
    /// <summary>
    /// All 16 bits set, so every MIDI channel passes by default.
    /// </summary>
    ushort _channelMask = 0xFFFF;
    [Json("midiFilter", KeepInstance = true)]
    MidiFilter _midiFilter = new MidiFilter();

    public MidiPortSettings2()
    {
        // The name is still unset here, so the host and the filter receive the initial null;
        // SetName does not pass later names on to them.
        _itemHost = new ObservableItemHost(false);
        _forwarder = new MessageForwarder();
        _itemHost.SetName(GetName());
        _midiFilter.SetName(GetName());
        // Built after the filter so the lookup wraps the instance that JSON loading fills, kept
        // because of KeepInstance.
        _fallback = new FallbackLookup(_midiFilter);
    }

    public string GetLabel()
    {
        return _label;
    }

    public void SetLabel(string value)
    {
        _label = value;
    }

    public MediaPlayerRack GetDevice()
    {
        return _device;
    }

    /// <summary>
    /// The primary event fires on every change; the secondary one only when the device is cleared.
    /// </summary>
    public void SetDevice(MediaPlayerRack value)
    {
        _device = value;
        GetPrimaryImage().Invoke();
        if (_device == null)
            GetSecondaryImage().Invoke();
        OnDeviceChanged();
    }

    protected void OnDeviceChanged()
    {
    }

    public string GetName()
    {
        return _name;
    }

    public void SetName(string value)
    {
        _name = value;
        GetPrimaryImage().Invoke();
    }

    [Json("MediaPlayerPortName")]
    public string MediaPlayerPortName
    {
        get { return _mediaPlayerPortName; }
        set { _mediaPlayerPortName = value; }
    }

    /// <summary>
    /// Returns empty when no device is attached, so callers need not check for null.
    /// </summary>
    public string GetQualifiedName()
    {
        if (GetDevice() == null)
            return string.Empty;
        return string.Format(StringDecoder.GetString2(1410009744), GetDevice().GetDisplayName(), GetName());
    }

    public PrioritizedEvent GetPrimaryImage()
    {
        return _primaryImage;
    }

    public PrioritizedEvent GetSecondaryImage()
    {
        return _secondaryImage;
    }

    /// <summary>
    /// A media player's MIDI port sends the player's tracks into the rack: never an input.
    /// </summary>
    public bool IsInput()
    {
        return false;
    }

    public bool IsHidden()
    {
        return false;
    }

    public bool Enabled
    {
        get { return _enabled; }
        set { _enabled = value; }
    }

    public bool Default
    {
        get { return false; }
    }

    public ushort ChannelMask
    {
        get { return _channelMask; }
        set { _channelMask = value; }
    }

    public MidiFilter GetMidiFilter()
    {
        return _midiFilter;
    }

    IEnumerable<string> ISearchable.GetNames()
    {
        return _fallback.GetStatusLines();
    }

    /// <summary>
    /// Reports the fallback's priority as the count.
    /// </summary>
    int ISearchable.GetCount()
    {
        return _fallback.GetPriority();
    }

    object ISearchable.BeginQuery(int id, Action<MidiMessage> callback)
    {
        return _fallback.Subscribe(id, callback);
    }

    void ISearchable.EndQuery(object token)
    {
        _fallback.Unsubscribe(token);
    }

    string INamedText.GetText()
    {
        return GetName();
    }
}
