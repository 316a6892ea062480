using System.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Principal;
using Topten.GuiKit.Interop;

namespace Topten.GuiKit
{
    /// <summary>
    /// Encapsulates the crash capture data structures
    /// and logic.
    /// </summary>
    public partial class CrashDump : IDisposable
    {
        /// <summary>
        /// Fixed size of the shared block: header, key/value data, reporter command line and
        /// context all fit in it. Repack keeps the last 512 bytes out of reach of the key/value
        /// writer.
        /// </summary>
        const int SharedMemSize = 8192;

        [DllImport("advapi32.dll", EntryPoint = "ConvertStringSecurityDescriptorToSecurityDescriptor", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ConvertStringSecurityDescriptorToSecurityDescriptor(string StringSecurityDescriptor, uint StringSDRevision, out nint SecurityDescriptor, out uint SecurityDescriptorSize);

        [DllImport("kernel32.dll", EntryPoint = "LocalFree", SetLastError = true)]
        private static extern nint LocalFree(nint hMem);

        /// <summary>
        /// Initializes a new <see cref="CrashDump"/>
        /// </summary>
        public CrashDump()
        {
            // Both names carry this process id, so the reporter can rebuild them from the
            // --faulting_pid argument alone.
            var sharedEventName = $"Local\\GuiKit_CrashInfo_{WinApi.GetCurrentProcessId()}";
            var crashEventName = $"Local\\GuiKit_CrashEvent_{WinApi.GetCurrentProcessId()}";

            string userSid;
            // The current user's SID goes into the security descriptor, so the mapping and the
            // event grant access only to this user.
            using (var identity = WindowsIdentity.GetCurrent())
            {
                userSid = identity.User.Value;
            }

            // "D:P" makes a protected DACL, so inherited entries are dropped. If conversion fails,
            // no mapping is created and _pShared stays zero, yet Repack below still writes through
            // it.
            if (WinApi.ConvertStringSecurityDescriptorToSecurityDescriptor(
                $"D:P(A;;GA;;;{userSid})",
                1,
                out nint sd,
                out _))
            {
                // The descriptor is needed only while the mapping and event are created; after
                // that it is released with LocalFree.
                try
                {
                    var saAttr = new WinApi.SECURITY_ATTRIBUTES()
                    {
                        nLength = Marshal.SizeOf(typeof(WinApi.SECURITY_ATTRIBUTES)),
                        lpSecurityDescriptor = sd,
                        bInheritHandle = 0,
                    };

                    // Create shared memory
                    _hShared = WinApi.CreateFileMapping(
                        WinApi.INVALID_HANDLE_VALUE,
                        ref saAttr,
                        WinApi.PAGE_READWRITE,
                        0,
                        SharedMemSize,
                        sharedEventName);

                    if (_hShared == IntPtr.Zero)
                    {
                        throw new InvalidOperationException("Failed to create file mapping");
                    }

                    // Map it into memory
                    _pShared = WinApi.MapViewOfFile(_hShared, WinApi.FILE_MAP_ALL_ACCESS, 0, 0, SharedMemSize);

                    // Prepare the header
                    unsafe
                    {
                        // ContextOffset and ReporterCommandLineOffset are set later by Repack, not
                        // here.
                        var pHeader = (CRASHCAPTURESHAREDHEADER*)_pShared;
                        pHeader->ProcessId = WinApi.GetCurrentProcessId();
                        pHeader->UseExceptionPointers = true;
                        pHeader->CrashDumpType = CrashDumpType.Normal;
                    }

                    // Create manual reset event (initially unsignalled)
                    _ = WinApi.CreateEvent(ref saAttr, true, false, crashEventName);
                }
                finally
                {
                    WinApi.LocalFree(sd);
                }
            }

            // Default some properties
            ReporterPath = Process.GetCurrentProcess().MainModule.FileName;
            // Writes the initial, empty key/value table and the command line, so the shared block
            // is valid even if nothing is ever set.
            Repack();
        }

        /// <summary>
        /// Disposes this <see cref="CrashDump"/>
        /// </summary>
        public void Dispose()
        {
            // Deletes the dump file on a best-effort basis; failures are swallowed so Dispose
            // always goes on to unmap the view.
            if (CrashDumpFile != null)
            {
                try { File.Delete(CrashDumpFile); }
                catch { /*ignored*/ }
                CrashDumpFile = null;
            }

            _ = WinApi.UnmapViewOfFile(_pShared);
            _ = WinApi.CloseHandle(_hShared);
        }

        /// <summary>
        /// Gets or sets the filename of a crash dump file
        /// </summary>
        public string CrashDumpFile { get; set; }

        /// <summary>
        /// Gets or sets the path name of the crash report executable.
        /// Only needed if you've changed the location of the executable from the default.
        /// </summary>
        /// <remarks>
        /// Defaults to the current process
        /// </remarks>
        public string ReporterPath 
        { 
            get => _reporterPath; 
            set
            {
                _reporterPath = value;
                // The command line is stored in shared memory, so every change that affects it
                // must rewrite the block.
                Repack();
            }
        }
        private string _reporterPath;

        /// <summary>
        /// Supplies additional arguments to pass to the crash reporter process.
        /// </summary>
        public string AdditionalReporterArgs
        {
            get => _additionalReporterArgs;
            set
            {
                _additionalReporterArgs = value;
                Repack();
            }
        }
        private string _additionalReporterArgs;

        /// <summary>
        /// Returns the arguments passed to the crash reporter process (including <see cref="AdditionalReporterArgs"/>
        /// </summary>
        public string ReporterArgs
        {
            // Example: pid 1234 with no extra arguments gives "--faulting_pid:1234 " with a
            // trailing space. GetFaultingPid parses this same prefix.
            get => $"--faulting_pid:{WinApi.GetCurrentProcessId()} {AdditionalReporterArgs ?? ""}";
        }

        // Key/Value pairs
        readonly Dictionary<string, object> _keyValuePairs = new();

        /// <summary>
        /// Set a data value to include in the crash report
        /// </summary>
        /// <param name="name">Data item name</param>
        /// <param name="value">Data item value</param>
        public void SetData(string name, object value)
        {
            _keyValuePairs[name] = value;
            // Every change rewrites the whole block, so the data is already in place when a crash
            // happens.
            Repack();
        }

        /// <summary>
        /// Returns a read-only view of the current data values that will be included in the
        /// crash report.
        /// </summary>
        public IReadOnlyDictionary<string, object> Data => _keyValuePairs;

        /// <summary>
        /// Trigger a client crash
        /// </summary>
        /// <param name="ex">The .NET exception being handled</param>
        public bool StartCapture(Exception ex)
        {
            return StartCapture(ex, IntPtr.Zero);
        }

        public void StartCapture(nint exceptionPointers)
        {
            StartCapture(null, exceptionPointers);
        }

        /// <summary>
        /// Gets the address of the shared memory for this <see cref="CrashDump"/>
        /// </summary>
        public nint SharedMemory => _pShared;

        /// <summary>
        /// Layout after the header: an int count, then the key/value pairs, then the UTF-16 command
        /// line ending in a zero, then the context. Offsets are counted from the start of the
        /// header. Overflowing the stream limit throws NotSupportedException.
        /// </summary>
        unsafe void Repack()
        {
            // Write the key/value pairs and command line
            var pHeader = (CRASHCAPTURESHAREDHEADER*)_pShared;

            using (var stream = new UnmanagedMemoryStream(
                (byte*)(pHeader + 1), 
                0, 
                SharedMemSize - Marshal.SizeOf<CRASHCAPTURESHAREDHEADER>()-512, 
                FileAccess.Write))
            {
                using (var bw = new BinaryWriter(stream, System.Text.Encoding.UTF8, true))
                {
                    // Write the number of key/value pairs
                    bw.Write(_keyValuePairs.Count);

                    // Write key/value pairs
                    foreach (var i in _keyValuePairs)
                    {
                        bw.Write(i.Key);
                        bw.WriteObject(i.Value);
                    }

                    // Work out the command line
                    var commandline = $"\"{ReporterPath}\" {ReporterArgs}";

                    // Write the command line
                    pHeader->ReporterCommandLineOffset = (int)(Marshal.SizeOf<CRASHCAPTURESHAREDHEADER>() + stream.Length);
                    bw.Write(System.Text.Encoding.Unicode.GetBytes(commandline));
                    // UTF-16 terminator, so the reporter can read the command line as a
                    // zero-terminated wide string.
                    bw.Write((ushort)0);
                }

                // The context follows the command line
                pHeader->ContextOffset = (int)(Marshal.SizeOf<CRASHCAPTURESHAREDHEADER>() + stream.Length);

                // Zero length context
                *(short*)((nint)pHeader + pHeader->ContextOffset) = 0;
            }
        }

        public unsafe bool StartCapture(Exception ex, nint exceptionPointers)
        {
            // Log exception details
            if (ex != null)
            {
                _keyValuePairs["ExceptionMessage"] = ex.Message;
                _keyValuePairs["ExceptionStackTrace"] = ex.StackTrace;
                // The exception text must be in shared memory before the reporter starts reading
                // it.
                Repack();
            }

            // Update shared header.
            var pHeader = (CRASHCAPTURESHAREDHEADER*)_pShared;
            // Zero means "use the exception currently being handled" from the runtime.
            pHeader->ExceptionPointers2 = exceptionPointers == 0 ? Marshal.GetExceptionPointers() : exceptionPointers;
            pHeader->UseExceptionPointers = true;
            pHeader->ThreadId = WinApi.GetCurrentThreadId();
            pHeader->ProcessId = WinApi.GetCurrentProcessId();

            if (DebugCrashReporter)
            {
                // Debug mode only shows the command so the reporter can be started by hand; the
                // process is still killed afterwards.
                MessageBox.Fatal("To launch crash reporter:\n\n"+ReporterPath + " " + ReporterArgs);
            }
            else
            {
                // Launch the crash capture prorcess
                if (Process.Start(ReporterPath, ReporterArgs) == null)
                {
                    return false;
                }

                // Wait for it to complete
                var hEvent = WinApi.OpenEvent(
                    WinApi.SYNCHRONIZE,
                    false,
                    $"Local\\GuiKit_CrashEvent_{pHeader->ProcessId}");
                // Waits with no timeout until the reporter signals the event. If the reporter
                // never signals, this process hangs here.
                _ = WinApi.WaitForSingleObject(hEvent, uint.MaxValue);
                _ = WinApi.CloseHandle(hEvent);
            }

            // Bye
            Process.GetCurrentProcess().Kill();
            return true;
        }

        public bool ContinueCapture()
        {
            if (!GetFaultingPid(out uint pid))
            {
                return false;
            }
            
            return FinishCapture(pid);
        }

        /// <summary>
        /// Runs in the reporter process. Only the first --faulting_pid argument counts; if its
        /// number does not parse, the method returns false.
        /// </summary>
        public static bool GetFaultingPid(out uint pid)
        {
            // Get the faulting PID from command line
            foreach (var arg in Environment.GetCommandLineArgs())
            {
                if (arg.StartsWith("--faulting_pid:", StringComparison.InvariantCultureIgnoreCase))
                {
                    return uint.TryParse(arg.Substring("--faulting_pid:".Length), out pid);
                }
            }

            pid = 0;
            return false;
        }


        private static string GetFaultingModule(IntPtr hProcess, IntPtr faultAddress)
        {
            // The first call only asks for the needed buffer size in bytes; the second call fills
            // the array.
            _ = WinApi.K32EnumProcessModules(hProcess, null, 0, out uint needed);

            var modules = new IntPtr[needed / IntPtr.Size];
            if (!WinApi.K32EnumProcessModules(hProcess, modules, needed, out needed))
            {
                return "Unknown";
            }

            foreach (var module in modules)
            {
                if (WinApi.GetModuleInformation(hProcess, module, out WinApi.MODULEINFO modInfo, Marshal.SizeOf(typeof(WinApi.MODULEINFO))))
                {
                    long baseAddr = modInfo.lpBaseOfDll.ToInt64();
                    long endAddr = baseAddr + modInfo.SizeOfImage;
                    long addr = faultAddress.ToInt64();

                    // The end address is exclusive. Example: base 0x1000 with size 0x500 covers
                    // 0x1000 through 0x14FF.
                    if (addr >= baseAddr && addr < endAddr)
                    {
                        var sb = new System.Text.StringBuilder(260);
                        _ = WinApi.GetModuleFileNameEx(hProcess, module, sb, (uint)sb.Capacity);
                        return Path.GetFileName(sb.ToString());
                    }
                }
            }

            // Returns null when no module contains the address, but "Unknown" when the module list
            // cannot be read.
            return null;
        }


        // **Shared Memory Access**
        IntPtr _hShared;
        IntPtr _pShared;
    }
}
