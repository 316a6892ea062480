/*
 * Translates text by looking up the exact source string in a phrase-to-translation table that is
 * loaded lazily from a JSON file beside the entry assembly. FindTranslationFile picks that file,
 * either from an override name or from the current UI culture. Translate loads the file on its
 * first call and caches it in a static dictionary shared by every caller. OverrideTranslations
 * swaps in a supplied table until its returned scope is disposed. The override name only takes
 * effect if it is set before the table is first loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Topten.GuiKit.Logging;
using Topten.JsonKit;

internal static class Localizer
{
    static string overrideName;
    /// <summary>
    /// Null until the first Translate call; after that it is never null again unless a scope
    /// restores a null value, so the file is searched and read only once.
    /// </summary>
    static Dictionary<string, TranslationEntry> translations;

    // Temporarily override the language setting
    public static string GetOverrideFileName()
    {
        return overrideName;
    }

    public static void SetOverrideFileName(string name)
    {
        overrideName = name;
    }

    public static string FindTranslationFile()
    {
        Log.WriteLine($"Searching for a translations file...");

        // Find entry point directory
        string directory = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        Log.WriteLine($"Entry point path: {directory}");

        // Specific language settings?
        if (GetOverrideFileName() != null)
        {
            // Create the file name
            Log.WriteLine($"Forcing language to {GetOverrideFileName()}");
            // For example, an override of "fr" tries only translations.fr.json; if that file is
            // missing, null is returned and the culture candidates below are not tried.
            string fileName = Path.Combine(directory, $"translations.{GetOverrideFileName()}.json");
            if (File.Exists(fileName))
            {
                Log.WriteLine($"Trying {fileName} - Found!");
                return fileName;
            }
            else
            {
                Log.WriteLine($"Trying {fileName} - Not Found");
            }
        }
        else
        {
            // Find preferred language
            var uic = CultureInfo.CurrentUICulture;
            Log.WriteLine($"Preferred language is: {uic.ThreeLetterISOLanguageName} / {uic.TwoLetterISOLanguageName} / {uic.Name}");

            // Try several combinations
            foreach (var i in new string[] { $"translations.{uic.ThreeLetterISOLanguageName}.json", $"translations.{uic.TwoLetterISOLanguageName}.json", $"translations.{uic.Name}.json", "translations.json" })
            {
                var fileName = Path.Combine(directory, i);
                if (File.Exists(fileName))
                {
                    Log.WriteLine($"Found: {fileName}");
                    return fileName;
                }
            }
        }

        // Didn't find a matching file
        Log.WriteLine($"No llanguage file found");
        return null;
    }

    /// <summary>
    /// Formats 16 bytes per row: a four-digit hex offset, the hex bytes with an extra gap after the
    /// eighth, then the printable ASCII column with other bytes shown as '.'. A short last row is
    /// padded so its ASCII column lines up, and no newline follows the last row; 20 bytes give two
    /// rows, the second with 4 bytes and 12 blank slots.
    /// </summary>
    static string FormatHexDump(Span<byte> data)
    {
        var sb = new StringBuilder();

        for (int o = 0; o < data.Length; o += 16)
        {
            var count = Math.Min(16, data.Length - o);
            sb.Append($"  {o:X4}  ");
            for (int x = 0; x < 16; x++)
            {
                if (x < count)
                    sb.Append($"{data[o + x]:x2} ");
                else
                    sb.Append($"   ");

                if (x == 7)
                    sb.Append($" ");
            }
            sb.Append($" |");

            for (int i = 0; i < count; i++)
            {
                var ch = data[o + i];
                sb.Append(ch < 32 || ch > 126 ? '.' : (char)ch);
            }

            sb.Append('|');
            if (o + count < data.Length)
                sb.AppendLine();
        }
        return sb.ToString();
    }

    public static string Translate(this string text, string context = null)
    {
        // Load mappings if not already
        if (translations == null)
        {
            var fileName = FindTranslationFile();
            try
            {
                if (fileName != null)
                {
                    // The table is assigned before parsing, so if parsing or a duplicate Phrase in
                    // Add throws, the catch logs it and any entries added so far stay in use.
                    translations = new Dictionary<string, TranslationEntry>();
                    var entries = Json.ParseFile<List<TranslationEntry>>(fileName);
                    foreach (var i in entries)
                    {
                        translations.Add(i.Phrase, i);
                    }
                    Log.WriteLine($"Loaded {translations.Count} translations");
                }
            }
            catch (Exception x)
            {
                Log.WriteLine($"Failed to load translations from {fileName}:\n{x.Message}");
            }
        }

        // No translations avaiable
        if (translations == null)
        {
            // An empty table lets the lookup below proceed and stops the file search from
            // repeating on every call.
            translations = new Dictionary<string, TranslationEntry>();
        }

        // Find translation
        if (translations.TryGetValue(text, out var entry))
            return entry.Translation;
        else
            return text;
    }

    /// <summary>
    /// Looks up a text by its key, in the key-based table that Localization reads.
    /// </summary>
    public static string Localize(this string key, string context)
    {
        return Localization.Localize(key);
    }

    // Overrides the get translation function to use the specified translation dictionary
    internal static IDisposable OverrideTranslations(IReadOnlyDictionary<string, string> overrides)
    {
        var old = translations;
        // Each override becomes an entry whose Phrase is its key, so Translate finds it the same
        // way as a file entry.
        translations = overrides.ToDictionary(o => o.Key, o => new TranslationEntry() { Phrase = o.Key, Translation = o.Value });
        return new TranslationScope(old);
    }

    private sealed class TranslationScope(Dictionary<string, TranslationEntry> previous) : IDisposable
    {
        private readonly Dictionary<string, TranslationEntry> saved = previous;

        public void Dispose()
        {
            // Restores the table captured when the scope was created, which may be null and cause
            // a reload on the next Translate. Nested scopes restore correctly only if they are
            // disposed in reverse order.
            Localizer.translations = saved;
        }
    }
}
