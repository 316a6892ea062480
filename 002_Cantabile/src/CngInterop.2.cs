/*
 * Declares P/Invoke bindings to the Windows CNG key storage functions in ncrypt.dll for opening a
 * storage provider, importing a key blob through it and encrypting with the resulting key. Two
 * SafeHandle subclasses own the provider and key handles and free them through NCryptFreeObject.
 * Each native call returns a status code that ThrowOnError can check.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

using Microsoft.Win32.SafeHandles;

internal static class CngInterop
{
    public struct CngBufferDescriptor
    {
        public uint Magic;
        public Int32 Size;
        public Int32 Flags;
        public Int32 Offset;
        public Int32 Count;
        public Int32 Length;
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid, unlike the base class, which also rejects -1, so a -1
        /// handle would still be released.
        /// </summary>
        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        protected override Boolean ReleaseHandle()
        {
            // Release succeeds only when NCryptFreeObject returns status zero.
            return CngInterop.NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        protected override Boolean ReleaseHandle()
        {
            return CngInterop.NCryptFreeObject(handle) == 0;
        }
    }

    [DllImport("ncrypt.dll")]
    public static extern UInt32 NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// The byte arrays are passed as pointers to their data, and resultSize receives the number of
    /// bytes produced.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern UInt32
        NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)]Byte[] input, Int32 inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)]Byte[] output, Int32 outputSize, out Int32 resultSize, Int32 flags);


    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern UInt32
        NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)]String blobType, IntPtr parameterList, out SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)]Byte[] data, Int32 dataSize, UInt32 flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern UInt32 NCryptOpenStorageProvider(out SafeProviderHandle hProvider, String providerName, UInt32 flags);

    /// <summary>
    /// Any nonzero status throws, with its decimal value as the message.
    /// </summary>
    public static void ThrowOnError(UInt32 status)
    {
        if (status != 0)
            throw new InvalidOperationException(status.ToString());
    }
}
