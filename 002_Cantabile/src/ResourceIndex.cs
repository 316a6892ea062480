/*
 * Loads lists of numbered patch names from either .ins instrument definition files or .txt patch
 * lists into Groups of Entries. Load resolves the path, falling back to a file-name search under a
 * shared static root, and then returns a cached index if the file's last write time has not
 * changed. Otherwise it rereads the file into the same instance. TryLoad wraps Load and turns a
 * null path or any failure into null. FindEntry splits a number into a group number and a sub
 * number and looks both up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal sealed class ResourceIndex
{
    /// <summary>
    /// Static and shared by all instances; Load searches here by file name when the requested path
    /// does not exist.
    /// </summary>
    private static string _searchRoot;
    private string _filePath;
    private DateTime _lastWriteTime;
    public List<Group> Groups = new List<Group>();

    private ResourceIndex()
    {
    }

    /// <summary>
    /// Keyed by the resolved file path, so a missing path found under the search root is cached
    /// under the found location.
    /// </summary>
    private static Dictionary<string, ResourceIndex> _cache = new Dictionary<string, ResourceIndex>();

    /// <summary>
    /// Returns null for a null path and for any exception, such as a missing file, an unsupported
    /// extension or a circular BasedOn chain.
    /// </summary>
    public static ResourceIndex TryLoad(string path)
    {
        try
        {
            if (path == null)
                return null;
            return Load(path);
        }
        catch
        {
            return null;
        }
    }

    public static string GetSearchRoot()
    {
        return _searchRoot;
    }

    public static void SetSearchRoot(string value)
    {
        _searchRoot = value;
    }

    private static ResourceIndex Load(string path)
    {
        // Only the file name is searched under the root; any directory part of the requested path
        // is dropped.
        if (!SafeIo.FileExists(path))
        {
            string found = SafeIo.FindOnPath(GetSearchRoot(), Path.GetFileName(path));
            if (found == null)
                throw new FileNotFoundException(string.Format(Localizer.Translate("File not found: {0}", null), path));
            path = found;
        }

        // A cached index is reused only while the file on disk still has the write time that was
        // recorded when it was read.
        if (_cache.TryGetValue(path, out var cached) && File.GetLastWriteTime(path) == cached.GetLastWriteTime())
            return cached;

        // A stale cached instance is refilled in place rather than replaced, so code that already
        // holds it sees the reloaded groups.
        var index = cached ?? new ResourceIndex();
        index.Read(path);
        // GetFilePath equals the path just passed to Read, so the cache key matches the lookup key
        // used above.
        _cache[index.GetFilePath()] = index;
        return index;
    }

    /// <summary>
    /// Example: 300 gives group number 300 &gt;&gt; 7 = 2 and sub number 300 &amp; 127 = 44; if
    /// either lookup fails, both parts of the result are null.
    /// </summary>
    public (Group group, Entry entry) FindEntry(int number)
    {
        int groupNumber = number >> 7;
        int subNumber = number & 127;
        // Compares each Group.Key directly with number >> 7, and the first matching group wins.
        var group = Groups.FirstOrDefault(x => x.Key == groupNumber);
        if (group != null)
        {
            var entry = group.Entries.FirstOrDefault(x => x.Number == subNumber);
            if (entry != null)
                return (group, entry);
        }
        return (null, null);
    }

    public string GetFilePath()
    {
        return _filePath;
    }

    private void SetFilePath(string value)
    {
        _filePath = value;
    }

    public DateTime GetLastWriteTime()
    {
        return _lastWriteTime;
    }

    private void SetLastWriteTime(DateTime value)
    {
        _lastWriteTime = value;
    }

    /// <summary>
    /// Clears Groups and records the write time before parsing; an extension other than .ins or
    /// .txt throws after that.
    /// </summary>
    private void Read(string path)
    {
        SetFilePath(path);
        Groups.Clear();
        SetLastWriteTime(File.GetLastWriteTime(path));
        string ext = Path.GetExtension(path);
        // The extension comparison ignores case, so .INS and .Txt are accepted too.
        if (string.Compare(ext, ".ins", true) == 0)
        {
            ReadInstrumentFile(path);
            return;
        }
        if (string.Compare(ext, ".txt", true) == 0)
        {
            ReadPatchListFile(path);
            return;
        }
        throw new InvalidDataException(string.Format(Localizer.Translate("Unsupported file type: {0}", null), ext));
    }

    /// <summary>
    /// Parses two kinds of block: [section] lists of number=name under .Patch Names, and
    /// Patch[n]=section lines under .Instrument Definitions. Sections are resolved while reading,
    /// so a section must appear earlier in the file than the Patch line that names it.
    /// </summary>
    private void ReadInstrumentFile(string path)
    {
        var sections = new Dictionary<string, Section>();
        var visiting = new HashSet<string>();
        var separator = new char[] { '=' };
        string sectionName = null;
        var state = ParseState.None;

        using (var reader = new StreamReader(path))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Everything after the first ';' is dropped as a comment, and the rest is trimmed.
                line = line.Split(';')[0].Trim();
                if (line.StartsWith("."))
                {
                    if (string.Compare(line, ".Patch Names", true) == 0)
                    {
                        state = ParseState.PatchNames;
                        sectionName = null;
                    }
                    else if (string.Compare(line, ".Instrument Definitions", true) == 0)
                    {
                        state = ParseState.InstrumentDefinitions;
                        sectionName = null;
                    }
                    else
                    {
                        // Any other line starting with a dot ends the current block, and lines are
                        // ignored until a known heading appears.
                        state = ParseState.None;
                    }
                }
                else if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    // Example: [GM Drums] sets the current section name to GM Drums.
                    sectionName = line.Substring(1, line.Length - 2);
                }
                else
                {
                    if (state == ParseState.PatchNames)
                    {
                        // The line is split at the first '=' only, so 5=Piano=Bright gives the key
                        // 5 and the text Piano=Bright.
                        var parts = line.Split(separator, 2);
                        if (parts.Length == 2 && !string.IsNullOrEmpty(sectionName))
                        {
                            if (!sections.TryGetValue(sectionName, out var section))
                            {
                                section = new Section { Name = sectionName };
                                sections[sectionName] = section;
                            }

                            // BasedOn names the parent section, whose entries are inherited when
                            // the section is collected.
                            if (string.Compare(parts[0], "BasedOn", true) == 0)
                            {
                                section.ParentName = parts[1];
                                continue;
                            }

                            // int.TryParse accepts surrounding whitespace, so a key such as " 12 "
                            // still parses; other keys are ignored.
                            if (int.TryParse(parts[0], out var number))
                            {
                                section.Entries.Add(new Entry
                                {
                                    Number = number,
                                    Text = parts[1].Trim(),
                                });
                                continue;
                            }
                        }
                    }

                    if (state == ParseState.InstrumentDefinitions)
                    {
                        var parts = line.Split(separator, 2);
                        if (parts.Length == 2)
                        {
                            parts[0] = parts[0].Trim();
                            parts[1] = parts[1].Trim();
                            // Example: Patch[5] has length 8, so Substring(6, 1) yields "5" and
                            // the bank is 5.
                            if (parts[0].StartsWith("Patch[", StringComparison.InvariantCultureIgnoreCase) &&
                                parts[0].EndsWith("]") &&
                                int.TryParse(parts[0].Substring(6, parts[0].Length - 7), out var bank))
                            {
                                var group = new Group
                                {
                                    Key = bank,
                                    Title = parts[1],
                                };

                                // Collecting into a dictionary keyed by entry number lets a child
                                // section override an inherited number; the entries are then added
                                // in ascending number order.
                                var entries = new Dictionary<int, Entry>();
                                Collect(entries, parts[1]);
                                foreach (var key in entries.Keys.OrderBy(x => x))
                                {
                                    group.Entries.Add(entries[key]);
                                }

                                // A group whose section is unknown or has no entries is dropped.
                                if (group.Entries.Count > 0)
                                    Groups.Add(group);
                            }
                        }
                    }
                }
            }
        }

        // A section that is its own ancestor makes the file invalid, so TryLoad returns null.
        void Collect(Dictionary<int, Entry> result, string name)
        {
            // A name that is not in sections contributes no entries.
            if (sections.TryGetValue(name, out var found))
            {
                // visiting holds the chain currently being followed; a name that is seen again
                // within it means a loop.
                if (!visiting.Add(name))
                    throw new InvalidDataException(string.Format(Localizer.Translate("Circular BasedOn: {0}", null), name));
                if (found.ParentName != null)
                    Collect(result, found.ParentName);
                // The name is removed again after its parents are collected, so visiting only ever
                // holds the current chain.
                visiting.Remove(name);

                // Parents are collected first, so these writes let the section's own entries
                // replace inherited entries with the same number.
                for (int i = 0; i < found.Entries.Count; i++)
                {
                    var item = found.Entries[i];
                    result[item.Number] = item;
                }
            }
        }
    }

    /// <summary>
    /// Lines of the form bank MSB LSB title start a group, and the following lines of the form
    /// number name add entries to it; lines before the first valid bank line are ignored.
    /// </summary>
    private void ReadPatchListFile(string path)
    {
        Group group = null;
        using (var reader = new StreamReader(path))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Everything from the first "//" onward is removed before the line is trimmed.
                int commentPos = line.IndexOf("//");
                if (commentPos >= 0)
                    line = line.Substring(0, commentPos);
                line = line.Trim();

                if (line.StartsWith("bank", StringComparison.InvariantCultureIgnoreCase))
                {
                    line = line.Substring(4).TrimStart();
                    var parts = line.Split(new char[] { ' ', '\t' }, 3, StringSplitOptions.RemoveEmptyEntries);
                    // Example: bank 1 3 Strings gives Key = (1 << 7) | 3 = 131 and the title
                    // Strings.
                    if (parts.Length == 3 && int.TryParse(parts[0], out var msb) && int.TryParse(parts[1], out var lsb))
                    {
                        group = new Group
                        {
                            Key = msb << 7 | lsb,
                            Title = parts[2].Replace('\t', ' ').Replace("  ", " "),
                        };
                        Groups.Add(group);
                    }
                }
                else if (group != null)
                {
                    // The line is split into a number and the rest of the line, so 12 Warm Pad
                    // gives entry 12 with the text Warm Pad.
                    var parts = line.Split(new char[] { ' ', '\t' }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 2 && int.TryParse(parts[0], out var number))
                    {
                        var entry = new Entry
                        {
                            Number = number,
                            Text = parts[1].Replace('\t', ' ').Replace("  ", " "),
                        };
                        group.Entries.Add(entry);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The block of an .ins file that is currently being read; None skips lines until a known
    /// heading appears.
    /// </summary>
    private enum ParseState
    {
        None,
        PatchNames,
        InstrumentDefinitions,
    }

    /// <summary>
    /// Key holds the bank number; for patch lists it is MSB &lt;&lt; 7 | LSB, and the getters below
    /// split it back into its two parts.
    /// </summary>
    public sealed class Group
    {
        public int Key;
        public string Title;
        public List<Entry> Entries = new List<Entry>();

        public int GetGroupNumber()
        {
            // Example: a Key of 131 gives 1 here and 3 from GetSubNumber.
            return Key >> 7;
        }

        public int GetSubNumber()
        {
            return Key & 127;
        }
    }

    /// <summary>
    /// One [section] from the .Patch Names block of an .ins file, with its own entries and an
    /// optional BasedOn parent name.
    /// </summary>
    private sealed class Section
    {
        public string Name;
        public string ParentName;
        public List<Entry> Entries = new List<Entry>();
    }

    public sealed class Entry
    {
        public int Number;
        public string Text;
    }
}
