/*
 * Declares bindings into the Windows CNG key storage library (ncrypt.dll) for opening a storage
 * provider, importing a key from a byte blob and encrypting with that key. The handle returned by
 * NCryptOpenStorageProvider is passed to NCryptImportKey, whose key handle is then passed to
 * NCryptEncrypt. Each call returns a status code that ThrowOnError turns into an exception when it
 * is nonzero. The safe handle classes free their native objects through NCryptFreeObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    /// <summary>
    /// The sizes are passed separately from the arrays, so they must not exceed the arrays'
    /// lengths; result receives the byte count reported by the native call.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] input,
        int inputSize,
        IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] output,
        int outputSize,
        out int result,
        int flags
        );


    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeStorageProviderHandle provider,
        IntPtr importKey,
        [MarshalAs(UnmanagedType.LPWStr)]
        string blobType,
        IntPtr parameterList,
        out SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data,
        int dataSize,
        uint flags
        );

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeStorageProviderHandle provider, [MarshalAs(UnmanagedType.LPWStr)] string providerName, uint flags);


    /// <summary>
    /// Any nonzero status is a failure, and the exception message holds only the status as a
    /// decimal number.
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
        {
            throw new System.InvalidOperationException(status.ToString());
        }
    }


    [SecurityCritical]
    public sealed class SafeStorageProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeStorageProviderHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, whereas the base class would also reject minus one.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reports success only when NCryptFreeObject returns zero.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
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
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// A struct's default sequential layout keeps these six 32-bit fields in declared order when
    /// marshaled.
    /// </summary>
    public struct KeyBlobHeader
    {
        public uint Size;
        public int Algorithm;
        public int KeyLength;
        public int Flags;
        public int Reserved;
        public int Magic;
    }
}
