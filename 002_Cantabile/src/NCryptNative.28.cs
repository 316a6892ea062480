/*
 * Declares P/Invoke entry points into the Windows CNG key storage library (ncrypt.dll) for opening
 * a storage provider, importing a key blob into it, encrypting with the imported key and freeing
 * the resulting objects. The provider handle from OpenStorageProvider feeds ImportKey, whose key
 * handle feeds Encrypt. Each call returns a status code that callers pass to ThrowOnError. The
 * handle classes free their object through FreeObject when disposed or finalized.
 */
using System;

internal static class NCryptNative
{
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", SetLastError = false)]
    public static extern uint FreeObject(IntPtr hObject);

    /// <summary>
    /// The sizes are byte counts that the caller supplies alongside each array. resultSize receives
    /// the number of bytes the call reports.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt", SetLastError = false)]
    public static extern uint Encrypt(NCryptNative.SafeKeyHandle hKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", SetLastError = false, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint ImportKey(NCryptNative.SafeProviderHandle hProvider, IntPtr hImportKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string blobType, IntPtr parameterList, out NCryptNative.SafeKeyHandle hKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", SetLastError = false, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint OpenStorageProvider(out NCryptNative.SafeProviderHandle hProvider, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string providerName, uint flags);

    /// <summary>
    /// Only status 0 counts as success. Any other value becomes an InvalidOperationException whose
    /// message is the status in decimal, so status 5 gives the message "5".
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        switch (status)
        {
            case 0:
                break;

            default:
                throw new InvalidOperationException(status.ToString());
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true) { }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1, which the base class would reject,
        /// is treated as valid and passed to FreeObject.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reports success only when NCryptFreeObject returns status 0.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true) { }

        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Describes the fixed header of an RSA key blob: a magic value, the key size in bits, and the
    /// byte lengths of the exponent, modulus and two primes that follow it in the blob.
    /// </summary>
    public struct RsaKeyBlob
    {
        public uint Magic;
        public int BitLength;
        public int PublicExponentSize;
        public int ModulusSize;
        public int Prime1Size;
        public int Prime2Size;
    }
}
