/*
 * Declares ncrypt.dll entry points and SafeHandle wrappers so native provider and key handles are
 * freed through NCryptFreeObject. A provider handle from NCryptOpenStorageProvider feeds
 * NCryptImportKey, whose key handle feeds NCryptEncrypt. Each call returns a status for
 * ThrowOnError.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Windows native API helpers for NCrypt.
/// </summary>
internal static class NCryptInterop
{
    // Pinvokes
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    /// <summary>
    /// Sequential layout keeps these six 4-byte fields in declared order, 24 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyBlobHeader
    {
        public uint Version;
        public int BufferCount;
        public int BufferType;
        public int Flags;
        public int DataLength;
        public int Reserved;
    }

    /// <summary>
    /// The imported key comes back as an owned SafeKeyHandle; cbData is passed separately from
    /// pbData.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// pcbResult receives the count of bytes NCryptEncrypt reports; pbOutput and cbOutput are sized
    /// by the caller.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    // Wrapper class for a provider handle
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true marks the handle as owned, so ReleaseHandle runs on dispose or
        /// finalization.
        /// </summary>
        public SafeProviderHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            // Release counts as successful only when NCryptFreeObject returns status 0.
            return NCryptFreeObject(this.handle) == 0;
        }

        public override bool IsInvalid
        {
            get
            {
                // Only a zero handle counts as invalid; any other value is released.
                return this.handle == IntPtr.Zero;
            }
        }
    }

    // Wrapper class for a key handle
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Same owned-handle pattern as SafeProviderHandle, applied to imported keys.
        /// </summary>
        public SafeKeyHandle()
            : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(this.handle) == 0;
        }

        public override bool IsInvalid
        {
            get
            {
                return this.handle == IntPtr.Zero;
            }
        }
    }

    // Helper for error handling
    public static void ThrowOnError(uint status)
    {
        // Zero means success; any other status throws, with the status in decimal as the message.
        if (status != 0)
            throw new InvalidOperationException(status.ToString());
    }
}
