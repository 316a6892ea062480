using System;
using System.IO;

namespace Topten.GuiKit
{
    /// <summary>
    /// Helper methods for dialog path handling.
    /// </summary>
    /// <remarks>
    /// The containment logic operates on normalized full paths and performs no I/O.
    /// </remarks>
    internal static class DialogPathUtils
    {
        /// <summary>
        /// Determines whether <paramref name="path"/> is the limit folder itself or
        /// anywhere inside it.
        /// </summary>
        /// <param name="root">
        /// The limit folder, or null/empty for no limit.
        /// </param>
        /// <param name="path">
        /// The path to test. May be null/empty (such as an empty file name field).
        /// </param>
        /// <returns>
        /// True when no limit is applied (<paramref name="root"/> is null or empty),
        /// otherwise whether <paramref name="path"/> equals or is nested beneath
        /// <paramref name="root"/>. Paths that cannot be resolved are treated as
        /// outside the limit folder.
        /// </returns>
        public static bool IsInsideFolder(string root, string path)
        {
            // An empty root means no limit, so every path, even null, is accepted.
            if (string.IsNullOrEmpty(root))
                return true;

            string normalizedRoot = Normalize(root);
            string normalizedPath = Normalize(path);

            // An unresolvable path is treated as outside rather than throwing.
            if (normalizedRoot == null || normalizedPath == null)
                return false;

            // The root folder itself is inside
            if (string.Equals(normalizedPath, normalizedRoot, StringComparison.OrdinalIgnoreCase))
                return true;

            // Require a directory boundary so the case-insensitive prefix test can't be
            // fooled by a sibling path that merely shares a name prefix
            string rootWithBoundary = Path.EndsInDirectorySeparator(normalizedRoot)
                ? normalizedRoot
                : normalizedRoot + Path.DirectorySeparatorChar;

            // With the separator appended, a root of "C:\Data" accepts "C:\Data\x" but not
            // "C:\DataOld". Comparison ignores case even on case-sensitive file systems.
            return normalizedPath.StartsWith(rootWithBoundary, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Chooses the folder to display when the dialog opens.
        /// </summary>
        /// <param name="root">The limit folder, or null/empty for no limit.</param>
        /// <param name="preferred">The preferred initial folder.</param>
        /// <returns>
        /// <paramref name="preferred"/> when no limit is applied, or when
        /// <paramref name="preferred"/> is not empty and lies inside the limit folder.
        /// Otherwise <paramref name="root"/>.
        /// </returns>
        public static string ChooseInitialFolder(string root, string preferred)
        {
            if (string.IsNullOrEmpty(root))
                return preferred;

            // An empty preferred folder falls back to the root instead of the current directory.
            if (!string.IsNullOrEmpty(preferred) && IsInsideFolder(root, preferred))
                return preferred;

            return root;
        }

        /// <summary>
        /// Converts a path to its normalized full form with any trailing directory
        /// separator removed.
        /// </summary>
        /// <param name="path">The path to normalize. May be null or empty.</param>
        /// <returns>
        /// The normalized path, or null when <paramref name="path"/> is null, empty or
        /// cannot be resolved.
        /// </returns>
        private static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;

            try
            {
                // GetFullPath collapses "." and ".." segments before the prefix test, so
                // "root\..\other" resolves outside the root. Trimming the separator lets
                // "C:\Data\" equal "C:\Data".
                return Path.TrimEndingDirectorySeparator(Path.GetFullPath(path));
            }
            catch (Exception)
            {
                // GetFullPath throws on invalid characters and similar input; any failure counts
                // as unresolvable.
                return null;
            }
        }
    }
}
