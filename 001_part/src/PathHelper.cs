/// <summary>
/// Removes the root of a path. For \\server\share\dir it returns dir by skipping the two leading
/// separators and everything through the second separator after them, giving an empty string when
/// nothing follows the share. For C:\dir or C:dir it drops the drive prefix. Paths that start with
/// one separator, relative paths, null and empty are returned unchanged.
/// </summary>
internal abstract class PathHelper {
    public static string StripRootPrefix(string path) {
        string result = path;
        if (path != null && path.Length > 0) {
            if (path[0] == '\\' || path[0] == '/') {
                if (path.Length > 1 && (path[1] == '\\' || path[1] == '/')) {
                    int index = 2;
                    int separators = 2;
                    while (index < path.Length && (path[index] != '\\' && path[index] != '/' || (separators = separators - 1) > 0)) {
                        index++;
                    }
                    index++;
                    if (index < path.Length) {
                        result = path.Substring(index);
                    } else {
                        result = string.Empty;
                    }
                }
            } else if (path.Length > 1 && path[1] == ':') {
                int prefixLength = 2;
                if (path.Length > 2) {
                    if (path[2] == '\\' || path[2] == '/') {
                        prefixLength = 3;
                    }
                }
                result = result.Remove(0, prefixLength);
            }
        }
        return result;
    }
}
