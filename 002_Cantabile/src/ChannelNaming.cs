using System;

/// <summary>
/// Plugin path helpers. A plugin inside a shell file (or a VST3 bundle) is named by the file's
/// path, "::" and the plugin's own name (a VST3 class id in braces); a plain plugin by its file's
/// path. A probe the host opens itself (a session or canvas) is named by its kind alone. Preset
/// files name their plugin by its id.
/// </summary>
internal static class ChannelNaming
{
    const string ShellSeparator = "::";

    /// <summary>
    /// Whether the scanner probes .dll files as VST2 plugins.
    /// </summary>
    public static bool ScanVst2 = true;

    /// <summary>
    /// Whether the OS is macOS, the one platform that loads VST3 bundles by class id.
    /// </summary>
    public static readonly bool IsMac = OperatingSystem.IsMacOS();

    /// <summary>
    /// The probe kind a plugin path names (null when it names a file).
    /// </summary>
    public static NativeCallback? ParseKind(string path)
    {
        NativeCallback kind;
        if (path != null && Enum.TryParse(path, out kind) && Enum.IsDefined(kind))
            return kind;
        return null;
    }

    /// <summary>
    /// Whether the path names a probe the host opens itself rather than a plugin file.
    /// </summary>
    public static bool IsShellPath(string path)
    {
        return ParseKind(path).HasValue;
    }

    /// <summary>
    /// A VST3 path up to and including the separator and the class id's opening brace; any other
    /// path unchanged.
    /// </summary>
    public static string ExtractVst3Path(string path)
    {
        int index = path.IndexOf(ShellSeparator + "{", StringComparison.Ordinal);
        return index < 0 ? path : path.Substring(0, index + ShellSeparator.Length + 1);
    }

    /// <summary>
    /// The class id of a VST3 path, in braces.
    /// </summary>
    public static string ExtractVst3ClassId(string path)
    {
        return path.Substring(path.IndexOf(ShellSeparator + "{", StringComparison.Ordinal) + ShellSeparator.Length);
    }

    /// <summary>
    /// The file a plugin path names: a shell plugin's file, or the path itself.
    /// </summary>
    public static string GetFilePath(string path)
    {
        int index = path.IndexOf(ShellSeparator, StringComparison.Ordinal);
        return index < 0 ? path : path.Substring(0, index);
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
