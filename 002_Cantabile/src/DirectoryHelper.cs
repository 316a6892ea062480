/*
 * Makes sure a directory exists and returns its path.
 */
using System.IO;

internal static class DirectoryHelper
{
    public static string EnsureDirectory(string dataPath)
    {
        if (string.IsNullOrEmpty(dataPath))
            return null;

        if (!Directory.Exists(dataPath))
        {
            // Failures are swallowed, so the path returns even if no directory exists.
            try
            {
                Directory.CreateDirectory(dataPath);
            }
            catch
            {
                // Ignore
            }
        }

        return dataPath;
    }
}
