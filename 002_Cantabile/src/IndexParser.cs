/// <summary>
/// Removes the first character when text starts with a decoded prefix, then parses an integer.
/// Returns -1 on failure.
/// </summary>
internal static class IndexParser
{
    public static int ParseIndex(string text)
    {
        if (text.StartsWith(StringDecoder.GetString(1410057067)))
        {
            text = text.Substring(1);
        }

        if (int.TryParse(text, out int index))
        {
            return index;
        }

        return -1;
    }
}
