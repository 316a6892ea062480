/*
 * Declares Windows CNG (ncrypt.dll) imports for opening a key storage provider, importing a key
 * blob and encrypting with the imported key, plus handle wrappers that free those objects. A
 * caller opens a provider, imports a key through its SafeProviderHandle, encrypts through the
 * returned SafeKeyHandle and passes each status to ThrowIfFailed. Disposing either handle releases
 * it through NCryptFreeObject.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security;

internal static class RSABridge
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// pPaddingInfo is a raw pointer and dwFlags a plain integer, so the caller picks the padding;
    /// pcbResult gives the number of bytes written to pbOutput.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, Int32 cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, Int32 cbOutput, out Int32 pcbResult, Int32 dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, String pszBlobType, IntPtr pParameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, Int32 cbData, uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, String pszProviderName, uint dwFlags);

    /// <summary>
    /// Zero means success for these imports; any other status becomes an exception whose message is
    /// that status as a decimal number.
    /// </summary>
    public static void ThrowIfFailed(uint status)
    {
        if (status != 0)
            throw new System.InvalidOperationException(((System.UInt32)status).ToString());
    }
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(ownsHandle: true)
        {
        }
        /// <summary>
        /// Only a zero handle counts as invalid here, so every other value is freed on release.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Release reports success only when NCryptFreeObject returns zero.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject((handle)) == 0;
        }
    }
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(ownsHandle: true)
        {
        }
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }
    /// <summary>
    /// Mirrors the header of a CNG RSA key blob: magic, key size in bits, then the byte lengths of
    /// the exponent, modulus and both primes that follow it.
    /// </summary>
    public struct RsaKeyBlob
    {
        public UInt32 Magic;
        public Int32 BitLength;
        public Int32 PublicExponentLength;
        public Int32 ModulusLength;
        public Int32 Prime1Length;
        public Int32 Prime2Length;
    }



}
