using System.Collections.Generic;
using System.IO;

/// <summary>
/// A plugin index file chosen on the options window's paths page (one for VST2, one for VST3):
/// the index keeps the entries it loaded, one a line of the file.
/// </summary>
public sealed class PluginIndex
{
    readonly List<string> entries = new List<string>();

    /// <summary>
    /// Reads the index file; with replace, the entries loaded before are dropped first. A file that
    /// can't be read throws before anything is changed.
    /// </summary>
    public void Load(string path, bool replace)
    {
        string[] lines = File.ReadAllLines(path);
        if (replace)
            entries.Clear();
        foreach (string line in lines)
        {
            if (line.Trim().Length != 0)
                entries.Add(line.Trim());
        }
    }
}
