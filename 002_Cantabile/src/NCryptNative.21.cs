/*
 * Declares bindings to the Windows CNG functions in ncrypt.dll, with handle wrappers that free
 * their native objects through NCryptFreeObject. A caller opens a storage provider into a
 * SafeProviderHandle, imports key bytes through it into a SafeKeyHandle, then encrypts with that
 * key handle. Each native call returns a status that ThrowOnError turns into an exception when it
 * is nonzero.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;


internal static class NCryptNative
{
    /// <summary>
    /// Sequential layout keeps the six 4-byte fields in declared order, 24 bytes in all with no
    /// padding between them.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyBlobHeader
    {
        public uint Version;
        [MarshalAs(UnmanagedType.I4)] public int HeaderLength;

        [MarshalAs(UnmanagedType.I4)] public int KeyLength;
        [MarshalAs(UnmanagedType.I4)] public int DataLength;

        [MarshalAs(UnmanagedType.I4)] public int TagLength;
        [MarshalAs(UnmanagedType.I4)] public int Reserved;
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true) { }

        /// <summary>
        /// Only a zero handle counts as invalid here, so a handle value of -1 would still be passed
        /// to NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid { get { return this.handle == IntPtr.Zero; } }

        protected override bool ReleaseHandle()
        {
            // Tells the runtime the release succeeded only when the free call returns status zero.
            return NCryptFreeObject(this.handle) == 0;
        }
    }


    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true) { }

        public override bool IsInvalid { get { return this.handle == IntPtr.Zero; } }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(this.handle) == 0;
        }
    }



    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
            out SafeProviderHandle provider,
            string providerName,
            uint flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle provider,
        IntPtr importKey,
        string blobType,
        IntPtr parameterList,
        out SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data,
        int dataLength,
        uint flags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
            SafeKeyHandle key,
            [MarshalAs(UnmanagedType.LPArray)] byte[] input,
            int inputLength,
            IntPtr paddingInfo,
            [MarshalAs(UnmanagedType.LPArray)] byte[] output,
            int outputLength,
            out int resultLength,
            int flags);

    /// <summary>
    /// Zero means success; any other status throws, with the status written in decimal as the
    /// message.
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
            throw new InvalidOperationException(status.ToString());
    }

}
