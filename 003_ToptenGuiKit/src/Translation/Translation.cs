namespace Topten.GuiKit.Translation
{
    /// <summary>
    /// Marks the toolkit's user-visible text for translation. The toolkit holds no translations, so
    /// each text comes back as written.
    /// </summary>
    public static class Translation
    {
        public static string T(string text)
        {
            return text;
        }
    }

    public static class TranslationExtensions
    {
        /// <summary>
        /// The text translated (see <see cref="Translation.T"/>)
        /// </summary>
        public static string T(this string text)
        {
            return Translation.T(text);
        }
    }
}
