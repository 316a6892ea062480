using System;

/// <summary>
/// Owns a native module and unloads it on release; releasing twice is harmless because the field is
/// nulled.
/// </summary>
sealed class SubscriptionHolder : IDisposable
{
    private NativeModule _module;
    private ModulePlatform _platform;

    public SubscriptionHolder()
    {
    }

    public void Release()
    {
        if (_module != null)
            _module.Unload();
        _module = null;
        _platform = default;
    }

    public void Dispose()
    {
        Release();
    }
}
