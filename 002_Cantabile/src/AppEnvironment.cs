global using Edition = AppEnvironment;
using System;
using System.IO;
using System.Reflection;

internal static class AppEnvironment
{
    public static ProductInfo Settings;
    public static string installFolderName;
    public static string documentsFolderName;
    public static string transcodeExtension;

    static LicenseInfo _originalDocument;
    static LicenseInfo _currentDocument;
    static FeatureFlag _suppressedFeatures;

    static AppEnvironment()
    {
        // The folder names and the alternate extension are resolved once, in the static
        // constructor, before any member is used.
        installFolderName = StringDecoder.GetString(1410044505);
        documentsFolderName = StringDecoder.GetString(1410044483);
        transcodeExtension = GetDataPath(StringDecoder.GetString(1410005390));
        Initialize();
    }

    static void Initialize()
    {
        ResourceLoader.Instance().Execute(ResourceLoader.OpenDataStream(), "KBM=WioAt]", null);
    }

    static bool EvaluateCondition(string name)
    {
        object[] args = new object[1];
        args[0] = name;
        return (bool)ResourceLoader.Instance().Evaluate(ResourceLoader.OpenDataStream(), "T',1rioAtk", args);
    }

    static object ConvertToHostValue(object value)
    {
        object[] args = new object[1];
        args[0] = value;
        return ResourceLoader.Instance().Evaluate(ResourceLoader.OpenDataStream(), "D!0m@ioAtG", args);
    }

    public static string BuildFolderPath(string subFolder, bool is64Bit)
    {
        string path = documentsFolderName + StringDecoder.GetString(1410005178);
        if (is64Bit)
            path += StringDecoder.GetString(1410005191);
        if (!string.IsNullOrWhiteSpace(subFolder))
            path += string.Format(StringDecoder.GetString(1410056628), subFolder);
        return path;
    }

    public static string BuildFolderPath(string subFolder)
    {
        return BuildFolderPath(subFolder, Environment.Is64BitProcess);
    }

    public static string GetMajorMinorVersion()
    {
        var version = Assembly.GetEntryAssembly().GetName().Version;
        return string.Format(StringDecoder.GetString(1410056990), version.Major, version.Minor);
    }

    public static string GetBuildNumber()
    {
        return Assembly.GetEntryAssembly().GetName().Version.Build.ToString();
    }

    public static string GetFullVersion()
    {
        return string.Format(StringDecoder.GetString(1410056990), GetMajorMinorVersion(), GetBuildNumber());
    }

    public static string GetCopyright()
    {
        return Assembly.GetEntryAssembly().GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright ?? string.Empty;
    }

    public static string GetEditionName()
    {
        if (Settings != null)
            return Settings.EditionName ?? StringDecoder.GetString(1410044499);

        switch (GetCurrentFormat())
        {
            case FeatureFlag.Standard:
                return StringDecoder.GetString(1409992662);
            case FeatureFlag.Professional:
                return StringDecoder.GetString(1410005202);
            default:
                return StringDecoder.GetString(1410005218);
        }
    }

    public static string GetDefaultExtension()
    {
        return GetDataPath(StringDecoder.GetString(1410065979));
    }

    public static string GetFileKind(string fileName)
    {
        string extension = Path.GetExtension(fileName);
        if (extension == null)
            return null;

        // Path.GetExtension includes the leading dot; stripping it lets the comparisons ignore the
        // dot as well as case.
        if (extension.StartsWith('.'))
            extension = extension.Substring(1);

        if (string.Compare(extension, GetDefaultExtension(), true) == 0)
            return StringDecoder.GetString(1410053098);

        if (string.Compare(extension, transcodeExtension, true) == 0)
            return StringDecoder.GetString(1410052658);

        return extension.ToLowerInvariant();
    }

    public static string GetDataPath(string suffix)
    {
        if (Settings?.BaseExtension == null)
            return StringDecoder.GetString(1410005231) + suffix;
        return Settings.BaseExtension + suffix;
    }

    public static string GetVersionedFolder()
    {
        if (GetEditionName() == StringDecoder.GetString(1410044499))
            return documentsFolderName;
        return documentsFolderName + StringDecoder.GetString(1410068699) + GetEditionName();
    }

    public static LicenseInfo GetCurrentDocument()
    {
        return _currentDocument;
    }

    public static void SetCurrentDocument(LicenseInfo document)
    {
        // Only the first document ever set is kept as the original, and GetCurrentFormat reads
        // from that one rather than the current document.
        if (_originalDocument == null)
            _originalDocument = document;
        _currentDocument = document;
    }

    public static FeatureFlag GetFormatFromDocument(LicenseInfo document)
    {
        if (document == null)
            return FeatureFlag.None;

        int dot = document.LicenseType.IndexOf('.');
        // Only the part after the first dot is compared. When there is no dot, IndexOf returns -1,
        // so the whole string is used.
        string code = document.LicenseType.Substring(dot + 1);

        if (code == StringDecoder.GetString(1410005247)
            || code == StringDecoder.GetString(1410005764)
            || code == StringDecoder.GetString(1410005790))
            return FeatureFlag.Standard;

        if (code == StringDecoder.GetString(1410005777)
            || code == StringDecoder.GetString(1410005803)
            || code == StringDecoder.GetString(1410005808))
            return FeatureFlag.Professional;

        if (code == StringDecoder.GetString(1410005821)
            || code == StringDecoder.GetString(1410005834))
            return FeatureFlag.Basic;

        return FeatureFlag.None;
    }

    public static FeatureFlag GetCurrentFormat()
    {
        // Any flags suppressed by an open EnterFormat scope are masked off the result.
        return GetFormatFromDocument(_originalDocument) & ~_suppressedFeatures;
    }

    internal static IDisposable EnterFormat(FeatureFlag features)
    {
        FeatureFlag previous = _suppressedFeatures;
        // Scopes nest. Disposing one restores the suppressed set exactly as it stood at entry, so
        // they should be disposed in reverse order.
        _suppressedFeatures |= features;
        return new FormatScope(previous);
    }

    public static bool IsFormatEnabled(FeatureFlag features)
    {
        // An empty request is always enabled. Otherwise every requested flag must be present.
        if (features == FeatureFlag.None)
            return true;
        return (GetCurrentFormat() & features) == features;
    }

    public static bool Has(FeatureFlag feature) => IsFormatEnabled(feature);

    public static string SongExtension => GetDefaultExtension();

    public static string SetListExtension => transcodeExtension;

    // The rack definition's extension is the one the rack files are saved with; the patch bay's two
    // extensions are hidden strings whose ids no file holds, so the string stand-in's placeholders
    // stand for them.
    public static string RackDefExt => StringDecoder.GetString(1409970168);
    public static string PatchBayExt => ResourceString.Placeholder("AppEnvironment.PatchBayExt");
    public static string PatchBayDefExt => ResourceString.Placeholder("AppEnvironment.PatchBayDefExt");

    public static string ExtensionKind(string fileName) => GetFileKind(fileName);

    public static string GetDocumentsFolder()
    {
        // The data directory's default subfolder wins; without one, the folder sits under My
        // Documents.
        return DataDirectory.GetDefaultSubfolder() ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), documentsFolderName);
    }

    sealed class FormatScope : IDisposable
    {
        readonly FeatureFlag _previous;

        public FormatScope(FeatureFlag previous)
        {
            _previous = previous;
        }

        public void Dispose()
        {
            _suppressedFeatures = _previous;
        }
    }
}
