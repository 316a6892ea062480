/*
 * Declares P/Invoke bindings to the Windows CNG key storage functions in ncrypt.dll for opening a
 * provider, importing a key blob and encrypting with the key. A provider handle from
 * NCryptOpenStorageProvider is passed to NCryptImportKey, whose key handle then feeds
 * NCryptEncrypt. Both handle types free themselves through NCryptFreeObject, and ThrowOnError
 * turns nonzero status codes into exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class Native
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// The array is marshalled as a raw pointer, so cbOutput must not exceed pbOutput's length.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)]byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)]byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags
        );
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
       SafeProviderHandle hProvider,
       IntPtr hImportKey,
       string pszBlobType,
       IntPtr pParameterList,
       out SafeKeyHandle phKey,
       [MarshalAs(UnmanagedType.LPArray)]byte[] pbData,
       int cbData,
       uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags);


    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true) { }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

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
        public uint Flags;
        public int Length;
        public int Capacity;
        public int Offset;
        public int Alignment;
        public int Reserved;
    }

    /// <summary>
    /// A status of 0x10 produces the message "16", the code in decimal.
    /// </summary>
    public static void ThrowOnError(uint dwError)
    {
        if (dwError != 0)
        {
            throw new InvalidOperationException(dwError.ToString());
        }
    }
}
