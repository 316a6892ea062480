// Stand-in for the runtime that hides the program's strings behind numeric ids. No table holds the
// strings, and this decodes nothing: each id gives a neutral placeholder made from the id itself
// (the same id, the same text), so that the code that uses the strings runs.
internal static class StringDecoder
{
    public static string GetString(int id)
    {
        return HiddenString.Placeholder(id);
    }

    public static string GetString2(int id)
    {
        return HiddenString.Placeholder(id);
    }
}

internal static class StringTable
{
    public static string Get(int id)
    {
        return HiddenString.Placeholder(id);
    }

    public static string GetString(int id)
    {
        return HiddenString.Placeholder(id);
    }

    public static string cud(int id)
    {
        return HiddenString.Placeholder(id);
    }
}

internal static class HiddenString
{
    // "s_" and the id: some hidden strings are number formats (ToString(format)), and a letter
    // followed by digits alone would be read as a standard format and refused.
    public static string Placeholder(int id)
    {
        return "s_" + id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}
