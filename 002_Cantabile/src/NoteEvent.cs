/// <summary>
/// A MIDI event as the native hook passes it to its callback (by value): the note or controller
/// number, its value, the program number of a program change, and the id of the signal it came on.
/// </summary>
public struct NoteEvent
{
    public int Number;
    public int Value;
    public int ProgramNumber;
    public uint SignalID;
}
