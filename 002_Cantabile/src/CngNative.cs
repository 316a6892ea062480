/*
 * Wraps the Windows CNG key-storage functions in ncrypt.dll so that callers can open a storage
 * provider, import a key from a blob, and encrypt with it. Provider and key handles come back as
 * safe-handle types that call NCryptFreeObject when released. Every native call returns a status
 * code, which callers pass to ThrowOnError.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class CngNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(IntPtr handle);

    /// <summary>
    /// Each byte array goes with an explicit size. The output array may be null with a size of
    /// zero, which asks only for the needed size in resultSize.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(
        SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] 
        byte[] input,
        int inputSize,
        IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] 
        byte[] output,
        int outputSize,
        out int resultSize,
        int flags);

    /// <summary>
    /// With IntPtr.Zero for importKey and parameterList, the blob is read as plain key material of
    /// the kind that blobType names. The new key handle belongs to the returned SafeKeyHandle.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint ImportKey(
        SafeProviderHandle provider,
        IntPtr importKey,
        string blobType,
        IntPtr parameterList,
        out SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] 
        byte[] data,
        int dataSize,
        uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint OpenStorageProvider(
        out SafeProviderHandle provider,
        string providerName,
         uint flags);

    /// <summary>
    /// A status of zero means success. Any other value raises an exception whose message is that
    /// status in decimal.
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
            throw new InvalidOperationException(status.ToString());
    }


    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be passed to FreeObject
        /// on release.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Release succeeds only when NCryptFreeObject returns a zero status.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// C# structs use sequential layout by default, so these fields marshal in the declared order.
    /// </summary>
    public struct KeyParameters
    {
        public uint Magic;
        public int BitLength;
        public int PublicExponentLength;
        public int ModulusLength;
        public int Prime1Length;
        public int Prime2Length;
    }
}
