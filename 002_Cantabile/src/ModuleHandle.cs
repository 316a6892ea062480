using System.Collections.Generic;
using Cantabile;

/// <summary>
/// The plugin scanner's reading of a module file. No file names the module object's slots, so
/// these are numbers of our own: 1 loads a path (a nonzero result is an engine error code), 2-13
/// read what the module reports, 14 lists a shell's sub-plugins (id, name), 15 lists its plugin
/// records.
/// </summary>
internal sealed partial class ModuleHandle
{
    internal delegate void PluginRecordCallback(PluginInfoRecord info);

    /// <summary>
    /// Makes a module object and loads the file; Error holds the engine's message if that failed.
    /// </summary>
    public static ModuleHandle Load(string path)
    {
        var module = new ModuleHandle(default(ModuleArgs));
        int err = (int)module.InvokeNative(1, path);
        if (err != 0)
            module.Error = NativeInterop.GetErrorMessage(err);
        return module;
    }

    public string Error;

    public string ProductName => GetStringValue(2, 0);
    public string ProductVersion => GetStringValue(3, 0);
    public string CompanyName => GetStringValue(4, 0);
    public string Id => GetStringValue(5, 0);
    public string Platform => GetStringValue(6, 0);
    public PluginCategory GetCategory() => (PluginCategory)(int)InvokeNative(7);
    public bool IsLegacyVst3 => InvokeNative(8) != System.IntPtr.Zero;
    public int MidiInputs => (int)InvokeNative(9);
    public int MidiOutputs => (int)InvokeNative(10);
    public bool HasAudioInputs => InvokeNative(11) != System.IntPtr.Zero;
    public bool HasAudioOutputs => InvokeNative(12) != System.IntPtr.Zero;
    public bool IsBridged => InvokeNative(13) != System.IntPtr.Zero;

    /// <summary>
    /// A shell's sub-plugins by id, with their names; null when the module holds a single plugin.
    /// </summary>
    public Dictionary<string, string> SubPlugins
    {
        get
        {
            var result = new Dictionary<string, string>();
            TextPairCallback callback = (id, name) => result[id] = name;
            InvokeNative(14, callback);
            System.GC.KeepAlive(callback);
            return result.Count == 0 ? null : result;
        }
    }

    /// <summary>
    /// Calls back once for each plugin the module file holds; a file that fails to load throws.
    /// </summary>
    public static void EnumerateShellPlugins(string path, PluginRecordCallback callback)
    {
        using (var module = Load(path))
        {
            if (module.Error != null)
                throw new System.InvalidOperationException(module.Error);
            module.InvokeNative(15, callback);
            System.GC.KeepAlive(callback);
        }
    }
}
