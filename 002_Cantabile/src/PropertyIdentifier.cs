/// <summary>
/// The ids under which the filter items set their properties on their native counterparts, for the
/// items that name them; the others give the numbers directly, and the named ones share those
/// numbers where they mean the same property.
/// </summary>
static class PropertyIdentifier
{
    public const int ChannelMask = 2;
    public const int NewChannel = 5;
    public const int Duplicate = 6;
    public const int KeyRangeLow = 39;
    public const int KeyRangeHigh = 40;
    public const int SuppressOutOfRangeNotes = 41;
    public const int Controllers = 57;
    public const int Notes = 110;
    public const int Velocity = 111;
    public const int SuppressOriginalEvent = 112;
    public const int TargetNote = 113;
    public const int Retriggerable = 114;
    public const int MaxPolyphony = 115;
    public const int MaxNoteAge = 116;
    public const int ReleaseMode = 117;
    public const int ReleaseNote = 118;
    public const int ReleaseCC = 119;
    public const int SelectProgramCC = 120;
    public const int NextProgramCC = 121;
    public const int PreviousProgramCC = 122;
}
