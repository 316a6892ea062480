/// <summary>
/// Which notes a note filter item acts on.
/// </summary>
public enum NoteKinds
{
    All,
    White,
    Black,
}

/// <summary>
/// Which way the note-off converter rewrites notes: a note-on of velocity 0 into a note-off, or a
/// note-off into a note-on of velocity 0.
/// </summary>
public enum NoteOffConversionMode
{
    Velocity0ToNoteOff,
    NoteOffToVelocity0,
}

/// <summary>
/// What the event suppressor drops of the matching notes: the notes, their after touch, or both
/// (the flags combined). Notes and AfterTouch are the other names of the single flags.
/// </summary>
public enum SuppressNotesMode
{
    NotesOnly = 1,
    AfterTouchOnly = 2,
    NotesAndAfterTouch = NotesOnly | AfterTouchOnly,

    Notes = NotesOnly,
    AfterTouch = AfterTouchOnly,
}
