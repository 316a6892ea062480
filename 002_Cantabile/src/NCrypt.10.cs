/*
 * Declares bindings into ncrypt.dll for opening a key storage provider, importing a key blob and
 * encrypting, plus safe-handle wrappers that release provider and key objects through
 * NCryptFreeObject. A provider handle is needed to import a key, and the resulting key handle is
 * what Encrypt takes. Each native call returns a status that ThrowIfFailed turns into an
 * exception.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security;

static class NCrypt
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint FreeObject(IntPtr handle);
	
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint Encrypt(
        KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputLength,
        IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputLength, out int resultLength,
        Int32 flags);
	
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptImportKey")]
    public static extern uint ImportKey(
        ProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList,
        out KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLength,
        uint flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptOpenStorageProvider")]
    public static extern uint OpenStorageProvider(out ProviderHandle provider, string providerName, uint flags);

    public static void ThrowIfFailed(uint status)
    {
        // Zero means success; any other status is thrown with its decimal value as the message, so
        // status 5 gives "5".
        if (status != 0)
        {
            var code = status;
            throw new InvalidOperationException(code.ToString());
        }
    }

    /// <summary>
    /// Sequential layout keeps the six fields in declaration order, so their byte offsets follow
    /// that order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RsaKeyBlobHeader
    {
        public uint Magic;
        public Int32 BitLength;
        public Int32 PublicExponentLength;
        public Int32 ModulusLength;
        public Int32 Prime1Length;
        public Int32 Prime2Length;
    }

    [SecurityCritical]
    public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ProviderHandle() : base(true) { }
        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 is still passed to FreeObject on
        /// release.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;
        protected override bool ReleaseHandle()
        {
            // Release reports success only when the native free call returns status 0.
            return FreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public KeyHandle() : base(true) { }
        public override bool IsInvalid => handle == IntPtr.Zero;
        protected override bool ReleaseHandle()
        {
            return FreeObject(handle) == 0;
        }
    }
}
