/*
 * Wraps Windows CNG key-storage calls in ncrypt.dll to open a storage provider, import a key blob
 * into it, encrypt with the resulting key and free handles. Provider and key handles are
 * SafeHandle subclasses, so the runtime calls NCryptFreeObject when they are disposed or
 * finalized. The calls run in order: open the provider, pass its handle to the import, then use
 * the key handle to encrypt. Each call returns a status where zero means success, and ThrowOnError
 * turns any other value into an exception.
 */
using System;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;
using System.Xml.Serialization;
using System.Security;

#pragma warning disable CS0162
#pragma warning disable CS0219
#pragma warning disable CS0168
#pragma warning disable CS0169
#pragma warning disable CS0649
#pragma warning disable CS1570

internal static class NCryptNative {

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// The arrays are passed as raw pointers, so cbInput and cbOutput must not exceed their array
    /// lengths; pcbResult receives the byte count actually produced.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, Int32 cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, Int32 cbOutput, out Int32 pcbResult, int dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, Int32 cbData, uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    [StructLayout(LayoutKind.Sequential)]
    public struct CngBufferDescriptor {
        public UInt32 Version;
        public Int32 BufferCount;
        public Int32 BufferSize;
        public Int32 BufferType;
        public Int32 BufferOffset;
        public Int32 BufferLength;
    }

    [SecurityCritical]
    sealed public class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SafeProviderHandle() : base(true) {
        }

        /// <summary>
        /// Only IntPtr.Zero counts as invalid, so any other value, -1 included, is released.
        /// </summary>
        public override bool IsInvalid {
            get {
                return handle == IntPtr.Zero;
            }
        }

        override protected bool ReleaseHandle() {
            // Returning false when the status is nonzero tells the runtime the release failed.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    sealed public class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SafeKeyHandle() : base(true) {
        }

        public override bool IsInvalid {
            get {
                return handle == IntPtr.Zero;
            }
        }

        override protected bool ReleaseHandle() {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Status 5, for example, throws with the message "5", the status in decimal.
    /// </summary>
    public static void ThrowOnError(uint status) {
        if (status != 0) {
            uint code = status;
            throw new InvalidOperationException(code.ToString());
        }
    }
}
