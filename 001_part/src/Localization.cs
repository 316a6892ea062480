/*
 * Translates strings through a JSON dictionary that is loaded on first use and kept in a static
 * cache shared by all calls. FindLocalizationFile searches the entry assembly's directory for
 * candidates in a fixed order: the three-letter ISO language code, then the two-letter code, then
 * the full culture name, then a culture-independent fallback file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Topten.JsonKit;

static class Localization
{
    static Dictionary<string, TranslationEntry> localCache;
    public static string FindLocalizationFile()
    {
        var assemblyPath = Path.GetDirectoryName( Assembly.GetEntryAssembly().Location );
        CultureInfo currentCulture = CultureInfo.CurrentUICulture;
        // Each candidate name comes from the same StringTable format string filled with a
        // different language identifier, and the first file that exists wins.
        string path = Path.Combine( assemblyPath, string.Format( StringTable.cud( -695668351 ), currentCulture.ThreeLetterISOLanguageName ) );
        if( File.Exists( path ) )
        {
            return path;
        }

        path = Path.Combine( assemblyPath, string.Format( StringTable.cud( -695668351 ), currentCulture.TwoLetterISOLanguageName ) );
        if( File.Exists( path ) )
        {
            return path;
        }

        path = Path.Combine( assemblyPath, string.Format( StringTable.cud( -695668351 ), currentCulture.Name ) );
        if( File.Exists( path ) )
        {
            return path;
        }

        // If this fallback file is also absent, null is returned and no translations load.
        path = Path.Combine( assemblyPath, StringTable.cud( -695668248 ) );
        if( File.Exists( path ) )
        {
            return path;
        }

        return null;
    }

    public static string Localize( this string key )
    {
        if( localCache == null )
        {
            var path = FindLocalizationFile();

            try
            {
                if( path != null )
                {
                    localCache = Json.ParseFile<Dictionary<string, TranslationEntry>>( path, default( JsonOptions ) );
                }
            }
            catch( Exception ex )
            {
                // Parse errors are only written to the console, and the cache stays null.
                Console.WriteLine( StringTable.cud( -695668229 ), path, ex.Message );

            }
        }

        // An empty map is cached when no file was found or parsing failed, so later calls don't
        // search or parse again and every key comes back unchanged.
        if( localCache == null )
        {
            localCache = new Dictionary<string, TranslationEntry>();
        }


        TranslationEntry val;
        if( localCache.TryGetValue( key, out val ) )
        {
            return val.Translation;
        }

        // A key with no entry is returned as given.
        return key;
    }
}
