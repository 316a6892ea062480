/*
 * Declares calls into the Windows CNG key storage library (ncrypt.dll) to open a storage provider,
 * import a key blob and encrypt data. It also defines SafeHandle wrappers that free provider and
 * key handles through NCryptFreeObject. The signatures set the order of calls: a provider handle
 * is needed to import a key, and the returned key handle is needed to encrypt. Each returned
 * status can be checked with ThrowOnError.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

static class NativeCrypt
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(KeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(StorageProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out KeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out StorageProviderHandle phProvider, string pszProviderName, uint dwFlags);

    /// <summary>
    /// Any nonzero status becomes an exception whose message is the code in decimal; zero means
    /// success.
    /// </summary>
    public static void ThrowOnError(uint dwError)
    {
        if (dwError != 0)
            throw new InvalidOperationException(dwError.ToString());
    }

    [SecurityCritical]
    public sealed class StorageProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public StorageProviderHandle() : base(true) { }

        /// <summary>
        /// Only a zero handle counts as invalid, so any other value is later freed.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Reports success only when NCryptFreeObject returns a zero status.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public KeyHandle() : base(true) { }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    public struct KeyBlobHeader
    {
        public uint Magic;
        public int Size;
        public int TagLength;
        public int AadLength;
        public int DataLength;
        public int NonceLength;
    }
}
