using System.Runtime.InteropServices;

/// <summary>
/// A plugin module (a native library) loaded for probing; Unload frees the library.
/// </summary>
sealed class NativeModule
{
    readonly nint handle;

    public void Unload()
    {
        NativeLibrary.Free(handle);
    }
}
