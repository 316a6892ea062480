/// <summary>
/// Maps fixed keys of the form string#name#n to display text, each value produced by decoding a
/// numeric id with StringDecoder and passing it through Localizer.Translate. All values are
/// computed once, when the static field is initialized, not on each lookup. The field is a public,
/// writable Dictionary, so any caller can add, replace or remove entries.
/// </summary>
public static class TextTable
{
    public static System.Collections.Generic.Dictionary<string, string> Entries = new System.Collections.Generic.Dictionary<string, string>
    {
        { "string#relativeValueEncoder#1", Localizer.Translate(StringDecoder.GetString(1410070278), null) },
        { "string#valueMap#1", Localizer.Translate(StringDecoder.GetString(1410060243), null) },
        { "string#valueMapMulti#1", Localizer.Translate(StringDecoder.GetString(1410059781), null) },
        { "string#valueEncoding#1", Localizer.Translate(StringDecoder.GetString(1409999660), null) },
        { "string#bmfMapping#5", Localizer.Translate(StringDecoder.GetString(1409999686), null) },
        { "string#bmfMapping#4", Localizer.Translate(StringDecoder.GetString(1410059942), null) },
        { "string#bmfMapping#8", Localizer.Translate(StringDecoder.GetString(1410071923), null) },
        { "string#bmfMapping#3", Localizer.Translate(StringDecoder.GetString(1410059728), null) },
        { "string#sendRawMidiData#1", Localizer.Translate(StringDecoder.GetString(1409999715), null) },
        { "string#statusModifier#1", Localizer.Translate(StringDecoder.GetString(1409999734), null) },
        { "string#statusFilter#1", Localizer.Translate(StringDecoder.GetString(1409999768), null) },
    };
}
