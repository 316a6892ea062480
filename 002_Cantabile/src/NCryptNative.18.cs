/*
 * Declares the Windows CNG key storage calls in ncrypt.dll and handle types that own what they
 * return. A caller opens a storage provider, imports key material through that provider handle,
 * then encrypts with the returned key handle. Each call returns a status for ThrowIfError to
 * check.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System;

#pragma warning disable SYSLIB1054
internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", SetLastError = false)]
    public static extern uint NCryptFreeObject(IntPtr handle);

    /// <summary>
    /// The status comes back as the return value, so no last-error capture is needed; result
    /// receives the number of bytes produced.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt", SetLastError = false)]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle key, 
        [MarshalAs(UnmanagedType.LPArray)]
        byte[] input,
        int inputSize, 
        IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)]
        byte[] output, 
        int outputSize,
        out int result, 
        int flags);

    /// <summary>
    /// The new key arrives already wrapped in SafeKeyHandle, so it is freed even if a later step
    /// throws.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", SetLastError = false, CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", SetLastError = false, CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);

    public struct KeyBlobHeader
    {
        public uint Magic;
        public int Capacity;
        public int Offset;
        public int Length;
        public int Alignment;
        public int Count;
    }

    public static void ThrowIfError(uint status)
    {
        // Any nonzero status is treated as failure.
        if (status != (uint)0)
        {
            var code = status;
            // The message is the status in unsigned decimal, so codes with the high bit set read
            // as large positive numbers.
            throw new InvalidOperationException(code.ToString());
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }

        /// <summary>
        /// Only a zero handle counts as invalid here, replacing the base rule that also rejects
        /// minus one.
        /// </summary>
        public override bool IsInvalid => this.handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(this.handle) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid => this.handle == IntPtr.Zero;

        /// <summary>
        /// The provider is freed through the same call as keys, and release succeeds only on a zero
        /// status.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(this.handle) == 0;
        }
    }
}
#pragma warning restore SYSLIB1054
