/// <summary>
/// Names of the theme classes a view switches between at run time (the text area's own class and
/// its fixed pitch variant).
/// </summary>
internal static class ThemeClasses
{
    public const string TextEditor = "TextArea";
    public const string FixedPitchTextEditor = "TextAreaFixedPitch";
}
