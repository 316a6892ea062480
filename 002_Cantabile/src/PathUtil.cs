/// <summary>
/// Converts between absolute paths and paths relative to a file or a directory, using System.Uri in
/// both directions. Relative results use the platform's directory separator and are unescaped.
/// </summary>
internal static class PathUtil
{
    public static string GetRelativePathFromFile(string basePath, string path)
    {
        return GetRelativePath(System.IO.Path.GetDirectoryName(basePath), path);
    }

    public static string GetRelativePath(string basePath, string path)
    {
        if (basePath == path)
            return StringDecoder.GetString(1410061836);
        try
        {
            // Without a trailing separator, Uri treats the base's last segment as a file name. For
            // example, base /a/b and path /a/b/c would give b/c instead of c.
            if (!basePath.EndsWith(new string(System.IO.Path.DirectorySeparatorChar, 1)))
                basePath = $"{basePath}{System.IO.Path.DirectorySeparatorChar}";
            var baseUri = new System.Uri(basePath);
            var relativeUri = new System.Uri(path);
            var rel = System.Uri.UnescapeDataString(baseUri.MakeRelativeUri(relativeUri).ToString().Replace('/', System.IO.Path.DirectorySeparatorChar));
            // A result that contains the marker string falls back to the original path. So does
            // any exception, such as one from a path Uri cannot parse.
            if (rel.IndexOf(StringDecoder.GetString(1409882034)) >= 0)
                return path;
            return rel;
        }
        catch
        {
            return path;
        }
    }

    public static string GetRelativePathOrDefault(string basePath, string path, string defaultValue)
    {
        // A non-empty relative path is replaced by defaultValue when one is given. Every other
        // path goes through GetRelativePath.
        if (defaultValue != null && !string.IsNullOrEmpty(path) && !System.IO.Path.IsPathFullyQualified(path))
            return defaultValue;
        return GetRelativePath(basePath, path);
    }

    public static string ResolveFromFile(string basePath, string path)
    {
        // Reading LocalPath from the combined Uri normalises segments such as .. in the result.
        return System.Uri.UnescapeDataString(new System.Uri(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(basePath), path)).LocalPath);
    }

    public static string ResolveFromDirectory(string basePath, string path)
    {
        return System.Uri.UnescapeDataString(new System.Uri(System.IO.Path.Combine(basePath, path)).LocalPath);
    }
}
