/*
 * Declares Windows CNG key storage calls from ncrypt.dll and safe handles for their results. A
 * caller opens a storage provider into a ProviderHandle, imports a key blob through it into a
 * KeyHandle, then encrypts with that key. Each call returns a status that ThrowOnError turns into
 * an exception, and both handle types free their native object through NCryptFreeObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// Sequential layout keeps the six 4-byte fields in declaration order with no padding, 24 bytes
    /// in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RsaKeyBlobHeader
    {
        public uint Magic;
        public int BitLength;
        public int PublicExponentLength;
        public int ModulusLength;
        public int Prime1Length;
        public int Prime2Length;
    }

    /// <summary>
    /// pcbResult receives the number of bytes written to pbOutput, and cbOutput must not exceed
    /// pbOutput's length.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        KeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        ProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out KeyHandle phKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
        int cbData,
        uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out ProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags);

    [SecurityCritical]
    public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true marks the handle as owned, so ReleaseHandle runs when it is closed or
        /// finalized.
        /// </summary>
        public KeyHandle()
            : base(true) { }

        public override bool IsInvalid
        {
            // Only zero counts as invalid here, so a handle value of -1 would still be released.
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            // Release reports success only when the native call returns status 0.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public ProviderHandle()
            : base(true) { }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    public static void ThrowOnError(uint status)
    {
        // Zero means success; any other status, for example 5, throws with the message "5".
        if (status != 0)
        {
            var code = status;
            throw new InvalidOperationException(code.ToString());
        }
    }
}
