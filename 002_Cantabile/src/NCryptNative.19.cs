/*
 * Declares Windows CNG calls from ncrypt.dll for opening a key storage provider, importing a key
 * blob into it and encrypting with the resulting key, plus handle types that free those objects. A
 * caller opens a provider, passes that provider handle to NCryptImportKey to get a key handle,
 * then passes the key handle to NCryptEncrypt. Each call returns a status that ThrowOnError turns
 * into an exception. Both handle classes release their object through NCryptFreeObject when they
 * are disposed or finalized.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(nint hObject);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeNCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptImportKey")]
    public static extern uint NCryptImportKey(
        SafeNCryptProviderHandle hProvider,
        IntPtr hImportKey, string blobType,
        nint parameterList,
        out SafeNCryptKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize,
        uint flags
        );

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptOpenStorageProvider")]

    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle hProvider, string providerName, uint flags);


    /// <summary>
    /// Any nonzero status throws with the status as its decimal text, so status 5 yields the
    /// message "5"; zero returns without effect.
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
        {
            uint code = status;
            throw new InvalidOperationException(code.ToString());
        }
    }

    [SecurityCritical]
    public sealed class SafeNCryptKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle()
            : base(true)
        {}

        /// <summary>
        /// Only zero counts as invalid here, so a handle value of -1 is treated as valid.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Release reports success only when NCryptFreeObject returns status zero.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle()
            : base(true)
        { }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }
    /// <summary>
    /// Six sequential 4-byte fields, so the header occupies 24 bytes.
    /// </summary>
    public struct KeyBlobHeader
    {
        public uint Magic;
        public int BitLength;
        public int PublicExponentSize;
        public int ModulusSize;
        public int Prime1Size;
        public int Prime2Size;
        
    }
}
