/*
 * Builds a static dictionary, once at type initialization, that maps untranslated key strings to
 * translated text. Both the key and the value are fetched from StringDecoder by numeric id. Only
 * the value passes through Localizer.Translate. Lookups therefore use the raw key, while the
 * results reflect whatever language is active when the class is first used.
 */
using System.Collections.Generic;

public static class StringTable3
{
    static string Key(int id) => StringDecoder.GetString(id);

    static string Localized(int id) => Localizer.Translate(StringDecoder.GetString(id), null);

    /// <summary>
    /// A repeated key would make the collection initializer throw, which would fail the type's
    /// static initialization.
    /// </summary>
    public static Dictionary<string, string> Translations = new Dictionary<string, string>()
    {
        { Key(1410003003), Localized(1410003016) },
        { Key(1410003033), Localized(1410003049) },
        { Key(1410040862), Localized(1410003065) },
        { Key(1410040880), Localized(1410003086) },
        { Key(1410040905), Localized(1410003106) },
        { Key(1410040930), Localized(1410003126) },
        { Key(1410040953), Localized(1410003151) },
        { Key(1410003179), Localized(1410003195) },
        { Key(1410003712), Localized(1410003734) },
        { Key(1410003744), Localized(1410003770) },
        { Key(1410003786), Localized(1410003808) },
        { Key(1410003833), Localized(1410003855) },
        { Key(1410040980), Localized(1410003866) },
        { Key(1410003883), Localized(1410003904) },
        { Key(1410003928), Localized(1410003949) },
        { Key(1410041178), Localized(1410003463) },
        { Key(1410041215), Localized(1410003492) },
        { Key(1410041242), Localized(1410003520) },
        { Key(1410041279), Localized(1410003563) },
        { Key(1410041306), Localized(1410003591) },
        { Key(1410041336), Localized(1410003620) },
        { Key(1410003659), Localized(1410003675) },
    };
}
