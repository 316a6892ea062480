/*
 * Scans semicolon-separated folders for VST3, CLAP and, optionally, VST2 files, probes them and
 * returns the plugins found, sorted by name. Scan makes a fresh instance whose _doScan runs
 * ScanVst3Set, then ScanVst2Set, which call ProbeVst3 or ProbeVst2 per file. Results are written
 * to a temporary state file as they come: a placeholder entry goes in before each probe and is
 * overwritten by the probed entry afterwards. In a partial scan, entries from the previous state
 * file whose file write time is unchanged are reused instead of probed. The progress callback can
 * cancel at any file, which deletes the temporary file and returns null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Topten.JsonKit;

public class PluginScanner
{
    /// <summary>
    /// Returning false cancels the scan; when null, no progress is reported and nothing can cancel.
    /// </summary>
    Func<ScanProgress, bool> Callback;
    StreamWriter _jsonWriter;
    FileStream _jsonFile;
    /// <summary>
    /// Offset in the temporary file where the next entry goes; only saveNewJson advances it, so
    /// whatever saveJson writes is overwritten by the following write.
    /// </summary>
    long _jsonFileInsertPos;
    SubscriptionHolder _vst3Host;
    /// <summary>
    /// Entries loaded from the previous state file; stays empty in a full scan.
    /// </summary>
    List<PluginInfo2> cleanPlugins = new List<PluginInfo2>();
    /// <summary>
    /// Plugins returned by the scan and written to the cache file.
    /// </summary>
    List<PluginInfo2> newPlugins = new List<PluginInfo2>();
    /// <summary>
    /// Keyed by stored path; a later entry with the same path replaces an earlier one.
    /// </summary>
    Dictionary<string, PluginInfo2> existingPlugins = new Dictionary<string, PluginInfo2>();

    ScanProgress _progress = new ScanProgress();

    /// <summary>
    /// A missing file or any parse error yields an empty list, never null; the error is only
    /// logged.
    /// </summary>
    public static List<PluginInfo2> LoadCache(string path)
    {
        if (!File.Exists(path))
        {
            return new List<PluginInfo2>();
        }
        try
        {
            return Json.ParseFile<List<PluginInfo2>>(path);
        }
        catch (Exception x)
        {
            AppLogger.LogError("Failed to load existing plugin list: " + path, x);
            return  new List<PluginInfo2>();
        }
    }


    List<PluginInfo2> _doScan(string cacheFile, string folders, bool partial, Func<ScanProgress, bool> callback)
    {
        if (folders == null)
            folders = string.Empty;

        AppLogger.Log(StringDecoder.GetString(1409929379), partial ? "partial" : "full");

        Callback = callback;

        // The file being written is state_file with a second .state appended; it replaces
        // state_file only through CommitCache.
        var state_file = Path.ChangeExtension(cacheFile, ".state");
        // The temporary file is deleted on cancel and renamed on success, so it remains only when
        // an earlier run did neither or its rename failed; committing it keeps the entries it had
        // written, placeholders included.
        if (File.Exists(state_file + ".state"))
        {
            CommitCache();
        }

        // Load the existing plugin info
        cleanPlugins = partial ? LoadCache(state_file) : new List<PluginInfo2>();
        foreach (var p in cleanPlugins)
        {
            existingPlugins[p.GetStoredPath()] = p;
        }
        AppLogger.Log("Loaded {0} existing plugins", existingPlugins.Count);

        // Create the state file for writing
        try
        {
            _jsonFile = File.Create(state_file + ".state");
        }
        catch (Exception x)
        {
            AppLogger.LogError("Failed to create plugin scanner state file, check write access to " + state_file, x);
            throw new InvalidOperationException(string.Format("Failed to create Cantabile Plugin Scanner state file in folder '{0}'.  This usually indicates that Cantabile doesn't have permission to write to this folder.  Please run Cantabile as an administrator.\n\nError Message: {1}", state_file, x.Message));
        }

        {
            // Declared outside the folder loop, so a .vst3 or .clap name already seen in an
            // earlier folder is skipped; the first match wins. VST2 dlls are not deduplicated.
            List<string> scanned = new List<string>();

            // Get a list of dll paths to scan
            List<FileInfo> dllsForClap = new List<FileInfo>();
            List<FileInfo> dllsForVst2Probe = new List<FileInfo>();
            foreach (var f in folders.Split(';').Where(x => Directory.Exists(x)))
            {
                try
                {
                    var di = new DirectoryInfo(f);
                    // The EndsWith checks keep only names that really end in the extension, which
                    // the wildcard alone does not guarantee.
                    foreach (var fi in di.GetFiles("*.vst3", SearchOption.AllDirectories).Where(x => x.Name.EndsWith(".vst3", StringComparison.InvariantCultureIgnoreCase))
                                .Concat(di.GetFiles("*.clap", SearchOption.AllDirectories).Where(x => x.Name.EndsWith(".clap", StringComparison.InvariantCultureIgnoreCase))))
                    {
                        string filename = Path.GetFileName(fi.FullName);

                        // Avoid scanning the same filename twice in different directories
                        if (scanned.Contains(filename))
                            continue;

                        scanned.Add(filename);
                        dllsForClap.Add(fi);
                    }

                    if (ChannelNaming.ScanVst2)
                    {
                        foreach (var fi in di.GetFiles("*.dll", SearchOption.AllDirectories).Where(x => x.Name.EndsWith(".dll", StringComparison.InvariantCultureIgnoreCase)))
                        {
                            dllsForVst2Probe.Add(fi);
                        }
                    }
                }
                catch (Exception x)
                {
                    // A failing folder is logged and skipped; files already collected from it stay
                    // in the lists.
                    AppLogger.LogError("Failed to scan folder: " + f, x);
                }
            }

            AppLogger.Log("Found {0} plugin dlls to scan for VST3/CLAP", dllsForClap.Count);
            AppLogger.Log("Found {0} plugin dlls to scan as VST2", dllsForVst2Probe.Count);

            _progress.TotalFiles = dllsForClap.Count + dllsForVst2Probe.Count;
            // Both scan loops increment before probing, so the first file gets index 0.
            _progress.FileIndex = -1;

            _jsonWriter = new StreamWriter(_jsonFile, Encoding.UTF8);
            // The file starts with this marker line, followed by one JSON entry per plugin, each
            // followed by a comma.
            _jsonWriter.WriteLine(@",""FINGERPRINT_000"":1");

            // Write existing plugins we know are clean
            EnumerableExtensions2.ForEachItem(existingPlugins, WriteEntry);
            _jsonWriter.Flush();

            // Save current position so it can be restored on next update
            _jsonFileInsertPos = _jsonFile.Position;
            _jsonWriter.Write("]}");
            _jsonWriter.Flush();

            bool cancelled = false;
            try
            {
                // If the VST3/CLAP pass is cancelled, the VST2 pass never runs.
                if (!ScanVst3Set(dllsForClap) || !ScanVst2Set(dllsForVst2Probe))
                {
                    cancelled = true;
                }
                _jsonWriter.Flush();
                _jsonFile.Flush();
                // Drops bytes left past the last write, such as the tail of a longer entry that a
                // shorter one overwrote.
                _jsonFile.SetLength(_jsonFile.Position);
            }
            finally
            {
                _jsonWriter.Dispose();
                _jsonFile.Dispose();
            }

            if (cancelled)
            {
                _jsonFile.Close();
                // The previous state file is left untouched, and null tells the caller no result
                // was produced.
                File.Delete(state_file + ".state");
                return null;
            }

            CommitCache();

            AppLogger.Log(StringDecoder.GetString(1409929748));
            // The cache file gets the list in probe order; the sort below affects only the
            // returned list.
            Json.WriteFileAtomic(cacheFile, newPlugins);
            AppLogger.Log("Collecting garbage");
            GC.Collect();

            // Case-insensitive comparison of names.
            newPlugins.Sort((a, b) => string.Compare(a.Name, b.Name, true));
            return newPlugins;
        }

        // Same entry format as saveJson and saveNewJson: the JSON followed by a comma.
        void WriteEntry(KeyValuePair<string, PluginInfo2> entry)
        {
            _jsonWriter.Write(Json.Format(entry.Value));
            _jsonWriter.WriteLine(",");
        }

        // Local function sharing state_file with _doScan; a failed delete or rename is only
        // logged, so the scan still returns its result.
        void CommitCache()
        {
            try
            {
                // Remove any existing old state file
                if (File.Exists(state_file))
                    File.Delete(state_file);

                // and rename the new one
                File.Move(state_file + ".state", state_file);
            }
            catch (Exception x)
            {
                AppLogger.Log("Failed to update plugin scanner state file: " + x.Message);
            }
        }
    }

    bool ScanVst3Set(List<FileInfo> dlls)
    {
        AppLogger.Log("Probing {0} candidate dlls for VST3/CLAP", dlls.Count);
        // Stored in _vst3Host because ProbeVst3 loads every .vst3 and .clap file through it; the
        // finally disposes it even on cancel or failure.
        var handler = _vst3Host = new SubscriptionHolder();

        try
        {
            foreach (var fi in dlls)
            {
                _progress.FileIndex++;
                if (!ProbeVst3(fi, null, null))
                {
                    AppLogger.Log("Cancel requested");
                    return false;
                }
            }
        }
        finally
        {
            handler.Dispose();
        }

        return true;
    }

    // Save to file
    private void saveJson(PluginInfo2 p)
    {
        // Writes p at the insert position without advancing it, so the entry stays on disk only
        // until the next write replaces it.
        existingPlugins[p.GetStoredPath()] = p;
        _jsonFile.Seek(_jsonFileInsertPos, SeekOrigin.Begin);
        _jsonWriter.Write(Json.Format(p));
        _jsonWriter.WriteLine(",");
        _jsonWriter.WriteLine(@",""FINGERPRINT_000"":1");
        _jsonWriter.Flush();
        _jsonFile.Flush();
    }
    /// <summary>
    /// Writes p at the insert position, moves the position past it, then adds the marker line that
    /// the next entry overwrites. Only entries with a category other than Shell and NotAPlugin join
    /// the result.
    /// </summary>
    private void saveNewJson(PluginInfo2 p)
    {
        if (p.GetCategories().Any(x => x != PluginCategory.Shell && x != PluginCategory.NotAPlugin))
        {
            newPlugins.Add(p);
        }
        _jsonFile.Seek(_jsonFileInsertPos, SeekOrigin.Begin);
        _jsonWriter.Write(Json.Format(p));
        _jsonWriter.WriteLine(",");
        _jsonWriter.Flush();
        // Taken after the entry but before the marker, so the marker is what the next entry
        // overwrites.
        _jsonFileInsertPos = _jsonFile.Position;
        _jsonWriter.WriteLine(@",""FINGERPRINT_000"":1");
        _jsonWriter.Flush();
        _jsonFile.Flush();

    }

    /// <summary>
    /// Probes one file, or one of its sub-plugins when subId is set, giving a path like
    /// "x.vst3::7". Returns false only when the callback cancels, here or in a nested probe.
    /// </summary>
    bool ProbeVst3(FileInfo fi, string subId, string subName)
    {
        var path = fi.FullName;
        if (subId != null)
            path += string.Format("::{0}", subId);
        PluginInfo2 p;

        // Check for existing cached plugin info
        if (existingPlugins.TryGetValue(path, out p))
        {

            // Reuse needs write times within 3 seconds: 2 s apart reuses the entry, 3 s apart
            // probes again. Shell entries are always probed again so their sub-plugins are
            // visited.
            if (Math.Abs(fi.LastWriteTimeUtc.Subtract(p.ModifiedTime).TotalSeconds) < 3)
            {
                if (!p.GetCategories().Contains(PluginCategory.Shell))
                {
                    // A cached NotAPlugin entry, including a placeholder left by a probe that
                    // never returned, is skipped without being listed.
                    if (p.GetCategories().Any(x => x != PluginCategory.NotAPlugin))
                    {
                        newPlugins.Add(p);
                    }
                    return true;
                }
            }
        }

        // Call back
        if (Callback != null)
        {
            if (subName != null) {
                // A sub-plugin shows as the base path followed by its name in parentheses.
                _progress.currentPath = string.Format("{0}  ({1})", ChannelNaming.GetBasePath(path), subName);
            } else {
                _progress.currentPath = path;
            }
            if (!Callback(_progress))
                return false;
        }

        // Not found in existing plugins, or plugin out of date, so need to scan

        p = new PluginInfo2();
        // Placeholder saved before loading: if the load never returns, this NotAPlugin entry is
        // what the state file holds for the path.
        p.SetStoredPath(path);
        p.SetCategories([ PluginCategory.NotAPlugin ]);
        p.ModifiedTime = fi.LastWriteTimeUtc;

        saveJson(p);

        // Else probe it...
        Dictionary<string, string> subPlugins = null;
        try
        {
            AppLogger.Log(LogLevel.Info, "Probing .vst3: {0}", path);
            var probe = _vst3Host.LoadVst3(path);
            // Name is set even when the probe reports an error; categories then stay NotAPlugin.
            p.Name = subName ?? Path.GetFileNameWithoutExtension(fi.FullName);
            if (probe.Error == null)
            {
                p.SetCategories([probe.GetCategory()]);
                p.Product = probe.ProductName;
                p.Version = probe.ProductVersion;
                p.Vendor = probe.CompanyName;
                p.Id = probe.Id;
                p.Technology = "VST3" + (probe.IsLegacyVst3 ? " (Legacy)" : string.Empty);
                var capabilities = new List<string>();
                // Example: MidiInputs 1, MidiOutputs 0, audio outputs only and not bridged give
                // "1/0|Audio Outputs|Non-Bridged".
                capabilities.Add(string.Format("{0}/{1}", probe.MidiInputs, probe.MidiOutputs));
                if (probe.HasAudioInputs)
                {
                    capabilities.Add("Audio Inputs");
                }
                if (probe.HasAudioOutputs)
                {
                    capabilities.Add("Audio Outputs");
                }
                if (probe.IsBridged)
                {
                    capabilities.Add("Bridged");
                } else
                {
                    capabilities.Add("Non-Bridged");
                }
                p.Capabilities = string.Join("|", capabilities);
                p.Platform = probe.Platform;
                subPlugins = probe.SubPlugins;
            }
        }
        catch (Exception x)
        {
            // After an exception p keeps its placeholder values and is still saved below, so a
            // partial scan skips the file until its write time changes.
            AppLogger.LogError(StringDecoder.GetString(1409953081), x);
        }

        // Update plugin info
        saveNewJson(p);

        // Process subplugins
        if (subPlugins != null)
        {
            // Each sub-plugin is probed recursively against the same file, with the key as subId
            // and the value as display name; the counters are reset afterwards, but not when a
            // sub-plugin cancels.
            _progress.subCount = subPlugins.Count;
            int index = 0;
            foreach (var sub in subPlugins)
            {
                _progress.subIndex = index++;
                if (!ProbeVst3(fi, sub.Key, sub.Value))
                    return false;
            }
            _progress.subCount = 0;
            _progress.subIndex = 0;
        }

        return true;
    }

    bool ScanVst2Set(List<FileInfo> dlls)
    {
        AppLogger.Log(StringDecoder.GetString(1409930528), dlls.Count);
        foreach (var fi in dlls)
        {
            _progress.FileIndex++;
            // FileIndex + 1 gives a one-based position in the log.
            AppLogger.Log(StringDecoder.GetString(1409930565), _progress.FileIndex + 1, fi.FullName);
            if (!ProbeVst2(fi))
            {
                AppLogger.Log("Cancel requested");
                return false;
            }
        }
        return true;
    }

    bool ProbeVst2(FileInfo fi)
    {
        PluginInfo2 p;

        // Check for existing cached plugin info
        if (existingPlugins.TryGetValue(fi.FullName, out p))
        {
            // Unlike ProbeVst3, this reuse also applies when the cached entry is a shell, so
            // nothing in the file is probed.
            if (Math.Abs(fi.LastWriteTimeUtc.Subtract(p.ModifiedTime).TotalSeconds) < 3)
            {
                // Adds every cached plugin entry (neither shell nor not-a-plugin) from this file
                // whose timestamp also matches.
                newPlugins.AddRange(cleanPlugins.Where(MatchesCachedEntry));
                return true;
            }
        }

        // Call back
        if (Callback != null)
        {
            _progress.currentPath = fi.FullName;
            if (!Callback(_progress))
                return false;
        }

        p = new PluginInfo2();
        p.SetStoredPath(fi.FullName);
        p.SetCategories([ PluginCategory.NotAPlugin ]);
        p.ModifiedTime = fi.LastWriteTimeUtc;

        // The placeholder stays only until the first sub-plugin entry or the final entry
        // overwrites it.
        saveJson(p);

        try
        {
            // ApplyBundleInfo saves each record as it arrives, so records saved before an
            // exception remain in the file and the result while the parent stays NotAPlugin.
            ModuleHandle.EnumerateShellPlugins(fi.FullName, ApplyBundleInfo);
            p.SetCategories([ PluginCategory.Shell ]);
        }
        catch (Exception x)
        {
            AppLogger.LogError(StringDecoder.GetString(1409953081), x);
        }

        // Update plugin info
        saveNewJson(p);
        return true;

        bool MatchesCachedEntry(PluginInfo2 cached)
        {
            if (ChannelNaming.GetBasePath(cached.GetStoredPath()) == fi.FullName)
            {
                if (cached.GetCategories().Any(x => x != PluginCategory.Shell && x != PluginCategory.NotAPlugin))
                {
                    return Math.Abs(fi.LastWriteTimeUtc.Subtract(cached.ModifiedTime).TotalSeconds) < 3;
                }
            }
            return false;
        }

        void ApplyBundleInfo(PluginInfoRecord info)
        {
            // Capabilities keep the raw names; a record with no recognised name gets no
            // categories, so saveNewJson writes it but leaves it out of the result.
            var categories = info.Category.Split('|').ToList();
            var types = new List<PluginCategory>();
            if (categories.Contains(StringDecoder.GetString(1409929699)))
                types.Add(PluginCategory.SurroundFx);
            if (categories.Contains(StringDecoder.GetString(1409929708)))
                types.Add(PluginCategory.Mastering);
            if (categories.Contains(StringDecoder.GetString(1409929724)))
                types.Add(PluginCategory.Generator);
            if (categories.Contains(StringDecoder.GetString(1409929228)))
                types.Add(PluginCategory.Generator);
            if (categories.Contains(StringDecoder.GetString(1409929250)))
                types.Add(PluginCategory.Effect);
            if (categories.Contains(StringDecoder.GetString(1409929257)))
                types.Add(PluginCategory.Synth);
            if (categories.Contains(StringDecoder.GetString(1409929272)))
                types.Add(PluginCategory.Analysis);
            if (categories.Contains(StringDecoder.GetString(1409929289)))
                types.Add(PluginCategory.Spacializer);
            if (categories.Contains(StringDecoder.GetString(1409929699)))
                types.Add(PluginCategory.SurroundFx);

            var sub = new PluginInfo2();
            sub.SetStoredPath(string.Concat(fi.FullName, StringDecoder.GetString(1410029034), info.Uid.ToString()));
            sub.Id = info.Uid.ToString();
            sub.Name = info.Name;
            sub.Vendor = info.Vendor;
            sub.Version = info.Version;
            // The file's write time, which MatchesCachedEntry compares on a later partial scan.
            sub.ModifiedTime = fi.LastWriteTimeUtc;
            sub.Capabilities = string.Join("|", categories);
            sub.SetCategories(types.ToArray());
            sub.Platform = Environment.Is64BitProcess ? StringDecoder.GetString(1410045818) : StringDecoder.GetString(1410045804);
            sub.Technology = StringDecoder.GetString(1410056209);
            saveNewJson(sub);
        }
    }

    // Public entry point
    public static List<PluginInfo2> Scan(string cacheFile, string folders, bool usePartial, Func<ScanProgress, bool> callback)
    {
        // A new instance per call, so the lists and progress start empty.
        var ps = new PluginScanner();
        return ps._doScan(cacheFile, folders, usePartial, callback);
    }

    public static PluginInfo2 CreatePluginInfo(PluginInstance spec)
    {
        var p = new PluginInfo2();

        // The stored path comes from spec.GetCategory() and Id from spec.GetSubCategories(); Name
        // is the file name, without extension, of that path's base path.
        p.SetStoredPath(spec.GetCategory());
        p.Id = spec.GetSubCategories();
        p.Name = Path.GetFileNameWithoutExtension(ChannelNaming.GetBasePath(p.GetStoredPath()));

        // Categories, vendor and product are copied only for the default platform type; otherwise
        // they stay unset.
        if (spec.GetPlatformType() == default)
        {
            var info = spec.GetPluginInfo();
            p.SetCategories([info.Category]);
            p.Vendor = info.Vendor;
            p.Product = info.Product;
        }

        return p;
    }

    /// <summary>
    /// One instance is updated in place and passed to every callback, so the callback sees live
    /// values. FileIndex counts across both passes and is -1 before the first file.
    /// </summary>
    public class ScanProgress
    {
        // Current count
        public int FileIndex;

        // Total count
        public int TotalFiles;

        // Current dll path
        public string currentPath;

        // Index of the current sub-plugin
        public int subIndex;

        // Number of sub-plugins
        public int subCount;
    }
}
