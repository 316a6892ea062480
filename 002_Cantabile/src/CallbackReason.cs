/// <summary>
/// Why the native host calls its listener back (NativeHost.OnNativeCallback); with
/// RegisterCallback the data points at a NativeHost.CallbackRequest, with ReleaseHandle it is the
/// handle to release.
/// </summary>
internal enum CallbackReason
{
    ActivateRequested,
    Opened,
    TickRequested,
    Closed,
    RegisterCallback,
    ReleaseHandle,
}
