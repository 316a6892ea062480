/*
 * Declares P/Invoke bindings to ncrypt.dll for opening a storage provider, importing a key blob
 * into it and encrypting with the resulting key. SafeHandle wrappers free the provider and key
 * handles through NCryptFreeObject. NCryptImportKey takes the provider handle and yields the key
 * handle that NCryptEncrypt consumes, and each returned status can go through ThrowOnError.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

static class NCryptInterop
{
    // use P/invoke to access the raw C functions
    [DllImport("ncrypt.dll", CharSet = CharSet.None, ExactSpelling = false)]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// Array lengths are passed separately as cbInput and cbOutput, so they must not exceed the
    /// actual arrays; pcbResult receives the byte count the call reports.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.None, ExactSpelling = false)]
    public static extern uint NCryptEncrypt(
        NCryptKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags);

    /// <summary>
    /// CharSet.Unicode marshals pszBlobType as a UTF-16 string.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, ExactSpelling = false)]
    public static extern uint NCryptImportKey(
        NCryptProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out NCryptKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
        int cbData,
        uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, ExactSpelling = false)]
    public static extern uint NCryptOpenStorageProvider(
        out NCryptProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags);

    /// <summary>
    /// Sequential layout keeps the declared field order, giving six 4-byte fields, 24 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyBlobHeader
    {
        public uint Magic;
        public int Flags;
        public int Size;
        public int Offset;
        public int Count;
        public int Reserved;
    }

    // SafeHandle class to close the hKey handle returned by the NCryptImportKey function
    [SecurityCritical]
    public sealed class NCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes the handle owned, so it is released on Dispose or finalization.
        /// </summary>
        public NCryptKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            // Only zero counts as invalid here, unlike the base class, which also rejects -1.
            get { return this.handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            // Release succeeds only when NCryptFreeObject returns zero.
            return NCryptFreeObject(this.handle) == 0;
        }
    }

    // SafeHandle class for closing the hProvider handle returned by the NCryptOpenStorageProvider function
    [SecurityCritical]
    public sealed class NCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public NCryptProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return this.handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(this.handle) == 0;
        }
    }

    // simple method for the NCrypt functions to handle return values
    public static void ThrowOnError(uint hr)
    {
        // Zero means success; any other status becomes the exception message as a decimal number.
        if (hr != 0)
            throw new InvalidOperationException(hr.ToString());
    }
}
