/*
 * Declares P/Invoke entry points into ncrypt.dll for opening a key storage provider, importing a
 * key blob into it and encrypting with the resulting key. Each extern returns a uint status code,
 * and ThrowOnError turns a nonzero code into an exception. The signatures chain: the provider
 * handle from NCryptOpenStorageProvider feeds NCryptImportKey, whose key handle feeds
 * NCryptEncrypt. Both handle types free their native object through NCryptFreeObject when
 * released.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

/// Wrappers for Cryptographic API NCrypt.

internal static class NCryptInterop
{
    /// <summary>
    /// Returns zero on success; both handle classes call it from ReleaseHandle.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider,
                                                        string? szProviderName, uint dwFlags);
    /// <summary>
    /// cbData gives how many bytes of pbData the call reads as the key blob.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey,
                                              string? pszBlobType,
                                              IntPtr pParameterList,
                                              out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData,
                                              uint dwFlags);
    /// <summary>
    /// pcbResult receives the number of bytes written into pbOutput.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
                                            int cbInput,
                                            IntPtr pPaddingInfo,
                                            [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult,
                                            int dwFlags);
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        #region Constructors

public SafeProviderHandle()
            : base(true)
        {
        }

        #endregion

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;
        protected override bool ReleaseHandle() => (NCryptFreeObject(handle) == 0);
    }
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;
        protected override bool ReleaseHandle() => (NCryptFreeObject(handle) == 0);
    }
    /// <summary>
    /// Sequential field order matters because it must match the native blob header it mirrors.
    /// </summary>
    public struct RsaKeyBlobHeader
    {
        public uint Magic;
        public int BitLength;
        public int PublicExponentSize;
        public int ModulusSize;
        public int Prime1Size;
        public int Prime2Size;
    }
    /// <summary>
    /// For example, a status of 5 raises InvalidOperationException with the message "5".
    /// </summary>
    public static void ThrowOnError(uint status)
    {          
        if (status != 0)
            throw new System.InvalidOperationException(status.ToString());
    }
}
