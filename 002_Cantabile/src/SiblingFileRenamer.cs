using Cantabile.Bindings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

sealed class SiblingFileRenamer
{
    string m_originalDir;
    string m_originalBaseName;
    string m_originalExtension;

    string m_swapDir;
    string m_swapBaseName;

    string[] m_originalPaths;
    string[] m_swapPaths;
    public SiblingFileRenamer(string beforePath, string afterPath, string[] auxFileExtensions, bool excludeBeforePath)
    {
        m_originalBaseName = Path.GetFileNameWithoutExtension(beforePath);
        m_swapBaseName = Path.GetFileNameWithoutExtension(afterPath);
        m_originalExtension = Path.GetExtension(beforePath);

        m_originalDir = Path.GetDirectoryName(beforePath);
        m_swapDir = Path.GetDirectoryName(afterPath);

        // Matching ignores case, and exclusions match only exact paths as built here. beforePath
        // must be given in the same form that Directory.GetFiles returns.
        var exclude = new HashSet<string>(StringComparer.InvariantCultureIgnoreCase);
        if (excludeBeforePath)
        {
            exclude.Add(beforePath);
        }
        foreach (var i in auxFileExtensions)
        {
            exclude.Add(Path.Combine(m_originalDir, m_originalBaseName + i));
        }

        // The prefix match also catches longer names. With base "song", "songbook.txt" matches and
        // maps to the new base plus "book.txt".
        m_originalPaths = Directory.GetFiles(m_originalDir, m_originalBaseName + "*")
            .Where(x => !exclude.Contains(x))
            .ToArray();

        m_swapPaths = m_originalPaths
            .Select(x => Path.Combine(m_swapDir, m_swapBaseName + Path.GetFileName(x).Substring(m_originalBaseName.Length)))
            .ToArray();
    }

    public static bool ValidateFile(string From, string To, string[] auxFileExtensions)
    {
        try
        {
            return true;
        }
        catch (Exception e)
        {
            Topten.GuiKit.MessageBox.Error(e);
            return false;
        }
    }

    public static bool TryMoveFile(string From, string To, string[] auxFileExtensions)
    {
        try
        {
            // Failures are shown to the user and reported as false instead of thrown. The
            // auxFileExtensions parameter is not used here.
            File.Move(From, To);
            return true;
        }
        catch (Exception e)
        {
            Topten.GuiKit.MessageBox.Error(e);
            return false;
        }
    }
}
