using System;

/// <summary>
/// Owns a native module and unloads it on release; releasing twice is harmless because the field is
/// nulled.
/// </summary>
sealed class SubscriptionHolder : IDisposable
{
    private NativeModule _module;
    private ModulePlatform _platform;
    private ModuleHandle _probe;

    public SubscriptionHolder()
    {
    }

    public void Release()
    {
        if (_module != null)
            _module.Unload();
        _module = null;
        _platform = default;
        _probe?.Dispose();
        _probe = null;
    }

    /// <summary>
    /// Loads a module file (a path may name a sub-plugin after "::") for probing; the module probed
    /// before it is released first.
    /// </summary>
    public ModuleHandle LoadVst3(string path)
    {
        Release();
        return _probe = ModuleHandle.Load(path);
    }

    public void Dispose()
    {
        Release();
    }
}
