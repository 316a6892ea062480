/*
 * Declares Windows CNG key storage functions from ncrypt.dll so managed code can open a storage
 * provider, import a key blob into it and encrypt with that key. Provider and key handles come
 * back as SafeHandle subclasses that free themselves through NCryptFreeObject. ThrowOnError turns
 * the returned status codes into exceptions.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;
using Microsoft.Win32.SafeHandles;

#pragma warning disable
internal static class ncrypt
{
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle hProvider, string pszProviderName, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, string pszBlobType,
                                               IntPtr pParameterList, out SafeKeyHandle hKey,
                                              [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
                                               int cbData, uint dwFlags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey,
          [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
           int cbInput, IntPtr pPaddingInfo,
           [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// Zero means success; any other status is thrown with its numeric code as the message, written
    /// in decimal.
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
        {
            var s = status;
            throw new InvalidOperationException(s.ToString());
        }
    }


    /// <summary>
    /// Sequential layout keeps the fields in their declared order, so reordering them changes how
    /// the struct maps to native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StorageRecord
    {
        public uint Magic;
        public int BufferSize;
        public int BufferCount;
        public int DataOffset;
        public int DataLength;
        public int ResultCount;
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes the handle own the native object, so disposing or finalizing it calls
        /// ReleaseHandle.
        /// </summary>
        public SafeKeyHandle() : base(true)
        {
        }
        /// <summary>
        /// Only zero counts as invalid here, unlike the base class, which also rejects minus one.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() => ncrypt.NCryptFreeObject(handle) == 0;
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle() => ncrypt.NCryptFreeObject(handle) == 0;
    }
}
