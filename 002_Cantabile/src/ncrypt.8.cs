/*
 * Declares bindings to the Windows CNG key storage functions in ncrypt.dll, used in order: open a
 * storage provider, import a key blob through that provider handle, then encrypt bytes with the
 * resulting key handle. Each native call returns a status code, which ThrowOnError turns into an
 * exception when it is nonzero. The returned provider and key are wrapped in safe handles that
 * free the native object through NCryptFreeObject once released.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class ncrypt
{
    /// <summary>
    /// Sequential layout keeps the six fields in declaration order, as a native struct expects.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CryptBufferHeader
    {
        public uint Version;
        public int Length;
        public int Capacity;
        public int Flags;
        public int Reserved;
        public int Offset;
    }

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(nint hObject);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, nint pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    /// <summary>
    /// CharSet.Unicode marshals the blob type and provider name as UTF-16 strings.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, nint hImportKey, string pszBlobType, nint pParameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    public static void ThrowOnError(uint result)
    {
        // Any nonzero status throws, with the decimal status as the message; status 0x10 gives
        // "16".
        if (result != 0)
            throw new InvalidOperationException(result.ToString());
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid, replacing the base check that also rejects -1.
        /// </summary>
        public override bool IsInvalid => handle == nint.Zero;

        protected override bool ReleaseHandle()
        {
            // Release reports success only when the native free returns status zero.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        public override bool IsInvalid => handle == nint.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }
}
