/*
 * Dump size recorded in the crash header; Normal is the default.
 */
namespace Topten.GuiKit
{
    public enum CrashDumpType
    {
        Normal,
        Full,
    }
}
