/*
 * Declares Windows CNG key storage calls from ncrypt.dll and wraps the native handles they return.
 * A caller opens a storage provider, imports a key blob through it to get a key handle, and
 * encrypts with that key. Each call returns a status code, and ThrowOnError turns any nonzero
 * status into an exception. Both handle classes free their native object through NCryptFreeObject
 * once released.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class NCrypt
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
          : base(true)
        { }

        public override bool IsInvalid
        {
            get
            {
                // Only zero counts as invalid here, so a handle value of -1 is still released.
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            // Release succeeds only when the native free call reports a zero status.
            return NCryptFreeObject(this.handle) == 0;
        }
    }

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out SafeKeyHandle phKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
        int cbData,
        uint dwFlags);


    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
          : base(true)
        { }

        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(this.handle) == 0;
        }
    }

    /// <summary>
    /// The provider handle from this call is the one NCryptImportKey needs as its first argument.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags);

    public struct KeyBufferHeader
    {
        public uint Version;
        public int Size;
        public int Flags;
        public int Length;
        public int Offset;
        public int Count;
    }

    public static void ThrowOnError(uint hr)
    {
        if (hr != 0)
        {
            uint hrCopy = hr;
            // The message is the status in decimal, so 0x80090009 yields "2148073481".
            throw new InvalidOperationException(hrCopy.ToString());
        }
    }
}
