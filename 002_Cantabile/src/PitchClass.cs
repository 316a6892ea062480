/// <summary>
/// The twelve pitch classes, numbered as the note number modulo 12 (C is 0).
/// </summary>
public enum PitchClass
{
    C,
    CSharp,
    D,
    DSharp,
    E,
    F,
    FSharp,
    G,
    GSharp,
    A,
    ASharp,
    B,
}
