/*
 * A read-only file system over a zip archive that is opened in the constructor. Every entry is
 * indexed case-insensitively under its path with platform separators, and each ancestor directory
 * is recorded with a leading and trailing separator. File lookups use the given path as is, while
 * DirectoryExists first normalises the separators at both ends. Every public member locks on the
 * archive, and OpenRead copies an entry into a memory stream.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.IO.Compression;


class ZipFileProvider : FileSystem
{
    public ZipFileProvider(string filename)
    {
        _Filename = filename;
        _zip = ZipFile.OpenRead(filename);

        // Build directory structure
        _Directories.Add(Path.DirectorySeparatorChar.ToString());

        // Example: entry a/b/c.txt is stored under a\b\c.txt on Windows and adds directories \a\
        // and \a\b\. Add throws if two entries map to the same key ignoring case.
        foreach (var entry in _zip.Entries)
        {
            // Add file to dictionary
            string path = entry.FullName.Replace('/', Path.DirectorySeparatorChar);
            _EntryLookup.Add(path, entry);
            
            // Create the directory
            var parts = path.Split(Path.DirectorySeparatorChar);
            if (parts.Length > 1)
            {
                string d = Path.DirectorySeparatorChar.ToString();
                for (int i=0; i<parts.Length-1; i++)
                {
                    d = Path.Combine(d, parts[i]);
                    _Directories.Add(d+Path.DirectorySeparatorChar);
                }
            }
        }
    }

    ZipArchiveEntry GetEntry(string path)
    {
        ZipArchiveEntry entry;
        if (_EntryLookup.TryGetValue(path, out entry))
            return entry;
        return null;
    }

    public DateTime GetLastWriteTime(string path)
    {
        lock (_zip)
        {
            // An unknown path makes GetEntry return null, and dereferencing that null throws
            // NullReferenceException.
            return GetEntry(path).LastWriteTime.DateTime;
        }
    }

    public bool DirectoryExists(string path)
    {
        lock (_zip)
        {
            string sep=Path.DirectorySeparatorChar.ToString();
            // Brings the path to its stored form, so a, \a and a\ all match \a\, and an empty path
            // matches the root.
            if (!path.StartsWith(sep))
                path = sep + path;
            if (!path.EndsWith(sep))
                path = path + sep;

            return _Directories.Contains(path);
        }
    }

    public bool FileExists(string path)
    {
        lock (_zip)
        {
            return GetEntry(path) != null;
        }
    }

    public Stream OpenRead(string path)
    {
        lock (_zip)
        {
            var entry = GetEntry(path);
            if (entry != null)
            {
                // The capacity comes from the uncompressed length. The whole entry is decompressed
                // while the lock is held, and the stream is rewound so the caller reads from the
                // start.
                var ms = new MemoryStream((int)entry.Length);
                using (var f = entry.Open())
                {
                    f.CopyTo(ms);
                }
                ms.Position = 0;
                return ms;
            }
            return null;
        }
    }

    private readonly string _Filename;
    /// <summary>
    /// Both collections ignore case, so paths match regardless of letter case.
    /// </summary>
    private readonly HashSet<string> _Directories = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
    private readonly Dictionary<string, ZipArchiveEntry> _EntryLookup = new Dictionary<string, ZipArchiveEntry>(StringComparer.OrdinalIgnoreCase);
    private readonly ZipArchive _zip;
}
