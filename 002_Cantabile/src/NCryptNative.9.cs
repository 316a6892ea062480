/*
 * Declares bindings to the Windows CNG key storage functions in ncrypt.dll for opening a storage
 * provider, importing a key from a blob, and encrypting with that key. Provider and key handles
 * come back as safe handles that free themselves through NCryptFreeObject. A provider handle must
 * be opened before ImportKey can use it, and the key handle it yields feeds Encrypt.
 */
#nullable enable

using System;
using System.Runtime.InteropServices;
using System.Security;
using CantabilePackage;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    /// <summary>
    /// Sequential layout keeps the six fields in declared order, giving a 24-byte header whose
    /// length fields size the key bytes that follow it in an RSA key blob.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RsaKeyBlob
    {
        public uint Magic;
        public int BitLength;
        public int PublicExponentLength;
        public int ModulusLength;
        public int Prime1Length;
        public int Prime2Length;
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid, narrowing the base check that also rejects -1.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release succeeds only when NCryptFreeObject returns a zero status.
            return FreeObject(handle) == 0;
        }
    }


    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0;
        }
    }


    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint OpenStorageProvider(
        out SafeProviderHandle provider,
        string providerName,
        uint flags
    );

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint ImportKey(
        SafeProviderHandle provider,
        nint importKey,
        string blobType,
        nint parameterList,
        out SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data,
        int dataLength,
        uint flags
    );

    /// <summary>
    /// The output buffer and its length are supplied by the caller, and resultLength reports how
    /// many bytes were written.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(
        SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] input,
        int inputLength,
        nint paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] output,
        int outputLength,
        out int resultLength,
        int flags
    );

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(nint handle);

    /// <summary>
    /// Zero means success; any other status throws, with the status in decimal as the message.
    /// </summary>
    public static void CheckStatus(uint status)
    {
        if (status != 0)
        {
            uint code = status;
            throw new InvalidOperationException(code.ToString());
        }
    }
}
