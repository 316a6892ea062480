/*
 * Exposes Windows CNG key storage functions from ncrypt.dll to managed code. A provider handle
 * from NCryptOpenStorageProvider goes into NCryptImportKey, which gives back a key handle that
 * NCryptEncrypt then uses. Both handle wrappers free their native object through NCryptFreeObject.
 * Each import returns a status code, and ThrowIfFailed turns a nonzero status into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

static class CngNativeMethods
{
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true) { }

        public override bool IsInvalid => handle == IntPtr.Zero;

        /// <summary>
        /// Release counts as successful only when NCryptFreeObject returns status zero; any other
        /// status reports a failed release to the SafeHandle machinery.
        /// </summary>
        protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
    }
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true) { }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
    }
    public struct KeyBufferHeader
    {
        public uint HeaderVersion;
        public int BufferLength;
        public int BufferType;
        public int BufferFlags;
        public int BufferReserved;
        public int BufferOffset;
    }

    public static void ThrowIfFailed(uint status)
    {
        // Zero passes silently; any other status throws, with the status written in decimal as the
        // exception message.
        if (status != 0) throw new InvalidOperationException(status.ToString());
    }

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] input,
        int inputLength, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputLength, out int resultLength, int flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, string blobType, IntPtr parameterList,
        out SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLength, uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle hProvider, string providerName, uint flags);
}
