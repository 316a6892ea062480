/*
 * Wraps Windows CNG key storage calls: a storage provider is opened, a key blob is imported
 * through it into a key handle, and that handle is used to encrypt byte buffers. Each native call
 * returns a status that ThrowIfFailed turns into an exception, and both handle classes free their
 * native object through NCryptFreeObject when released.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;

internal static class NCrypt
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr handle);
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);
    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);
    /// <summary>
    /// Any nonzero status is a failure, and the exception message is the status as a decimal
    /// number, so status 5 gives the message "5".
    /// </summary>
    public static void ThrowIfFailed(uint status)
    {
        if (status != 0)
            throw new System.InvalidOperationException(status.ToString());
    }
    
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        /// <summary>
        /// This overrides the base check so that only zero counts as invalid, which means a handle
        /// of -1 is treated as valid and freed on release.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            // Release reports success only when NCryptFreeObject returns zero.
            return NCrypt.NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCrypt.NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// C# structs lay out fields sequentially by default, so reordering these fields changes the
    /// marshalled header layout.
    /// </summary>
    public struct KeyBlob
    {
        public uint Magic;
        public int Length;
        public int Algorithm;
        public int Flags;
        public int Reserved;
        public int Version;
    }
}
