/*
 * Wraps file-system probes and enumerations so that failures come back as empty results, false or
 * null rather than as exceptions, and it adds helpers for validating file names and comparing
 * paths. The global alias lets other code use the same class under a second name.
 */
global using SafeFileSystem = SafeIo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal static class SafeIo
{
    // ---- filesystem probes/enumeration (empty/false on any error) ----

    public static IEnumerable<string> SafeEnumerateDirectories(string path, string pattern)
    {
        // ToList forces the enumeration inside the try, so errors raised during iteration are
        // caught here too.
        try { return Directory.EnumerateDirectories(path, pattern).ToList(); } catch { return Enumerable.Empty<string>(); }
    }

    public static IEnumerable<string> SafeEnumerateFiles(string path, string pattern)
    {
        try { return Directory.EnumerateFiles(path, pattern).ToList(); } catch { return Enumerable.Empty<string>(); }
    }

    public static IEnumerable<string> SafeEnumerateFiles(string path, string pattern, SearchOption o)
    {
        try { return Directory.EnumerateFiles(path, pattern, o).ToList(); } catch { return Enumerable.Empty<string>(); }
    }

    public static bool FileExists(string path)
    {
        try { return File.Exists(path); } catch { return false; }
    }

    /// <summary>First existing "<paramref name="dir"/>/<paramref name="file"/>" or null.</summary>
    public static string? FindOnPath(string? dir, string file)
    {
        if (string.IsNullOrEmpty(dir)) return null;
        // Splits a path-list string on the platform separator and skips empty segments. A segment
        // that makes Path.Combine throw ArgumentException is ignored, and the search goes on to
        // the next one.
        foreach (var d in dir.Split(Path.PathSeparator))
        {
            if (d.Length == 0) continue;
            try { var p = Path.Combine(d, file); if (FileExists(p)) return p; } catch (ArgumentException) { }
        }
        return null;
    }

    public static bool DirectoryExists(string path)
    {
        try { return Directory.Exists(path); } catch { return false; }
    }

    /// <summary>True iff <paramref name="s"/> contains no reserved char (\ / : &lt; &gt; * ? " |).</summary>
    public static bool IsValidFileName(string s)
    {
        return s.IndexOfAny(new[] { '\\', '/', ':', '<', '>', '*', '?', '"', '|' }) < 0;
    }

    public static void ThrowIfInvalidFileName(string s)
    {
        if (!IsValidFileName(s))
            throw new System.InvalidOperationException(string.Format("dialog.new_configuration.invalid_path", s));
    }

    public static string StripInvalidChars(string s)
    {
        var b = new System.Text.StringBuilder();
        foreach (var c in s)
        {
            if (c == '\\' || c == '/' || c == ':' || c == '<' || c == '>' || c == '*' || c == '?' || c == '"' || c == '|') continue;
            b.Append(c);
        }
        return b.ToString();
    }

    /// <summary>
    /// Returns true when dirPath lies at or below path. The separator appended first stops sibling
    /// matches: for path "C:\a", "C:\a\b" gives true, while "C:\ab" fails because "C:/ab" does not
    /// start with "C:/a/". The comparison ignores case.
    /// </summary>
    public static bool IsUnderDirectory(string path, string dirPath)
    {
        if (!path.EndsWith("\\")) path += "\\";
        path = path.Replace('\\', '/'); dirPath = dirPath.Replace('\\', '/');
        return dirPath.StartsWith(path, StringComparison.InvariantCultureIgnoreCase);
    }

    public static bool TryDeleteFile(string path)
    {
        try { File.Delete(path); return true; } catch { return false; }
    }
}
