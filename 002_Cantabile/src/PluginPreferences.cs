using System.Collections.Generic;
using Topten.JsonKit;

/// <summary>
/// The user's own data about plugins, kept by the plugin catalog in its own file apart from the
/// catalog's settings: favourites and hidden plugins (by file name), the last seen version of each
/// plugin file and the user's tags for it (a delimited list).
/// </summary>
public sealed class PluginPreferences
{
    [Json("favourites")]
    public List<string> favourites;

    [Json("hiddenPlugins")]
    public List<string> hiddenPlugins;

    [Json("versions")]
    public Dictionary<string, uint> Flags = new Dictionary<string, uint>();

    [Json("userTags")]
    public Dictionary<string, string> userTags;
}
