using System;
using System.Security;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Provides unsafe wrappers for the NCrypt API
/// </summary>
internal static class NCrypt
{
    /// <summary>
    /// Encrypts a block of data with an ncrypt key
    /// </summary>
    /// <param name="key">The key to encrypt with</param>
    /// <param name="input">The data to encrypt</param>
    /// <param name="inputLength">Number of bytes in the input</param>
    /// <param name="paddingInfo">Pointer to the padding information</param>
    /// <param name="output">Buffer receiving the encrypted data</param>
    /// <param name="outputLength">Size of the output buffer</param>
    /// <param name="resultLength">Receives the number of bytes written</param>
    /// <param name="flags">Encryption flags</param>
    /// <returns>The ncrypt return code</returns>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
        NCryptKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] input,
        int inputLength,
        IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] output,
        int outputLength,
        out int resultLength,
        int flags
    );

    /// <summary>
    /// Converts ncrypt.dll return codes into .NET exceptions
    /// </summary>
    /// <param name="code">The ncrypt return code</param>
    public static void Validate(uint code)
    {
        // Every ncrypt call reports success as 0, so any other value is a failure; the message
        // carries only the decimal code.
        if (code != 0)
            throw new InvalidOperationException(code.ToString());
    }

    /// <summary>
    /// SafeHandle wrapping an ncrypt key handle
    /// </summary>
    [SecurityCritical]
    public sealed class NCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes the handle own the native object, so ReleaseHandle frees it.
        /// </summary>
        public NCryptKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            // Narrows the base rule so that only zero counts as invalid; a handle of -1 would
            // still be passed to NCryptFreeObject.
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Runs at most once, when the handle is disposed or finalized; returning false reports the
        /// release as failed instead of throwing.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// SafeHandle wrapping an ncrypt provider handle
    /// </summary>
    [SecurityCritical]
    public sealed class NCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NCryptProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Fields are sequential uints and ints with no padding, so the header can be laid out in front
    /// of the key material in an import blob.
    /// </summary>
    public struct RsaKeyBlobHeader
    {
        /// <summary>
        /// Tags the blob as public or private key data.
        /// </summary>
        public uint Magic;
        public int BitLength;
        public int PublicExponentLength;
        public int ModulusLength;
        public int Prime1Length;
        public int Prime2Length;
    }

    /// <summary>
    /// Opens an ncrypt key storage provider
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out NCryptProviderHandle provider,
        string providerName,
        uint flags);

    /// <summary>
    /// Imports an external key pair into ncrypt
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        NCryptProviderHandle provider,
        IntPtr importKey,
        string blobType,
        IntPtr parameterList,
        out NCryptKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data,
        int dataLength,
        uint flags);

    /// <summary>
    /// Releases both provider and key handles; only the SafeHandle classes above should call it, so
    /// a handle is never freed twice.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);
}
