/*
 * True when the text, trimmed, is missing or unparseable as a Version, or when it is at most
 * maxVersion.
 */
using System;

    using Cantabile.Core;

    static class VersionChecks
    {
        public static bool IsVersionAtMost(string text, string maxVersion)
        {

            if (!Version.TryParse(text?.Trim() ?? string.Empty, out var version))
                return true;

            return version <= Version.Parse(maxVersion);
        }
    }
