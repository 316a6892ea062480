namespace Topten.GuiKit.Translation
{
    /// <summary>
    /// Marks the toolkit's user-visible text for translation. The toolkit holds no translations, so
    /// each text comes back as written.
    /// </summary>
    public static class Translation
    {
        public static string T(this string text)
        {
            return text;
        }
    }
}
