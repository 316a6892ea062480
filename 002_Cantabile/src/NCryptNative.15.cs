/*
 * Wraps the ncrypt.dll calls needed to open a key storage provider, import a key blob into it and
 * encrypt with the resulting key. Provider and key handles are SafeHandle subclasses whose release
 * calls NCryptFreeObject, so disposing or finalizing them frees the native objects. Callers pass
 * each returned status to ThrowOnError.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class NCryptNative
{
    public struct BufferDescriptor
    {
        public uint Version;
        public int Offset;
        public int Length;
        public int BufferType;
        public int BufferCount;
        public int Reserved;
    }

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(IntPtr handle);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(NCryptNative.Flags key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputLength, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputLength, out int resultLength, int flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint ImportKey(NCryptNative.SafeProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out NCryptNative.Flags key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLength, uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint OpenStorageProvider(out NCryptNative.SafeProviderHandle provider, string providerName, uint flags);

    /// <summary>
    /// Zero is success; any other status becomes the decimal text of the exception message, so
    /// status 5 gives "5".
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0u)
        {
            uint code = status;
            throw new InvalidOperationException(code.ToString());
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(ownsHandle: true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid, so a handle of -1 would still be passed to FreeObject on
        /// release.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release succeeds only when NCryptFreeObject returns a zero status.
            return FreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Holds the key handle that ImportKey produces and Encrypt consumes.
    /// </summary>
    [SecurityCritical]
    public sealed class Flags : SafeHandleZeroOrMinusOneIsInvalid
    {
        public Flags() : base(ownsHandle: true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0;
        }
    }
}
