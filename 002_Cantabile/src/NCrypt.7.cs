/*
 * Declares bindings to the Windows CNG key storage library so a caller can open a storage
 * provider, import a key blob into it and encrypt with the resulting key. The provider handle from
 * OpenStorageProvider feeds ImportKey, and the key handle it returns feeds Encrypt. Both handle
 * types free themselves through FreeObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security;
using Microsoft.Win32.SafeHandles;
using Microsoft.Win32;

internal static class NCrypt
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint OpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(IntPtr hObject);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint ImportKey(
      SafeProviderHandle hProvider,
      IntPtr hImportKey,
      string pszBlobType,
      IntPtr pParameterList,
      out SafeKeyHandle phKey,
      [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
      int cbData,
      uint dwFlags);


    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(
      SafeKeyHandle hKey,
      [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
      int cbInput,
      IntPtr pPaddingInfo,
      [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
      int cbOutput,
      out int pcbResult,
      int dwFlags);

    /// <summary>
    /// Any nonzero status is treated as failure; the exception message is the status in decimal, so
    /// a status of 5 becomes "5".
    /// </summary>
    public static void ThrowIfFailed(uint status)
    {
        if (status != 0)
            throw new InvalidOperationException(status.ToString());
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so unlike the base class a handle of -1 would still be
        /// passed to FreeObject on release.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// A nonzero status from FreeObject makes this return false, reporting the release as
        /// failed.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCrypt.FreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Same zero-only rule as the key handle.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCrypt.FreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Fixed header of an RSA key blob; the size fields give byte counts of the values that follow
    /// the header in the blob.
    /// </summary>
    public struct RsaKeyBlob
    {
        public UInt32 Magic;
        public Int32 BitLength;
        public Int32 PublicExponentSize;
        public Int32 ModulusSize;
        public Int32 Prime1Size;
        public Int32 Prime2Size;
    }
}
