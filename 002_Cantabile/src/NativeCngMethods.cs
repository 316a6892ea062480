/*
 * Declares Windows CNG (ncrypt.dll) entry points for opening a key storage provider, importing a
 * key blob into it and encrypting with the resulting key. A provider handle from
 * NCryptOpenStorageProvider is passed to NCryptImportKey, whose key handle then feeds
 * NCryptEncrypt. Both handle types free their native object through NCryptFreeObject when
 * released. Each call returns a status code meant for ThrowIfError.
 */
using System;
using System.Runtime.InteropServices;

using Microsoft.Win32.SafeHandles;

internal static class NativeCngMethods
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] input,
        int inputSize,
        IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] output,
        int outputSize,
        out int resultSize,
        int flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle provider,
        IntPtr importKey,
        string blobType,
        IntPtr parameterList,
        out SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data,
        int dataSize,
        uint flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeProviderHandle provider,
        string providerName,
        uint flags);

    /// <summary>
    /// Any nonzero status becomes an InvalidOperationException whose message is the code in
    /// decimal; zero means success and returns silently.
    /// </summary>
    public static void ThrowIfError(uint result)
    {
        if (result != 0)
        {
            throw new System.InvalidOperationException(result.ToString());
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only a zero handle counts as invalid here, overriding the base rule that also rejects
        /// minus one.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == System.IntPtr.Zero; }
        }

        /// <summary>
        /// Release succeeds only when NCryptFreeObject reports status zero.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == System.IntPtr.Zero; }
        }

        /// <summary>
        /// Same zero-only validity and release rule as the key handle.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    public struct KeyBufferHeader
    {
        public uint Magic;

        public int Size;

        public int Type;

        public int Flags;

        public int Capacity;

        public int Offset;
    }
}
