using System.Runtime.InteropServices;

/// <summary>
/// What the engine reports of a loaded VST2 plugin (Vst2Plugin_GetPluginInfo): its category, vendor
/// and product names.
/// </summary>
public struct PluginInfo
{
    public PluginCategory Category;
    [MarshalAs(UnmanagedType.LPUTF8Str)]
    public string Vendor;
    [MarshalAs(UnmanagedType.LPUTF8Str)]
    public string Product;
}
