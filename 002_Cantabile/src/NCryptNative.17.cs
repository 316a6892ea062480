/*
 * Declares ncrypt.dll entry points for opening a key storage provider, importing a key blob into
 * it and encrypting with the resulting key, plus handle types that free those objects when
 * disposed. The intended flow is to open a provider, pass its handle to NCryptImportKey to get a
 * key handle, then hand that key to NCryptEncrypt. Each call returns a uint status that
 * ThrowIfError can turn into an exception.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags);
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out SafeKeyHandle phKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
        int cbData,
        uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags);

    /// <summary>
    /// Any nonzero status throws, and the exception message carries only the code in decimal.
    /// </summary>
    public static void ThrowIfError(uint result)
    {
        if (result != 0)
            throw new InvalidOperationException(result.ToString());
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(ownsHandle: true)
        {
        }
        /// <summary>
        /// Overrides the base check so that only zero counts as invalid, which means a handle of -1
        /// would still be passed to NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release reports success only when NCryptFreeObject returns zero.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(ownsHandle: true)
        {
        }
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// As a struct with default sequential layout, its six 4-byte fields stay in declaration order.
    /// </summary>
    public struct BufferHeader
    {
        public uint Flags;
        public int ByteOffset;
        public int Length;
        public int Capacity;
        public int Size;
        public int Count;
    }
}
