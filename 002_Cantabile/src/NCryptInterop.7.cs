/*
 * Declares P/Invoke bindings to ncrypt.dll for opening a storage provider, importing a key blob
 * into it and encrypting with that key, plus safe handle types that free provider and key objects
 * through NCryptFreeObject when released. A caller opens a provider handle, passes it to
 * NCryptImportKey to get a key handle, then passes that key to NCryptEncrypt. Each native call
 * returns a status code, which ThrowIfError turns into an exception when it is non-zero.
 */
#nullable enable

using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptInterop
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// Writes up to cbOutput bytes into pbOutput and reports the number actually written through
    /// pcbResult.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags
    );

    /// <summary>
    /// CharSet.Unicode marshals pszBlobType as UTF-16, and the new key arrives already wrapped in
    /// SafeKeyHandle, so it is freed even if a later step throws.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        NCryptInterop.SafeProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out NCryptInterop.SafeKeyHandle phKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
        int cbData,
        uint dwFlags
    );

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out NCryptInterop.SafeProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags
    );

    #region Open providers and keys

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle value of -1 is treated as valid and would
        /// be freed.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Reports success to the runtime only when NCryptFreeObject returns status 0.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptInterop.NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptInterop.NCryptFreeObject(handle) == 0;
        }
    }

    #endregion

    #region Helper methods

    public static void ThrowIfError(uint result)
    {
        if (result != 0)
        {
            // The message holds the raw status as a decimal number, so callers must map it back to
            // an NCrypt error themselves.
            throw new InvalidOperationException(result.ToString());
        }
    }

    #endregion
    
    /// <summary>
    /// Sequential layout keeps the six fields in declaration order, so native code reads them at
    /// matching offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CipherBufferInfo
    {
        public uint Type;
        public int Size;
        public int Offset;
        public int Length;
        public int Count;
        public int Flags;
    }
}
