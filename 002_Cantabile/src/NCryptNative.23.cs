/*
 * Wraps the Windows CNG key storage functions in ncrypt.dll so that managed code can open a
 * storage provider, import a key blob through that provider and encrypt with the resulting key.
 * The provider and key handles are safe handles that free themselves through NCryptFreeObject.
 * Each call returns a status code, which ThrowIfFailed turns into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative {
    /// <summary>
    /// Unicode marshals the blob type name as a UTF-16 string.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    public static void ThrowIfFailed(uint a) {
        if (a != 0) {
            // The exception message is the status code in decimal, for example 5 becomes "5".
            throw new System.InvalidOperationException(a.ToString());
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes the handle owned, so disposal or finalization calls ReleaseHandle.
        /// </summary>
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid => (handle == IntPtr.Zero);

        protected override bool ReleaseHandle() {
            // A release counts as successful only when NCryptFreeObject returns a zero status.
            return (NCryptFreeObject(handle) == 0);
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        public override bool IsInvalid => (handle == IntPtr.Zero);

        protected override bool ReleaseHandle() {
            return (NCryptFreeObject(handle) == 0);
        }
    }

    public struct KeyBlobHeader {
        public uint Flags;
        public int Size;
        public int Offset;
        public int Length;
        public int Reserved;
        public int Count;
    }
}
