/*
 * Holds the scanned plugin list and a per-user preferences store (favourites, hidden plugins,
 * versions, tags), both keyed by the file-name part of each plugin's stored path, and serves
 * filtered views of them. BuildDatabase installs the list, fed by ScanPlugins or by the scanner
 * cache in RescanPlugins, and clears the views built from it. Each view is built lazily into a
 * _cached field and rebuilt after that field is set back to null. Preferences live in
 * UserData.json, read by LoadSettings from OnJsonLoaded once the catalog's own JSON has been read,
 * and written by WriteSettingsFile. GetVisiblePlugins is the base of most views, so BuildDatabase
 * must run before any of them is requested.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cantabile;

using Topten.JsonKit;

/// <summary>
/// Handles loading and caching of the plugin database
/// </summary>
public sealed class PluginCatalog : IJsonLoaded, IJsonWriting
{
    /// <summary>
    /// Passed unchanged to PluginScanner.Scan on every scan; stays null unless a caller assigns it.
    /// </summary>
    public Func<PluginScanner.ScanProgress, bool> ScanFilter = null;

    /// <summary>
    /// Invoked before the scan starts; ScanFinished is invoked from the finally block, so it fires
    /// even when the scan throws, and it fires before the new database is installed.
    /// </summary>
    public Action ScanStarted;
    public Action ScanFinished;

    [JsonAttribute("defaultGroup")]
    public PluginGroup defaultGroup = PluginGroup.AllPlugins;

    [JsonAttribute("lastUsedGroup")]
    public PluginGroup lastUsedGroup = PluginGroup.AllPlugins;

    private AppHost _host;
    private bool _scanOnStartup;
    /// <summary>
    /// Per-user preferences, persisted to UserData.json rather than to the catalog's JSON;
    /// LoadSettings can replace this instance, so its fields are always reached through this
    /// reference.
    /// </summary>
    private PluginPreferences _allPluginInfoUserData = new PluginPreferences();
    /// <summary>
    /// Memo of file name to version, filled only by GetCachedVersion; SetPluginVersion compares
    /// against it but never writes to it.
    /// </summary>
    private Dictionary<string, uint> _cachedVersions = new Dictionary<string, uint>();
    /// <summary>
    /// Maps each user tag to the plugins and preset files carrying it; built by
    /// CachedCategoryPathLookup and dropped by InvalidateTagIndex.
    /// </summary>
    private Dictionary<string, List<PluginInfo2>> _cachedCategoryPathPluginLookup;
    private List<PluginInfo2> _allPlugins;
    /// <summary>
    /// Visible plugins; the effect, synth and instrument lists are filtered from it, so they must
    /// be cleared whenever it is.
    /// </summary>
    private List<PluginInfo2> _cachedPluginsForDisplay;
    private List<PluginInfo2> _cachedSynths;
    private List<PluginInfo2> _cachedEffects;
    private List<PluginInfo2> _cachedInstruments;
    private List<PluginInfo2> _cachedFavourites;
    private List<PluginInfo2> _cachedHiddenPlugins;
    private List<PluginInfo2> _cachedRecentEntries;
    private List<PluginInfo2> _cachedRecentPlugins;
    private List<PluginInfo2> _cachedPresetBankCache;

    // Object constructor
    public PluginCatalog(AppHost host)
    {
        _host = host;
        // Default for a new catalog; a scanOnStartup value in the loaded JSON overrides it.
        ScanOnStartup = true;
    }

    // VST Search Path
    private string _vst3SearchPath;

    public string GetVstPluginPath()
    {
        return _vst3SearchPath;
    }

    public void SetVstPluginPath(string value)
    {
        _vst3SearchPath = value;
    }

    [JsonAttribute("vstPluginPath")]
    private string StoredVstPluginPath
    {
        // JSON keeps the path in DataDirectory's relative form, while memory holds the expanded
        // form; the setter runs during deserialization.
        get { return DataDirectory.ToRelativePathString(GetVstPluginPath()); }
        set { SetVstPluginPath(DataDirectory.ExpandPathString(value)); }
    }

    // Used to build a set of directories to scan for VSTs
    // when building the database
    public string GetSearchPaths()
    {
        // The settings plugin folder comes first, combined with the common program files folder.
        // The user's ';'-separated list follows, with blank entries and entries starting with
        // Contents\Plugins removed; e.g. "C:\VST;;Contents\Plugins\X;D:\More" contributes
        // "C:\VST;D:\More".
        var dirs = new List<string>();
        if (AppEnvironment.Settings?.GetPluginPath()!=null)
            dirs.Add(Path.Combine(DataDirectory.GetCommonProgramFilesPath(), AppEnvironment.Settings.GetPluginPath()));
        if (!string.IsNullOrEmpty(GetVstPluginPath()))
            dirs.AddRange(GetVstPluginPath().Split(';').Where(x=>!string.IsNullOrWhiteSpace(x) && !x.StartsWith(@"Contents\Plugins")));
        return string.Join(";", (from x in dirs where x!=null select x));
    }

    // Whether to load the plugin database on startup
    [JsonAttribute("scanOnStartup")]
    public bool ScanOnStartup
    {
        get => _scanOnStartup;
        set => _scanOnStartup = value;
    }


    #region Song & Preset Search Paths

    // Presets folder
    private string _presetsFolder;

    public string GetPresetsFolder()
    {
        return _presetsFolder;
    }

    public void SetPresetsFolder(string value)
    {
        _presetsFolder = value;
    }

    [JsonAttribute("presetsFolder")]
    private string StoredPresetsFolder
    {
        // Stored relative to the root token and expanded back on load, mirroring the VST path
        // property.
        get { return DataDirectory.ToRootRelativePath(GetPresetsFolder()); }
        set { SetPresetsFolder(DataDirectory.ExpandRootToken(value)); }
    }

    #endregion

    public void SaveSettings()
    {
       // Writes only the user preferences; catalog fields such as the search paths are saved by
       // whoever serializes the catalog.
       WriteSettingsFile();
    }

    private string UserDataPath()
    {
        return Path.Combine(_host.GetAppDataFolder(), "UserData.json");
    }

    // Save user data (favourites, hidden plugins, etc...)
    public void WriteSettingsFile()
    {
        try
        {
            // Write failures are logged and swallowed, so callers such as SetFavourite carry on
            // with the in-memory change.
            Json.WriteFileAtomic(UserDataPath(), _allPluginInfoUserData);
        }
        catch (Exception x)
        {
            AppLogger.LogError("Failed to write user data store to '"+UserDataPath()+"'", x);
        }
    }

    // Load user data (favourites, hidden plugins, etc...)
    public void LoadSettings()
    {
        // Stays false when the file is missing or unreadable; in both cases the current
        // preferences are written back, creating the file or replacing an unreadable one.
        bool success = false;
        if (File.Exists(UserDataPath()))
        {
            try
            {
                _allPluginInfoUserData = Json.ParseFile<PluginPreferences>(UserDataPath());
                success = true;
            }
            catch (Exception x)
            {
                AppLogger.LogError("Failed to load user data store from '" + UserDataPath() + "'", x);
            }
        }

        // Guards against the parser yielding null so every later access can dereference the
        // preferences object.
        if (_allPluginInfoUserData == null)
            _allPluginInfoUserData = new PluginPreferences();

        if (!success)
            WriteSettingsFile();
    }

    /// <summary>
    /// Lets an old catalog JSON fill favourites into the preferences object; if UserData.json
    /// exists, LoadSettings replaces that object afterwards, so these values survive only when that
    /// file is missing.
    /// </summary>
    [JsonAttribute("favourites", Deprecated = true)]
    private List<string> _favourites
    {
        get => _allPluginInfoUserData.favourites;
        set => _allPluginInfoUserData.favourites = value;
    }

    /// <summary>
    /// Recent entries, most recent first and capped at 16 by AddRecentPath; real plugins are stored
    /// by file name only, preset files by root-relative path.
    /// </summary>
    [JsonAttribute("recent")]
    private List<string> _recent = new List<string>();

    [JsonAttribute("hiddenPlugins", Deprecated = true)]
    private List<string> _hiddens
    {
        get => _allPluginInfoUserData.hiddenPlugins;
        set => _allPluginInfoUserData.hiddenPlugins = value;
    }



    List<string> GetRecentPaths()
    {
        return DataDirectory.ExpandPaths(_recent);
    }

    void IJsonWriting.OnJsonWriting(IJsonWriter writer)
    {
        // Runs just before serialization, so the saved recent list has no repeated entries.
        StringListExtensions.RemoveDuplicates(_recent);
    }

    private static string AbbreviatePath(string str)
    {
        // Everything after the last separator: "C:\VST\Synth.dll" becomes "Synth.dll", and a
        // string with no separator comes back unchanged. This is the key for all per-plugin
        // preferences, so same-named files in different folders share them.
        var pos = str.LastIndexOf(Path.DirectorySeparatorChar);
        if (pos >= 0)
            return str.Substring(pos+1);
        return str;
    }

    private static string AbbreviatedAndNoExt(string str)
    {
        var abbreviated = AbbreviatePath(str);
        // Cuts at the first dot, not the last: "Synth.x64.dll" becomes "Synth".
        var n = abbreviated.IndexOf('.');
        if (n < 0)
            return abbreviated;
        return abbreviated.Substring(0, n);
    }

    #region Favourites & Recent

    public void SetFavourite(PluginInfo2 plugin, bool fav)
    {
        // Safety...
        if (string.IsNullOrEmpty(plugin.GetStoredPath()))
            return;

        // Assigns through the property, so the new list lands in the preferences object.
        if (_favourites==null)
            _favourites = [];

        // Get just the exe name...
        if (plugin.GetCategories().Any(x=>x!=PluginCategory.NotAPlugin))
        {
            string exeName = AbbreviatePath(plugin.GetStoredPath());

            if (fav)
            {
                if (!_favourites.Contains(exeName))
                    _favourites.Add(exeName);
            }
            else
                _favourites.RemoveAll(x=>x==exeName);

            // Saved immediately; the favourites view is cleared so GetFavouritePlugins reapplies
            // the list.
            SaveSettings();
            _cachedFavourites = null;
        }
    }

    public bool IsFavourite(PluginInfo2 plugin)
    {
        if (string.IsNullOrEmpty(plugin.GetStoredPath()))
            return false;

        if (_favourites==null)
            return false;

        // Get just the exe name...
        string exeName = AbbreviatePath(plugin.GetStoredPath());

        // Exact, case-sensitive match here, while GetFavouritePlugins matches names ignoring case.
        return _favourites.Contains(exeName);
    }

    #endregion

    #region Hidden Plugins

    /// <summary>
    /// Unlike SetFavourite, no category check is made before recording the name.
    /// </summary>
    public void SetHidden(PluginInfo2 plugin, bool hidden)
    {
        // Safety...
        if (string.IsNullOrEmpty(plugin.GetStoredPath()))
            return;

        if (_hiddens == null)
            _hiddens = [];

        // Get just the exe name...
        string exeName = AbbreviatePath(plugin.GetStoredPath());

        if (hidden)
        {
            if (!_hiddens.Contains(exeName))
                _hiddens.Add(exeName);
        }
        else
            _hiddens.RemoveAll(x => x == exeName);

        // The visible list, the lists filtered from it and the tag index built from it are all
        // dropped so the change shows on their next request.
        SaveSettings();
        _cachedHiddenPlugins = null;
        _cachedPluginsForDisplay = null;
        _cachedEffects = null;
        _cachedSynths = null;
        _cachedInstruments = null;
        InvalidateTagIndex();
    }

    public bool IsHidden(PluginInfo2 plugin)
    {
        if (string.IsNullOrEmpty(plugin.GetStoredPath()))
            return false;

        if (_hiddens == null)
            return false;

        // Get just the exe name...
        string exeName = AbbreviatePath(plugin.GetStoredPath());

        return _hiddens.Contains(exeName);
    }

    #endregion

    #region Plugin Versions

    // Set the stored version, returns true if it differs from the cached one
    public bool SetPluginVersion(PluginInfo2 plugin, uint version)
    {
        // A version of zero removes the entry rather than storing zero; the change stays in memory
        // until the preferences are saved.
        if (string.IsNullOrEmpty(plugin.GetStoredPath()))
            return false;

        var exeName = AbbreviatePath(plugin.GetStoredPath());

        if (version!=0)
            _allPluginInfoUserData.Flags[exeName] = version;
        else
            _allPluginInfoUserData.Flags.Remove(exeName);

        // True only if GetCachedVersion earlier memoized this name with a different value: cached
        // 3 and set 4 gives true, never cached gives false.
        if (_cachedVersions.TryGetValue(exeName, out var existing) && existing!=version)
        {
            return true;
        }
        return false;
    }

    // Get the stored version of plugin
    public uint GetPluginVersion(PluginInfo2 plugin)
    {
        return GetPluginVersion(plugin.GetStoredPath());
    }

    private uint GetPluginVersion(string path)
    {
        // Got any...
        if (string.IsNullOrEmpty(path))
            return 0;

        // Zero means no stored version, both here and in SetPluginVersion.
        if (_allPluginInfoUserData.Flags==null)
            return 0;

        // Get just the exe name...
        string exeName = AbbreviatePath(path);

        // Find it...
        if (_allPluginInfoUserData.Flags.TryGetValue(exeName, out var v))
            return v;
        return 0;
    }

    // Get the stored version of plugin, cached
    public uint GetCachedVersion(string path)
    {
        // The first lookup of a name reads the preferences and memoizes the result, zero included;
        // later calls return that memo even after SetPluginVersion changes the stored value.
        path = AbbreviatePath(path);
        if (_cachedVersions.TryGetValue(path, out var v))
            return v;
        v = GetPluginVersion(path);
        _cachedVersions[path] = v;
        return v;
    }

    #endregion

    #region User Tags

    public void SetPluginTags(PluginInfo2 plugin, IEnumerable<string> tags)
    {
        // Safety...
        if (string.IsNullOrEmpty(plugin.GetStoredPath()))
            return;

        // Tags are stored per file name as one joined string, so DelimitedListUtil must split what
        // it joined.
        if (_allPluginInfoUserData.userTags == null)
            _allPluginInfoUserData.userTags = [];

        // Get just the exe name...
        string exeName = AbbreviatePath(plugin.GetStoredPath());

        // A null or empty tag set removes the entry instead of storing an empty string.
        if (tags==null || !tags.Any())
        {
            _allPluginInfoUserData.userTags.Remove(exeName);
        }
        else
        {
            _allPluginInfoUserData.userTags[exeName] = DelimitedListUtil.Join(tags);
        }

        // Forces GetAllTags and GetPluginsByTag to rebuild the index with the new tags.
        InvalidateTagIndex();
    }

    public IEnumerable<string> GetPluginTags(PluginInfo2 plugin)
    {
        // Unlike the setter there is no stored-path check, so the path is abbreviated directly.
        if (_allPluginInfoUserData.userTags==null)
            return [];

        // Get just the exe name...
        string exeName = AbbreviatePath(plugin.GetStoredPath());

        if (_allPluginInfoUserData.userTags.TryGetValue(exeName, out var str))
            return DelimitedListUtil.Split(str);
        else
            return [];
    }

    #endregion

    #region Category Browser

    public Dictionary<string, bool?> GetTagStates(IEnumerable<PluginInfo2> plugins)
    {
        // Starts from DelimitedListUtil.BuildTriState over each plugin's tag list, then adds every
        // catalog tag missing from that result as false, so the dictionary covers all known tags.
        var commonPaths = DelimitedListUtil.BuildTriState(plugins.Select(x=>GetPluginTags(x)));
        foreach (var tag in GetAllTags().Where(x => !commonPaths.ContainsKey(x)))
            commonPaths.Add(tag, false);
        return commonPaths;
    }

    public void InvalidateTagIndex()
    {
        _cachedCategoryPathPluginLookup = null;
    }

    /// <summary>
    /// Builds the tag index once over visible plugins and preset files; a plugin with tags "Bass"
    /// and "Lead" is added under both keys, and keys compare case-sensitively.
    /// </summary>
    private void CachedCategoryPathLookup()
    {
        if (_cachedCategoryPathPluginLookup!=null)
            return;

        _cachedCategoryPathPluginLookup = new Dictionary<string, List<PluginInfo2>>();
        foreach (var plugin in GetVisiblePlugins().Concat(GetPresetFiles()))
        {
            foreach (var tag in GetPluginTags(plugin))
            {
                if (_cachedCategoryPathPluginLookup.TryGetValue(tag, out var tmp))
                    tmp.Add(plugin);
                else
                    _cachedCategoryPathPluginLookup.Add(tag, [plugin]);
            }
        }
    }

    public IEnumerable<string> GetAllTags()
    {
        CachedCategoryPathLookup();

        // Sorted ignoring case on each call; the index itself is only rebuilt after invalidation.
        return _cachedCategoryPathPluginLookup.Keys.OrderBy(x=>x, StringComparer.InvariantCultureIgnoreCase);
    }

    public IEnumerable<PluginInfo2> GetPluginsByTag(string path)
    {
        CachedCategoryPathLookup();

        // Returns the index's own list, so a caller that modifies it changes the index.
        if (_cachedCategoryPathPluginLookup.TryGetValue(path, out var list))
            return list;
        else
            return [];
    }

    #endregion


    #region Recent

    // Add a plugin (or file) to the recent list
    public void AddRecentPlugin(PluginInfo2 plugin)
    {
        // Preset files keep their full path; real plugins are reduced to the file name before
        // AddRecentPath converts the value.
        if (plugin.Technology==null)       // It's a preset file
        {
            AddRecentPath(plugin.GetStoredPath());
            return;
        }

        var fileName = AbbreviatePath(plugin.GetStoredPath());
        AddRecentPath(fileName);
    }

    public void AddRecentPath(string path)
    {
        // Any older copy is removed by exact string match and the new entry goes first, then the
        // list is cut to 16: recent [A,B,C] plus B gives [B,A,C].
        var absolutePath = DataDirectory.ToRootRelativePath(path);
        IEnumerable<string> FinalRecents = Enumerable.Repeat(absolutePath, 1);
        if (_recent!=null)
        {
            FinalRecents = FinalRecents.Concat(_recent.Where(x=>x!=absolutePath));
        }
        _recent = FinalRecents.Take(16).ToList();

        _cachedRecentEntries = null;
        _cachedRecentPlugins = null;
    }

    // Get the most relevent plugins to autocomplete for a name
    public IEnumerable<PluginInfo2> SearchPlugins(string name)
    {
        // With no search text everything is returned unranked; otherwise Rank is written onto the
        // shared PluginInfo2 objects, including the cached recent entries.
        if (name == null)
            return GetAllPlugins();

        EnumerableExtensions2.ForEachItem(GetAllPlugins(), x=>
        {
            x.Rank = x.Name!=null ? FuzzyScorer.ComputeSimilarity(x.Name, name) : 0;
        });

        GetRecentPlugins().ForEach(x=>
        {
            x.Rank = x.Name!=null ? FuzzyScorer.ComputeSimilarity(x.Name, name) : 0;
        });

        // The query is lazy and reads Rank when enumerated, so another search run before
        // enumeration changes this result's filtering and order.
        return GetAllPlugins().Concat(GetRecentPlugins()).Where(o => o.Rank > 0)
            .OrderByDescending(o => o.Rank)
            .ThenByDescending(o => o.GetArchitectureScore())
            .ThenByDescending(o => IsFavourite((o)) ? 1 : 0);
    }

        // DB of all plugins indexed by Id
    private Dictionary<string, List<PluginInfo2>> _pluginIdLookup;

    /// <summary>
    /// The raw scan result, including hidden entries and NotAPlugin entries.
    /// </summary>
    public List<PluginInfo2> GetPlugins() => _allPlugins;

    public PluginInfo2 FindPlugin(string uniqueId, string fileName)
    {
        // Ids are indexed from visible plugins only and compared ignoring case; the index is built
        // once and cleared only by BuildDatabase.
        if (uniqueId == null)
            return null;

        // Build the dict
        if (_pluginIdLookup == null)
        {
            _pluginIdLookup = new Dictionary<string, List<PluginInfo2>>(StringComparer.InvariantCultureIgnoreCase);
            GetVisiblePlugins().ForEach(pi =>
            {
                if (pi.Id == null)
                    return;
                if (!_pluginIdLookup.ContainsKey(pi.Id))
                    _pluginIdLookup.Add(pi.Id, new List<PluginInfo2>());
                _pluginIdLookup[pi.Id].Add(pi);
            });
        }

        List<PluginInfo2> plugins = null;
        _pluginIdLookup.TryGetValue(uniqueId, out plugins);
        if (plugins == null)
            return null;

        // Check for multiple plugins with the same unique id
        if (plugins.Count == 1 || string.IsNullOrEmpty(fileName))
            return plugins[0];

        // Prefer the same platform (eg: 64bit vs 32bit)
        var platform = Environment.Is64BitProcess ? "64bit" : "32bit";

        // Prefer exact path match
        foreach (var plugin in plugins)
        {
            if (plugin.Platform == platform && DataDirectory.PathsEqual(plugin.GetStoredPath(), fileName))
            {
                return plugin;
            }
        }

        // Prefer same plugin name
        var pn = AbbreviatedAndNoExt(fileName);
        foreach (var plugin in plugins)
        {
            if (plugin.Platform == platform && string.Compare(AbbreviatedAndNoExt(plugin.GetStoredPath()), pn, true) == 0)
            {
                return plugin;
            }
        }

        // Prefer just the platform
        foreach (var plugin in plugins)
        {
            if (plugin.Platform == platform)
            {
                return plugin;
            }
        }

        // Prefer same file name
        foreach (var plugin in plugins)
        {
            if (string.Compare(AbbreviatedAndNoExt(plugin.GetStoredPath()), pn, true) == 0)
            {
                return plugin;
            }
        }

        // Use the first
        return plugins[0];
    }

    // Return a list of plugins, with hidden plugins removed if necessary
    public List<PluginInfo2> GetVisiblePlugins()
    {
        if (_cachedPluginsForDisplay == null)
        {
            // Entries whose categories are all NotAPlugin, or empty, are excluded; hidden names
            // are matched ignoring case.
            if (_hiddens != null && _hiddens.Count>0)
            {
                var lkHiddens = new HashSet<string>(_hiddens, StringComparer.InvariantCultureIgnoreCase);
                _cachedPluginsForDisplay = _allPlugins.Where(x=> x.GetCategories().Any(c => c!=PluginCategory.NotAPlugin) && !lkHiddens.Contains(AbbreviatePath(x.GetStoredPath()))).ToList();
            }
            else
            {
                _cachedPluginsForDisplay = _allPlugins.Where(x => x.GetCategories().Any(c => c!=PluginCategory.NotAPlugin)).ToList();
            }
        }
        return _cachedPluginsForDisplay;
    }

    public List<PluginInfo2> GetFavouritePlugins()
    {
        if (_cachedFavourites == null)
        {
            if (_favourites != null && _favourites.Count>0)
            {
                var lkFavs = new HashSet<string>(_favourites, StringComparer.InvariantCultureIgnoreCase);
                // Drawn from GetAllPlugins, so preset files whose file names are in the favourites
                // list appear too.
                _cachedFavourites = GetAllPlugins().Where(a => lkFavs.Contains(AbbreviatePath(a.GetStoredPath()))).ToList();
            }
            else
            {
                _cachedFavourites = [];
            }
        }
        return _cachedFavourites;
    }

    public List<PluginInfo2> GetHiddenPlugins()
    {
        if (_cachedHiddenPlugins == null)
        {
            if (_hiddens != null && _hiddens.Count > 0)
            {
                var lkHiddens = new HashSet<string>(_hiddens, StringComparer.InvariantCultureIgnoreCase);
                // Filters _allPlugins directly because the visible list has already removed these
                // entries.
                _cachedHiddenPlugins = _allPlugins.Where(x => x.GetCategories().Any(c => c!=PluginCategory.NotAPlugin) && lkHiddens.Contains(AbbreviatePath(x.GetStoredPath()))).ToList();
            }
            else
            {
                _cachedHiddenPlugins = [];
            }
        }
        return _cachedHiddenPlugins;
    }

    // Build a cache of preset banks & folders
    private List<PluginInfo2> BuildPresetBankCache()
    {
        // Enumerates the presets folder recursively for five extensions, which touches the file
        // system, so the result is cached until InvalidatePresetFiles.
        if (string.IsNullOrEmpty(GetPresetsFolder()))
            return [];

        var files =
            SafeIo.SafeEnumerateFiles(GetPresetsFolder(), "*.fxp", SearchOption.AllDirectories)
                .Concat(SafeIo.SafeEnumerateFiles(GetPresetsFolder(), "*.fxb", SearchOption.AllDirectories))
                .Concat(SafeIo.SafeEnumerateFiles(GetPresetsFolder(), "*.aupreset", SearchOption.AllDirectories))
                .Concat(SafeIo.SafeEnumerateFiles(GetPresetsFolder(), "*.aubank", SearchOption.AllDirectories))
                .Concat(SafeIo.SafeEnumerateFiles(GetPresetsFolder(), "*.vstpreset", SearchOption.AllDirectories));

        var presetsAndBanks = files.Select(a =>
            {
                var plugin = new PluginInfo2();
                plugin.Name = AbbreviatedAndNoExt(a);
                plugin.SetStoredPath(a);
                // Each file becomes a PluginInfo2 named by its trimmed file name with only the
                // PresetOrBank category.
                plugin.SetCategories([PluginCategory.PresetOrBank]);
                return plugin;
            }).ToList();
        // Sorted by name ignoring case.
        presetsAndBanks.Sort((x, y) => string.Compare(x.Name, y.Name, true));
        return presetsAndBanks;
    }

    private static PluginCategory GetFileCategory(string path)
    {
        // The extension is lowered before the compare; the three listed extensions give Unknown
        // and anything else PresetOrBank.
        string ext = Path.GetExtension(path).ToLower();
        if (ext == StringDecoder.GetString(1409953063) || ext == StringDecoder.GetString(1409953068) || ext == StringDecoder.GetString(1410033839))
            return PluginCategory.Unknown;
        else
            return PluginCategory.PresetOrBank;
    }

    // Is this path absolute, and 'safe'?
    private static bool IsSafeFilePath(string path)
    {
        // Accepts only rooted paths without '>'; an exception from the checks counts as a
        // rejection.
        try
        {
            if (path.Contains('>'))
                return false;
            return Path.IsPathRooted(path);
        }
        catch
        {
            return false;
        }
    }

    // List of plugins referenced in recent list
    public List<PluginInfo2> GetRecentPlugins()
    {
        if (_cachedRecentPlugins == null)
        {
            if (_recent != null)
            {
                // Recent entries are expanded and those that are not rooted are dropped before
                // wrapping each one as a PluginInfo2.
                _cachedRecentPlugins = GetRecentPaths().Where(IsSafeFilePath).Select(p =>
                {
                    var plugin = new PluginInfo2();
                    plugin.Name = AbbreviatedAndNoExt(p);
                    plugin.SetStoredPath(p);
                    plugin.SetCategories([GetFileCategory(p)]);
                    return plugin;
                }).ToList();
            }
            else
            {
                _cachedRecentPlugins = [];
            }
        }
        return _cachedRecentPlugins;
    }

    #endregion

    #region Files

    // Invalidate the file browser cache
    public void InvalidatePresetFiles()
    {
        // Must be called after the presets folder or its contents change, since GetPresetFiles
        // otherwise keeps the first enumeration.
        _cachedPresetBankCache = null;
    }

    // List of presets and bank files in the presets folder
    public List<PluginInfo2> GetPresetFiles()
    {
        if (_cachedPresetBankCache == null)
            _cachedPresetBankCache = BuildPresetBankCache();
        return _cachedPresetBankCache;
    }

    public IEnumerable<PluginInfo2> GetAllPlugins()
    {
        // Lazy concatenation: each enumeration reads the current cached lists.
        return GetVisiblePlugins().Concat(GetPresetFiles());
    }

    #endregion

    #region Instruments & Effects

    public List<PluginInfo2> GetEffectPlugins()
    {
        // A plugin whose categories include both Effect and Synth appears in this list and in the
        // synth list.
        if (_cachedEffects == null)
            _cachedEffects = GetVisiblePlugins().Where(x=>x.GetCategories().Contains(PluginCategory.Effect)).ToList();
        return _cachedEffects;
    }

    public List<PluginInfo2> GetSynthPlugins()
    {
        if (_cachedSynths == null)
            _cachedSynths = GetVisiblePlugins().Where(x=>x.GetCategories().Contains(PluginCategory.Synth)).ToList();
        return _cachedSynths;
    }

    // Build the in-memory database
    private void BuildDatabase(List<PluginInfo2> database)
    {
        // A null result installs an empty database. Preset and recent caches are left alone
        // because they do not read _allPlugins.
        if (database == null)
            database = new List<PluginInfo2>();

        _allPlugins = database;

        // Invalidate stuff
        _pluginIdLookup = null;
        _cachedEffects = null;
        _cachedSynths = null;
        _cachedInstruments = null;
        _cachedPluginsForDisplay = null;
        _cachedFavourites = null;
        _cachedHiddenPlugins = null;
        InvalidateTagIndex();
    }

    public List<PluginInfo2> GetInstrumentPlugins()
    {
        if (_cachedInstruments==null)
        {
            // Includes any visible plugin with some category other than Effect, Synth or
            // NotAPlugin, so one entry can sit here and in the effect list.
            _cachedInstruments = GetVisiblePlugins().Where(x=>x.GetCategories().Any(c => c!=PluginCategory.Effect && c!=PluginCategory.Synth && c!=PluginCategory.NotAPlugin)).ToList();
        }

        return _cachedInstruments;
    }

    // Load the plugin database, scanning first if required
    public void RescanPlugins(bool cacheOnly)
    {
        // Scanning happens only when scanning on startup is enabled and cacheOnly is false; a
        // failed scan returns false and the cache is loaded instead.
        if (!cacheOnly && ScanOnStartup && ScanPlugins(true))
            return;

        BuildDatabase(PluginScanner.LoadCache(_host.GetCommonPluginFolder()));
    }

    // Scan for plugins
    public bool ScanPlugins(bool validate)
    {
        // Ensure no songs/performances loaded while we do this
        bool wasRunning = _host.IsEngineRunning();
        // The engine is suspended for the scan and resumed in the finally block, so it restarts
        // even when the scan throws.
        if (wasRunning)
            _host.SuspendEngine();

        // Call pre-scan delegate
        ScanStarted?.Invoke();

        List<PluginInfo2> all = null;
        try
        {
            // Errors are logged and reported, leaving all null so the old database stays and false
            // is returned.
            all = PluginScanner.Scan(_host.GetCommonPluginFolder(), GetSearchPaths(), validate, ScanFilter);
        }
        catch (Exception x)
        {
            AppLogger.LogError("Failed to scan for VST plugins", x);

            // Tell the user...
            AppHost.GetInstance().ErrorReported(x.Message);
        }
        finally
        {
            // Call broadcast it
            ScanFinished?.Invoke();

            // Got a list?
            if (all!=null)
                BuildDatabase(all);

            if (wasRunning)
                _host.ResumeEngine();
        }

        return all!=null;
    }

    #endregion

    // Called when the database has been serialized in.
    public void OnJsonLoaded(IJsonReader reader)
    {
        // Read the user data
        LoadSettings();

        // Initalize the VST searchpath if required
        if (GetVstPluginPath() == null)
        {
            // A missing VST path gets the default before the check below, which calls Contains on
            // it.
            SetVstPluginPath(ChannelNaming.GetDefaultVstPath());
        }

        // Ensure default path is included
        if (VersionChecks.IsVersionAtMost(AppHost.GetInstance().GetLastRunVersion(), StringDecoder.GetString(1409953114)) && !GetVstPluginPath().Contains(ChannelNaming.GetRequiredVstPath()))
        {
            // Appended once for catalogs last run at or before the version in the check, unless
            // the path already contains it as a substring.
            SetVstPluginPath(GetVstPluginPath() + ";" + ChannelNaming.GetRequiredVstPath());
        }

        // Run migrations
        if (_recent != null)
        {
            // Entries containing the given text, ignoring case, are cut to their file name, then
            // repeats are removed.
            _recent = _recent.Select(p => p.ToLowerInvariant().Contains(StringDecoder.GetString(1409952352)) ? AbbreviatePath(p) : p).Distinct().ToList();
        }
    }
}
