/*
 * Declares the Windows CNG key storage calls in ncrypt.dll for opening a storage provider,
 * importing a key blob into it and encrypting bytes with that key. The provider and key handles
 * come back as safe handle types that free themselves through NCryptFreeObject when disposed or
 * finalized. Callers pass each returned status to CheckStatus, which turns any nonzero result into
 * an exception.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security;

internal static class NCryptNative
{
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyBufferDescriptor
    {
        public uint Version;
        public int DataSize;
        public int BufferType;
        public int Flags;
        public int Reserved;
        public int Padding;
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here; the override replaces the base check, which also
        /// rejects minus one.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        /// <summary>
        /// Reports success only when NCryptFreeObject returns status zero.
        /// </summary>
        protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
    }

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr obj);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] input,
        int inputSize,
        IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] output,
        int outputSize,
        out int resultSize,
        int flags
    );

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle provider,
        IntPtr importKey,
        string blobType,
        IntPtr parameterList,
        out SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data,
        int dataSize,
        uint flags
    );

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeProviderHandle provider,
        string providerName,
        uint flags
    );

    /// <summary>
    /// Zero is success; any other status throws with its decimal value as the message, so status 5
    /// gives "5".
    /// </summary>
    public static void CheckStatus(uint status)
    {
        if (status != 0)
        {
            throw new InvalidOperationException(status.ToString());
        }
    }
}
