/*
 * Declares Windows CNG key-storage calls in ncrypt.dll and safe handles that free their objects
 * through NCryptFreeObject. A provider handle from NCryptOpenStorageProvider is needed to import a
 * key blob, and the resulting key handle is then passed to NCryptEncrypt; each returned status can
 * be checked with ThrowIfError.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

internal static class NCrypt
{
    [System.Security.SecurityCritical]
    public sealed class NCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NCryptProviderHandle()
          : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        /// <summary>
        /// Reports success to the runtime only when NCryptFreeObject returns a zero status.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class NCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NCryptKeyHandle()
          : base(true)
        {
        }

        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Header of an RSA key blob; the counted byte fields give the lengths of the values that
    /// follow it in the buffer.
    /// </summary>
    public struct BCRYPT_RSAKEY_BLOB
    {
        public uint Magic;
        public int BitLength;
        public int cbPublicExp;
        public int cbModulus;
        public int cbPrime1;
        public int cbPrime2;
    }

    [DllImport("ncrypt.dll")]
    public static extern UInt32 NCryptFreeObject(IntPtr hObject);

    [DllImport("ncrypt.dll")]
    public static extern UInt32 NCryptEncrypt(NCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, Int32 cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, Int32 cbOutput, out Int32 pcbResult, Int32 dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern UInt32 NCryptImportKey(NCryptProviderHandle hProvider, IntPtr hImportKey, String pszBlobType, IntPtr pParameterList, out NCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, Int32 cbData, UInt32 dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern UInt32 NCryptOpenStorageProvider(out NCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);


    public static void ThrowIfError(uint status)
    {
        // Any nonzero status becomes the exception message in decimal, so status 0x10 gives "16".
        if (status != 0)
            throw new System.InvalidOperationException(status.ToString());
    }
}
