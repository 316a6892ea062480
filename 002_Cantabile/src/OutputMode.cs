/// <summary>
/// When a transport sequence setting reports: at a position, on crossing it, inside a section,
/// before or after a position, or inside a range. The value is handed to the native object.
/// </summary>
public enum OutputMode
{
    Position,
    CrossPosition,
    InSection,
    Relative,
    InRange,
}
