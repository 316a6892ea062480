/*
 * Holds a root path and a settings folder that are saved as JSON. Helpers test for emptiness,
 * compare two instances path by path, and build a text description.
 */
using Topten.JsonKit;

sealed class PathSettings
{
    public PathSettings()
    {
    }

    [Json("root")]
    public string Root { get; set; }

    [Json("settingsFolder")]
    public string SettingsFolder { get; set; }

    public bool IsEmpty()
    {
        return string.IsNullOrEmpty(Root) && string.IsNullOrEmpty(SettingsFolder);
    }

    public static bool AreEqual(PathSettings a, PathSettings b)
    {
        // A null b matches only an empty a. a itself is dereferenced, so it must not be null. The
        // paths are compared through DataDirectory.PathsEqual, not plain string equality.
        if (b == null)
            return a.IsEmpty();

        return DataDirectory.PathsEqual(a.Root, b.Root) && DataDirectory.PathsEqual(a.SettingsFolder, b.SettingsFolder);
    }

    public static string BuildDescription(string name, PathSettings settings)
    {
        string namePart = string.IsNullOrEmpty(name)
            ? StringDecoder.GetString(1409999810)
            : StringDecoder.GetString(1409999784) + name + StringDecoder.GetString(1410061592);

        string pathPart;
        // Null settings, a set Root, only a SettingsFolder, and neither of them each get their own
        // text. Root wins when both are set.
        if (settings == null)
        {
            pathPart = StringDecoder.GetString(1409999842);
        }
        else if (!string.IsNullOrEmpty(settings.Root))
        {
            pathPart = StringDecoder.GetString(1410061592) + settings.Root + StringDecoder.GetString(1410061592);
        }
        else if (!string.IsNullOrEmpty(settings.SettingsFolder))
        {
            pathPart = StringDecoder.GetString(1409999871) + settings.SettingsFolder + StringDecoder.GetString(1410061592);
        }
        else
        {
            pathPart = StringDecoder.GetString(1409999383);
        }

        return namePart + StringDecoder.GetString(1409999411) + pathPart + StringDecoder.GetString(1409999443);
    }
}
