/// <summary>
/// The short form of Localizer.Translate that the views use for their text: T("text") with
/// `using static Translation`. Text the translations file does not hold comes back as given.
/// </summary>
internal static class Translation
{
    public static string T(string text)
    {
        return Localizer.Translate(text, null);
    }
}

namespace Cantabile
{
    /// <summary>
    /// The same for the views in this namespace, with `using static Cantabile.Translation`.
    /// </summary>
    internal static class Translation
    {
        public static string T(string text)
        {
            return global::Translation.T(text);
        }
    }

    /// <summary>
    /// The same as "text".T().
    /// </summary>
    internal static class TranslationExtensions
    {
        public static string T(this string text)
        {
            return global::Translation.T(text);
        }
    }
}
