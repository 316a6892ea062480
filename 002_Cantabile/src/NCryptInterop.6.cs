/*
 * Declares bindings to the Windows CNG key storage functions in ncrypt.dll for opening a storage
 * provider, importing a key blob and encrypting with the imported key. The provider and key
 * handles are SafeHandle subclasses that free themselves through NCryptFreeObject when disposed or
 * finalized. Each call returns a status code, which ThrowOnError can turn into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptInterop
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(nint handle);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputLength, nint paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputLength, out int resultLength, int flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle provider, nint importKey, string blobType, nint parameterList, out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLength, uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);

    /// <summary>
    /// A zero status means success; any other value is thrown with the status number, in decimal,
    /// as the message.
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0u)
        {
            throw new InvalidOperationException(status.ToString());
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }

        /// <summary>
        /// Overrides the base check so that only zero counts as invalid; a handle value of -1 would
        /// still be released.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reports success only when NCryptFreeObject returns a zero status.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0u;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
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
            return NCryptFreeObject(handle) == 0u;
        }
    }

    /// <summary>
    /// Six 4-byte fields give a 24-byte header, laid out in declaration order.
    /// </summary>
    public struct KeyBlobHeader
    {
        public uint Version;
        public int HeaderSize;
        public int Flags;
        public int KeyLength;
        public int KeyType;
        public int Reserved;
    }
}
