using Cantabile.Bindings;
using Topten.JsonKit;

/// <summary>
/// The "adjust transpose" command point: each command moves an integer value (a transpose in
/// semitones) by a semitone or an octave, as its mode says.
/// </summary>
internal sealed class PitchAdjuster : BindingPoint
{
    readonly IIntegerValue _value;

    public PitchAdjuster(IIntegerValue value)
    {
        _value = value;
        SetPointKind(BindingPointKind.Command);
        ValueSetter = x => Adjust();
    }

    public enum AdjustMode
    {
        None,
        Up,
        Down,
        OctaveUp,
        OctaveDown,
        OctaveUpSnapped,
        OctaveDownSnapped,
    }

    [Json("mode")]
    public AdjustMode Mode { get; set; }

    void Adjust()
    {
        int value = _value.GetValue();
        switch (Mode)
        {
            case AdjustMode.Up: value += 1; break;
            case AdjustMode.Down: value -= 1; break;
            case AdjustMode.OctaveUp: value += 12; break;
            case AdjustMode.OctaveDown: value -= 12; break;
            // The snapped modes move to the next whole octave: 3 goes up to 12 and down to 0.
            case AdjustMode.OctaveUpSnapped: value = FloorOctave(value) + 12; break;
            case AdjustMode.OctaveDownSnapped: value = -FloorOctave(-value) - 12; break;
            default: return;
        }
        _value.SetValue(value);
    }

    static int FloorOctave(int value) => value >= 0 ? value / 12 * 12 : -((-value + 11) / 12 * 12);
}
