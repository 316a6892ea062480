/*
 * A MIDI filter item of the sysex-encoder type whose settings are serialized as JSON and passed to
 * its base through SetAndNotify with numeric keys. Assigning the pattern text rebuilds a
 * BitPatternMatcher with variables c, k and v, wraps it in an InitialLoader and publishes that
 * loader's handle. Most other setters store a field and forward its value.
 */
using Cantabile;
using Cantabile.Core;

sealed class MidiMapping : FilterItemBase
{
    public MidiMapping() : base(MidiFilterItemType.SysexEncoder)
    {
    }

    [Topten.JsonKit.Json("sysexPattern")]
    public string SysexPattern 
    {
        get
        {
            // Null until a pattern has been assigned once.
            return _generator?.GetPatternText();
        }
        set
        {
            // Each assignment replaces both the matcher and the loader, and the three variables
            // are defined before the pattern is set.
            _generator = new BitPatternMatcher();
            _generator.DefineVariable("c", 1);
            _generator.DefineVariable("k", 2);
            _generator.DefineVariable("v", 3);
            _generator.SetPattern(value);
            _recognizer = new InitialLoader(_generator);
            SetAndNotify(80, _recognizer.GetHandle3());
        }
    }

    public string GetPatternText()
    {
        if (_generator==null)
            return null;

        // Returns the matcher's GetError result, not the pattern; UIText reads a non-null result
        // as "using params".
        return _generator.GetError();
    }

    [Topten.JsonKit.Json("channelMask")]
    public uint ChannelMask
    {
        get { return _mask; } 
        set { SetAndNotify(2, _mask = value); }
    }

    [Topten.JsonKit.Json("controllerKind")]
    public ControllerKind ControllerKind
    {
        get { return _controllerKind; } 
        set { SetAndNotify(71, (int)(_controllerKind = value)); }
    }

    [Topten.JsonKit.Json("controller")]
    public int Controller 
    { 
        get { return _controller; } 
        set { SetAndNotify(3, _controller = value); }
    }

    [Topten.JsonKit.Json("value")]
    public int Value 
    {
        get { return _value; } 
        set { SetAndNotify(81, _value = value); }
    }

    [Topten.JsonKit.Json("suppress")]
    public bool Suppress
    {
        get { return _suppress; }
        // The base receives the inverse: true is sent as false.
        set { _suppress = value; SetAndNotify(6, !value); }
    }

    public override string UIText()
    {
        {
            // A zero mask or an unset pattern shows the warning text.
            if (_mask==0 || SysexPattern == null)
                return Localizer.Translate("No Sysex Pattern!", null);

            return string.Format(Localizer.Translate("SysEx Pattern {0}= '{1}'", null), GetPatternText() != null ? "(using params) " : string.Empty, SysexPattern);
        }
    }

    BitPatternMatcher _generator;
    InitialLoader _recognizer;
    /// <summary>
    /// By default the low 16 bits are set.
    /// </summary>
    uint _mask = 65535u;
    int _controller = -1;
    int _value = -1;
    bool _suppress = true;
    ControllerKind _controllerKind;
}
