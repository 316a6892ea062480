namespace Cantabile.ShowNotes;

/// <summary>
/// How a show note's text is aligned.
/// </summary>
public enum ShowNoteAlignment
{
    Left,
    Center,
    Right,
}
