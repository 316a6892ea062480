/*
 * Crash-capture header laid out sequentially with default packing. Inline fixed buffers of 512 and
 * 2048 bytes hold the exception and context records, so the struct has a constant size.
 */
using System.Runtime.InteropServices;

namespace Topten.GuiKit
{
    [StructLayout(LayoutKind.Sequential, Pack = 0)]
    unsafe struct CRASHCAPTURESHAREDHEADER
    {
        public uint ProcessId;
        public uint ThreadId;
        public fixed byte ExceptionRecordData[512];
        public fixed byte ContextRecordData[2048];
        public nint ExceptionPointers2;
        public bool UseExceptionPointers;
        public nint ExceptionAddress;
        public CrashDumpType CrashDumpType;
        public bool DebugCrashReporter;
        public int ReporterCommandLineOffset;
        public int ContextOffset;
    }
}
