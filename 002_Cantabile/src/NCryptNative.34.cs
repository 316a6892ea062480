/*
 * Declares Windows CNG key storage calls from ncrypt.dll to open a storage provider, import a key
 * blob, encrypt, and free objects, with safe handle types that free their native object through
 * NCryptFreeObject when released. A provider handle from NCryptOpenStorageProvider is needed for
 * NCryptImportKey, whose key handle then goes to NCryptEncrypt.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// pcbResult receives the number of bytes the call reports for the output.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(NCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(NCryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out NCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out NCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);

    /// <summary>
    /// Turns a nonzero status into an exception whose message is the status in decimal; zero passes
    /// silently.
    /// </summary>
    public static void ThrowIfFailed(uint status)
    {
        if (status != 0)
        {
            throw new InvalidOperationException(status.ToString());
        }
    }

    [SecurityCritical]
    public sealed class NCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NCryptKeyHandle()
            : base(ownsHandle: true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release succeeds only when NCryptFreeObject returns status 0.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class NCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NCryptProviderHandle()
            : base(ownsHandle: true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Fields follow the CNG RSA key blob header order, with each length counted in bytes.
    /// </summary>
    public struct RsaKeyBlob
    {
        public uint Magic;

        public int BitLength;

        public int PublicExponentLength;

        public int ModulusLength;

        public int Prime1Length;

        public int Prime2Length;
    }
}
