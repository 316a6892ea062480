using System;

/// <summary>
/// Plugin path helpers. A plugin inside a shell file is named by the file's path, "::" and the
/// plugin's own name; a plain plugin by its file's path. Preset files name their plugin by its id.
/// </summary>
internal static class ChannelNaming
{
    const string ShellSeparator = "::";

    /// <summary>
    /// Whether the scanner probes .dll files as VST2 plugins.
    /// </summary>
    public static bool ScanVst2 = true;

    public static bool IsShellPath(string path)
    {
        return path != null && path.Contains(ShellSeparator);
    }

    /// <summary>
    /// The file a plugin path names: a shell plugin's file, or the path itself.
    /// </summary>
    public static string GetFilePath(string path)
    {
        if (!IsShellPath(path))
            return path;
        return path.Substring(0, path.IndexOf(ShellSeparator, StringComparison.Ordinal));
    }

    public static string GetBasePath(string path)
    {
        return GetFilePath(path);
    }

    /// <summary>
    /// The plugin search path a new catalog starts with: the program folders that hold plugins.
    /// </summary>
    public static string GetDefaultVstPath()
    {
        return DataDirectory.GetProgramSearchPaths();
    }

    /// <summary>
    /// The shared plugin folder every search path must include.
    /// </summary>
    public static string GetRequiredVstPath()
    {
        return DataDirectory.GetCommonProgramFilesPath();
    }

    /// <summary>
    /// The id of the plugin a preset or bank file (fxp/fxb) belongs to: the big-endian value after
    /// the chunk magic, size, preset magic and version fields.
    /// </summary>
    public static uint ReadPluginId(byte[] data)
    {
        return (uint)(data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19]);
    }

    /// <summary>
    /// A plugin binary's id as the catalog keeps it: the checksum of the whole file.
    /// </summary>
    public static uint ComputeChecksum(byte[] data)
    {
        return Crc32Algorithm.Compute(data);
    }

    /// <summary>
    /// A long path made to wrap in a label: a break opportunity after each folder separator.
    /// </summary>
    public static string ExpandBreaks(string path)
    {
        return path?.Replace("\\", "\\\u200B").Replace("/", "/\u200B");
    }
}
