/*
 * Declares entry points into the Windows CNG key storage library and wraps its provider and key
 * objects in safe handles. Callers open a storage provider, import a key blob through that
 * provider handle, then encrypt with the resulting key handle. Each native call returns a status
 * code, which CheckResult turns into an exception. Both handle types free their native object
 * through NCryptFreeObject when they are disposed or finalized.
 */
using System;
using System.Security;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

internal static class NCryptInterop {
    const uint ERROR_SUCCESS = 0;

    /// <summary>
    /// Any nonzero status throws, and the message is the code in decimal, so a status of 5 gives
    /// the message "5".
    /// </summary>
    public static void CheckResult(uint result) {
        if (result != ERROR_SUCCESS)
            throw new InvalidOperationException(result.ToString());
    }

    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SafeNCryptProviderHandle() : base(true) {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle value of -1 would still be passed to
        /// NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;
        /// <summary>
        /// The runtime is told the release succeeded only when the native free returns zero.
        /// </summary>
        protected override bool ReleaseHandle() => NCryptFreeObject(handle) == ERROR_SUCCESS;
    }

    [SecurityCritical]
    public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SafeNCryptKeyHandle() : base(true) {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;
        protected override bool ReleaseHandle() => NCryptFreeObject(handle) == ERROR_SUCCESS;
    }

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);
    /// <summary>
    /// The byte counts are passed separately from the arrays, so cbInput and cbOutput must not
    /// exceed the array lengths. pcbResult receives the number of bytes produced.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeNCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeNCryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeNCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);

    public struct CngKeyHeader {
        public uint Version;
        public int Flags;
        public int Length;
        public int Offset;
        public int Count;
        public int Reserved;
    }
}
