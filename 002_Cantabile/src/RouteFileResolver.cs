/*
 * Turns a client-supplied path into a full path to an existing file, or throws an HttpException.
 * Checks run in order: blank input, a rejected prefix after root-token expansion, not fully
 * qualified, outside the data root, and missing file. The first four fail with 400 and a missing
 * file fails with 404.
 */
using System;
using System.IO;

internal static class RouteFileResolver
{
    public static string ResolveExistingFile(string path, string kind, string description)
    {
        if (string.IsNullOrWhiteSpace(path))
            throw new HttpException(400, StringDecoder.GetString(1409895831) + kind + StringDecoder.GetString(1409895851));

        // Expand the data root token
        var expanded = DataDirectory.ExpandRootToken(path);
        // The prefix test runs on the expanded path and ignores case, so a root token that expands
        // to this prefix is also rejected.
        if (expanded.StartsWith(StringDecoder.GetString(1410056262), StringComparison.OrdinalIgnoreCase))
        {
            throw new HttpException(400, StringDecoder.GetString(1409895869) + path + StringDecoder.GetString(1409895888) + StringDecoder.GetString(1410056262) + StringDecoder.GetString(1409895906));
        }

        // Relative paths are rejected here, before GetFullPath, which would otherwise resolve them
        // against the process's current directory.
        if (!Path.IsPathFullyQualified(expanded))
        {
            throw new HttpException(400, StringDecoder.GetString(1409895831) + kind + StringDecoder.GetString(1409895443) + StringDecoder.GetString(1410056262) + StringDecoder.GetString(1409895468) + path + StringDecoder.GetString(1409894756));
        }

        // Must stay inside the data root
        var fullPath = Path.GetFullPath(expanded);
        // Containment is checked only when a data root is configured; with none, any fully
        // qualified existing file passes.
        if (DataDirectory.HasDataRoot() && !DataDirectory.IsUnderDataRoot(fullPath))
        {
            throw new HttpException(400, StringDecoder.GetString(1409895869) + fullPath + StringDecoder.GetString(1409895489) + DataDirectory.GetDataRoot() + StringDecoder.GetString(1410061592));
        }

        if (!File.Exists(fullPath))
            throw new HttpException(404, description + StringDecoder.GetString(1409895531) + fullPath + StringDecoder.GetString(1410061592));

        return fullPath;
    }
}
