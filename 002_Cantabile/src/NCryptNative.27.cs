/*
 * Declares calls into the Windows CNG library ncrypt.dll to open a key storage provider, import a
 * key blob and encrypt with the key, plus SafeHandle wrappers that free those native objects. The
 * provider handle feeds NCryptImportKey, whose key handle feeds NCryptEncrypt, and ThrowOnError
 * turns each returned status into an exception.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class NCryptNative {
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);
    
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt([In] SafeKeyHandle hKey, [In][MarshalAs(UnmanagedType.LPArray)] byte[] input, [In] int inputSize, [In] IntPtr paddingInfo, [In][Out][MarshalAs(UnmanagedType.LPArray)] byte[] output, [In] int outputSize, [Out] out int result, [In] int flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey([In] SafeProviderHandle hProvider, [In] IntPtr hImportKey, [In] string blobType, [In] IntPtr parameterList, [Out] out SafeKeyHandle hKey, [In][Out][MarshalAs(UnmanagedType.LPArray)] byte[] data, [In] int dataSize, [In] uint flags);

    [DllImport("ncrypt.dll", CharSet=CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider([Out]out SafeProviderHandle hProvider, [In] string providerName, [In] uint flags);

    /// <summary>
    /// Any nonzero status throws, and the message holds only the status in decimal; for example,
    /// status 0x10 gives the message "16".
    /// </summary>
    public static void ThrowOnError(uint status) {
        if (status != 0) {
            var ec = status;
            throw new InvalidOperationException($"{ec}");
        }
    }
    
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SafeProviderHandle() : base( true ) {
        }

        /// <summary>
        /// Only a zero handle counts as invalid, so a handle of -1 is still passed to
        /// NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid {
            get { return handle == IntPtr.Zero; }
        }
        
        /// <summary>
        /// Reports success only when NCryptFreeObject returns status zero.
        /// </summary>
        protected override bool ReleaseHandle() {
            return NCryptFreeObject(handle) == 0;
        }
    }
    
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SafeKeyHandle() : base(true) {
        }

        public override bool IsInvalid {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle() {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Fields keep their declared order for native marshaling, and each field after Magic is
    /// marshaled as a 32-bit signed integer.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct BufferDescriptor {
        public uint Magic;
        [MarshalAs(UnmanagedType.I4)]
        public int Size;
        [MarshalAs(UnmanagedType.I4)]
        public int Type;
        [MarshalAs(UnmanagedType.I4)]
        public int Flags;
        [MarshalAs(UnmanagedType.I4)]
        public int Offset;
        [MarshalAs(UnmanagedType.I4)]
        public int Reserved;
    }
}
