/// <summary>
/// How a bound remote control acts: as its binding point defines, as a toggle, or as a momentary
/// button
/// </summary>
internal enum OptionKind
{
    Default,
    Toggle,
    Momentary,
}
