/*
 * Static wrappers that each forward to a single NativeInterop CrashReporting call; only the init
 * call receives the handle.
 */
using System;

static class NativeBridge
{
    public static void ReleaseHandle(nint handle)
    {
        NativeInterop.CrashReporting_init(handle);
    }

    public static void InitializeAudio()
    {
        NativeInterop.CrashReporting_close();
    }

    public static void StopAudio()
    {
        NativeInterop.CrashReporting_throwNativeException();
    }
}
