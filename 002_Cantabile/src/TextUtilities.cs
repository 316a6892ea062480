/// <summary>
/// Returns RouteFileResolver.ResolveExistingFile for the text, called with two fixed decoded
/// strings.
/// </summary>
internal static class TextUtilities
{
    public static string NormalizeText(string text)
    {
        return RouteFileResolver.ResolveExistingFile(text, StringDecoder.GetString(1409907586), StringDecoder.GetString(1409907603));
    }
}
