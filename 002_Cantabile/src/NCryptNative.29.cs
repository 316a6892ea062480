/*
 * Declares Windows CNG key storage calls from ncrypt.dll and safe handle types for their provider
 * and key handles. A caller opens a storage provider, imports a key blob into it to get a key
 * handle, and then passes that handle to NCryptEncrypt. Each handle frees itself through
 * NCryptFreeObject when disposed or finalized, and ThrowIfError turns a nonzero status into an
 * exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order, so they must not be reordered.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CryptBuffer
    {
        public UInt32 Magic;
        public int BufferLength;
        public int Version;
        public int Flags;
        public int Offset;
        public int Reserved;
    }

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// pcbResult receives the number of bytes written into pbOutput.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] Byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] Byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle hProvider, string pszProviderName, uint dwFlags);


    /// <summary>
    /// Wrapper to throw an exception on failure return codes
    /// </summary>
    public static void ThrowIfError(uint ntStatus)
    {
        // Any nonzero status counts as failure; the message is the decimal value, so status 0x10
        // reads "16".
        if (ntStatus != 0)
        {
            uint error = ntStatus;
            throw new InvalidOperationException(error.ToString());
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        /// <summary>
        /// Only zero is invalid here, so a handle of -1 counts as live and is released.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // A nonzero status from NCryptFreeObject reports the release as failed to the runtime.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }
}
