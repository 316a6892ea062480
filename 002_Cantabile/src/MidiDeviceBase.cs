/*
 * Base for MIDI input and output ports: it holds the device name list, colour, MIDI filter and
 * image events, and chooses the concrete subclass when JSON is read. The static constructor
 * registers a factory that reads a type key and builds a MidiRoute or a ChannelRouter.
 * OnJsonWriting writes the same key and literal, so a saved port loads back as the same kind. The
 * constructor wires a FallbackLookup over the filter with CreateRouteForChannel as its value
 * provider, and the ISearchable members pass straight through to that lookup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Topten.JsonKit;
using Cantabile;

public abstract class MidiDeviceBase : IndicatorDefinition, IAliasedChannel, IAudioDevice, IJsonWriting, ISearchable, INamedItem
{
    private BasicColor _color;

    [Json("midiDevices")]
    private List<string> _midiDevices;

    private FallbackLookup _lookup;

    public abstract ushort ChannelMask { get; set; }

    // Only audio ports sound the metronome; the port dialog hides the choice for MIDI ports.
    public bool ConnectToMetronome { get; set; }

    public abstract IndicatorState CreateEngine();

    public abstract IHandleSource CreateRoute();

    static MidiDeviceBase()
    {
        Json.RegisterTypeFactory(typeof(MidiDeviceBase), (reader, key) =>
        {
            // Any other key is left to the default handling; an unknown type literal throws
            // InvalidDataException with the literal in its message.
            if (key != StringDecoder.GetString(1410066220))
                return null;

            return reader.ReadLiteral(literal =>
            {
                string kind = (string)literal;
                if (kind == StringDecoder.GetString(1410006604))
                    return new MidiRoute();
                if (kind == StringDecoder.GetString(1410006620))
                    return new ChannelRouter();
                throw new InvalidDataException(string.Format(StringDecoder.GetString(1410006643), literal));
            });
        });
    }

    /// <summary>
    /// KeepInstance reads into the existing filter, so the instance handed to the lookup in the
    /// constructor stays the one in use.
    /// </summary>
    [Json("midiFilter", KeepInstance = true)]
    private MidiFilter _midiFilter = new MidiFilter();

    private readonly PrioritizedEvent _primaryImage = new PrioritizedEvent();
    private readonly PrioritizedEvent _secondaryImage = new PrioritizedEvent();

    public MidiDeviceBase()
    {
        _lookup = new FallbackLookup(_midiFilter);
        _lookup.SetValueProvider(CreateRouteForChannel);
    }

    public override bool IsActive()
    {
        return true;
    }

    /// <summary>
    /// The getter always returns null and ExcludeIfNull then skips the key, so it is never written;
    /// reading a non-null value turns it into a one-entry device list.
    /// </summary>
    [Json("midiPort", ExcludeIfNull = true)]
    private string LegacyMidiDevice
    {
        get { return null; }
        set
        {
            if (value != null)
                SetMidiDevices(new List<string>() { value });
        }
    }

    protected static bool IsFeatureAvailable()
    {
        return AppEnvironment.IsFormatEnabled(FeatureFlag.MidiRouting);
    }

    [Json("color")]
    public BasicColor Color
    {
        get { return _color; }
        set { _color = value; }
    }

    public bool IsOnlyDevice(string name)
    {
        // True only for exactly one device with this name and every bit of the 16-bit mask set.
        return _midiDevices != null && _midiDevices.Count == 1 && _midiDevices[0] == name && ChannelMask == 0xFFFF;
    }

    public List<string> GetMidiDevices()
    {
        // Created on first use; GetRawMidiDevices returns the field without this step, so it can
        // give null.
        if (_midiDevices == null)
            _midiDevices = new List<string>();
        return _midiDevices;
    }

    public void SetMidiDevices(List<string> devices)
    {
        _midiDevices = devices;
    }

    internal List<string> GetRawMidiDevices()
    {
        return _midiDevices;
    }

    public MidiFilter GetMidiFilter()
    {
        return _midiFilter;
    }

    public override bool IsInput()
    {
        return this is MidiRoute;
    }

    public List<string> GetAliasList(object context)
    {
        return GetMidiDevices();
    }

    public void SetAliasList(object context, List<string> aliases)
    {
        SetMidiDevices(aliases);
    }

    void IJsonWriting.OnJsonWriting(IJsonWriter writer)
    {
        writer.WriteKey(StringDecoder.GetString(1410066220));
        writer.WriteStringLiteral(this is MidiRoute ? StringDecoder.GetString(1410006604) : StringDecoder.GetString(1410006620));
    }

    protected override void OnNameChanged()
    {
        // The primary image event fires before the base name-change handling.
        GetPrimaryImage().Invoke();
        base.OnNameChanged();
    }

    public PrioritizedEvent GetPrimaryImage()
    {
        return _primaryImage;
    }

    public PrioritizedEvent GetSecondaryImage()
    {
        return _secondaryImage;
    }

    public string GetDisplayName()
    {
        return (IsInput() ? StringDecoder.GetString(1410003212).Translate() : StringDecoder.GetString(1410006782).Translate()) + StringDecoder.GetString(1410044274) + GetName();
    }

    protected virtual IHandleSource CreateRouteForChannel(int channel)
    {
        return null;
    }

    IEnumerable<string> ISearchable.GetNames()
    {
        return _lookup.GetStatusLines();
    }

    int ISearchable.GetCount()
    {
        return _lookup.GetPriority();
    }

    object ISearchable.BeginQuery(int channel, Action<MidiMessage> callback)
    {
        return _lookup.Subscribe(channel, callback);
    }

    void ISearchable.EndQuery(object token)
    {
        _lookup.Unsubscribe(token);
    }
}
