/*
 * Wraps Windows CNG key storage functions in ncrypt.dll. Opening a storage provider yields a
 * ProviderHandle, importing a key blob through it yields a KeyHandle, and Encrypt then uses that
 * key. Both handle types free their native object through NCryptFreeObject, and callers pass
 * returned status codes to CheckStatus.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(
        IntPtr handle
    );

    /// <summary>
    /// The lengths are passed apart from the arrays, so they must not exceed the array sizes;
    /// resultLength receives the byte count the call reports.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(
        KeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] input,
        int inputLength,
        IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] output,
        int outputLength,
        out int resultLength,
        int flags
    );

    /// <summary>
    /// CharSet.Unicode marshals blobType as a UTF-16 string.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint ImportKey(
        ProviderHandle provider,
        IntPtr importKey,
        String blobType,
        IntPtr parameterList,
        out KeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data,
        int dataLength,
        uint flags
    );

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint OpenStorageProvider(
        out ProviderHandle provider,
        String providerName,
        uint flags
    );

    /// <summary>
    /// Zero means success; any other status throws, with the decimal status as the message, so
    /// status 5 gives "5".
    /// </summary>
    public static void CheckStatus(uint status)
    {
        if (status != 0)
        {
            var code = status;
            throw new InvalidOperationException(("" + code));
        }
    }

    [SecurityCritical]
    public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ProviderHandle()
            : base(true) { }

        /// <summary>
        /// Only zero counts as invalid here, although the base class also rejects minus one.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        /// <summary>
        /// Release succeeds only when NCryptFreeObject returns zero.
        /// </summary>
        protected override bool ReleaseHandle() =>
            NCryptNative.FreeObject(handle) == 0;
    }

    [SecurityCritical]
    public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public KeyHandle()
            : base(true) { }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() =>
            NCryptNative.FreeObject(handle) == 0;
    }

    /// <summary>
    /// As a struct, its fields are laid out in declared order, so reordering them changes the
    /// binary header.
    /// </summary>
    public struct RsaKeyBlob
    {
        public uint Magic;
        public int BitLength;
        public int PublicExponentLength;
        public int ModulusLength;
        public int Prime1Length;
        public int Prime2Length;
    }
}
