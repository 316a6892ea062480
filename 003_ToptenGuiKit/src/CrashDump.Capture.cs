using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// The crash reporter's side of a capture: it reads what the faulting process left in shared
    /// memory, writes its minidump and lets it go
    /// </summary>
    public partial class CrashDump
    {
        /// <summary>
        /// When set, a crash shows how to start the reporter instead of starting it
        /// </summary>
        public unsafe bool DebugCrashReporter
        {
            // Reads the header in place, so the shared view must already be mapped.
            get => ((CRASHCAPTURESHAREDHEADER*)_pShared)->DebugCrashReporter;
            set => ((CRASHCAPTURESHAREDHEADER*)_pShared)->DebugCrashReporter = value;
        }

        /// <summary>
        /// Runs in the reporter process: reads the faulting process's data, writes its minidump
        /// (to <see cref="CrashDumpFile"/>) and signals it to end
        /// </summary>
        /// <returns>False if the faulting process's data can't be had</returns>
        public unsafe bool FinishCapture(uint pid)
        {
            // The mapping and event names carry the faulting process's id and must match the names
            // that process created.
            var hShared = OpenFileMapping(WinApi.FILE_MAP_ALL_ACCESS, false, $"Local\\GuiKit_CrashInfo_{pid}");
            if (hShared == IntPtr.Zero)
                return false;

            // The try starts before the null check, so the mapping handle is closed even when the
            // view can't be mapped.
            var pShared = WinApi.MapViewOfFile(hShared, WinApi.FILE_MAP_ALL_ACCESS, 0, 0, SharedMemSize);
            try
            {
                if (pShared == IntPtr.Zero)
                    return false;

                var pHeader = (CRASHCAPTURESHAREDHEADER*)pShared;

                // The key/value pairs the faulting process set
                using (var stream = new UnmanagedMemoryStream((byte*)(pHeader + 1), SharedMemSize - Marshal.SizeOf<CRASHCAPTURESHAREDHEADER>() - 512))
                using (var br = new BinaryReader(stream, System.Text.Encoding.UTF8))
                {
                    int count = br.ReadInt32();
                    for (int i = 0; i < count; i++)
                    {
                        var key = br.ReadString();
                        _keyValuePairs[key] = br.ReadObject();
                    }
                }

                // Returning here skips setting the crash event below.
                var hProcess = OpenProcess(PROCESS_ALL_ACCESS, false, pid);
                if (hProcess == IntPtr.Zero)
                    return false;
                try
                {
                    if (pHeader->ExceptionAddress != IntPtr.Zero)
                    {
                        // Added only when an exception address was given and a module was found.
                        // It replaces any "Module" value the faulting process set.
                        var module = GetFaultingModule(hProcess, pHeader->ExceptionAddress);
                        if (module != null)
                            _keyValuePairs["Module"] = module;
                    }

                    // Write the minidump, with the exception if the faulting process gave one
                    var file = Path.Combine(Path.GetTempPath(), $"crash_{pid}_{DateTime.Now:yyyyMMdd_HHmmss}.dmp");
                    using (var fs = new FileStream(file, FileMode.Create, FileAccess.ReadWrite))
                    {
                        // Any type other than Full writes a normal dump.
                        var type = pHeader->CrashDumpType == CrashDumpType.Full ? MiniDumpWithFullMemory : MiniDumpNormal;
                        bool ok;
                        // ClientPointers is true because the exception pointers are addresses in
                        // the faulting process, not in this one.
                        if (pHeader->UseExceptionPointers && pHeader->ExceptionPointers2 != IntPtr.Zero)
                        {
                            var info = new MINIDUMP_EXCEPTION_INFORMATION()
                            {
                                ThreadId = pHeader->ThreadId,
                                ExceptionPointers = pHeader->ExceptionPointers2,
                                ClientPointers = true,
                            };
                            ok = MiniDumpWriteDump(hProcess, pid, fs.SafeFileHandle.DangerousGetHandle(), type, ref info, IntPtr.Zero, IntPtr.Zero);
                        }
                        else
                        {
                            ok = MiniDumpWriteDump(hProcess, pid, fs.SafeFileHandle.DangerousGetHandle(), type, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                        }

                        if (ok)
                            CrashDumpFile = file;
                    }
                    // Runs after the using block, so the file handle is closed before deletion.
                    if (CrashDumpFile == null)
                        File.Delete(file);
                }
                finally
                {
                    WinApi.CloseHandle(hProcess);
                }

                // Let the faulting process end
                var hEvent = WinApi.OpenEvent(EVENT_MODIFY_STATE, false, $"Local\\GuiKit_CrashEvent_{pid}");
                if (hEvent != IntPtr.Zero)
                {
                    WinApi.SetEvent(hEvent);
                    WinApi.CloseHandle(hEvent);
                }

                // True even if no dump was written or the event could not be opened.
                return true;
            }
            finally
            {
                if (pShared != IntPtr.Zero)
                    WinApi.UnmapViewOfFile(pShared);
                WinApi.CloseHandle(hShared);
            }
        }

        const uint PROCESS_ALL_ACCESS = 0x001FFFFF;
        const uint EVENT_MODIFY_STATE = 0x0002;
        const int MiniDumpNormal = 0x00000000;
        const int MiniDumpWithFullMemory = 0x00000002;

        /// <summary>
        /// Pack 4 and the 4-byte BOOL give the layout dbghelp expects for this structure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        struct MINIDUMP_EXCEPTION_INFORMATION
        {
            public uint ThreadId;
            public IntPtr ExceptionPointers;
            [MarshalAs(UnmanagedType.Bool)]
            public bool ClientPointers;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern IntPtr OpenFileMapping(uint dwDesiredAccess, bool bInheritHandle, string lpName);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern IntPtr OpenProcess(uint dwDesiredAccess, bool bInheritHandle, uint dwProcessId);

        [DllImport("dbghelp.dll", SetLastError = true)]
        static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, IntPtr hFile, int dumpType, ref MINIDUMP_EXCEPTION_INFORMATION exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);

        [DllImport("dbghelp.dll", SetLastError = true)]
        static extern bool MiniDumpWriteDump(IntPtr hProcess, uint processId, IntPtr hFile, int dumpType, IntPtr exceptionParam, IntPtr userStreamParam, IntPtr callbackParam);
    }

    /// <summary>
    /// The values kept in the crash capture's shared memory, each written with a tag of its type
    /// </summary>
    static class CrashDataExtensions
    {
        /// <summary>
        /// These byte values are shared by both processes. Reordering or inserting entries changes
        /// the stored format.
        /// </summary>
        enum Tag : byte
        {
            Null,
            String,
            Int,
            Long,
            Double,
            Bool,
        }

        /// <summary>
        /// Writes a value: null, strings, numbers and booleans as themselves, anything else as its text
        /// </summary>
        public static void WriteObject(this BinaryWriter bw, object value)
        {
            switch (value)
            {
                case null: bw.Write((byte)Tag.Null); break;
                case int i: bw.Write((byte)Tag.Int); bw.Write(i); break;
                case long l: bw.Write((byte)Tag.Long); bw.Write(l); break;
                case double d: bw.Write((byte)Tag.Double); bw.Write(d); break;
                case bool b: bw.Write((byte)Tag.Bool); bw.Write(b); break;
                // Other types, float included, come back as strings. For example, 1.5f reads back
                // as "1.5".
                default: bw.Write((byte)Tag.String); bw.Write(value.ToString()); break;
            }
        }

        public static object ReadObject(this BinaryReader br)
        {
            switch ((Tag)br.ReadByte())
            {
                case Tag.Null: return null;
                case Tag.Int: return br.ReadInt32();
                case Tag.Long: return br.ReadInt64();
                case Tag.Double: return br.ReadDouble();
                case Tag.Bool: return br.ReadBoolean();
                case Tag.String: return br.ReadString();
                // Not caught in FinishCapture. The shared view is still released by its finally.
                default: throw new InvalidDataException("Unknown crash data tag");
            }
        }
    }
}
