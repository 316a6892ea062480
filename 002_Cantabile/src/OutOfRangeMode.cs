namespace Cantabile.Core;

/// <summary>
/// What a mapping does with a value outside its source range: drops it, clamps it to the range,
/// slides the range along with it, or passes it through unmapped (Pass is the other name).
/// </summary>
public enum OutOfRangeMode
{
    Discard,
    Clamp,
    Slide,
    Passthrough,

    Pass = Passthrough,
}
