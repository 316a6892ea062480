/*
 * Wraps the Windows CNG key-storage functions in ncrypt.dll so managed code can open a storage
 * provider, import a key through that provider and encrypt with the resulting key. The provider
 * and key handles are safe handles that free themselves through NCryptFreeObject, and ThrowOnError
 * turns non-zero status codes into exceptions.
 */
#nullable enable
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System;
internal static class NCryptInterop
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(KeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputLength, IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputLength, out int resultLength, int flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(ProviderHandle provider, IntPtr importKey,
        string blobType, IntPtr parameterList, out KeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLength, uint flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out ProviderHandle provider, string providerName,
        uint flags);

    /// <summary>
    /// Zero is success; any other status becomes an InvalidOperationException whose message is the
    /// status in decimal.
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
            throw new System.InvalidOperationException((status).ToString());
    }

    [SecurityCritical]
    public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ProviderHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid, so a handle value of -1 would still be freed.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Passing true to the base constructor makes the handle owned, so this runs on dispose or
        /// finalization.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptInterop.NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public KeyHandle()
            : base(true)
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

    /// <summary>
    /// The field order defines the marshaled layout, so reordering fields changes what native code
    /// reads.
    /// </summary>
    public struct PaddingInfo
    {
        public uint AlgorithmId;
        public int HashOffset;
        public int HashLength;
        public int SaltLength;
        public int SaltOffset;
        public int Flags;
    }
}
