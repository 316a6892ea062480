/*
 * Wraps Windows CNG key storage calls from ncrypt.dll so a caller can open a storage provider,
 * import a key blob into it and encrypt with the resulting key. Provider and key handles come back
 * as safe handle types that free their native object through NCryptFreeObject when released. A
 * provider handle has to exist before NCryptImportKey can produce a key handle, which
 * NCryptEncrypt then takes. Numeric status results are turned into exceptions by ThrowIfFailed.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class NCryptInterop
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order when the struct is marshalled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyHeader
    {
        public uint Version;
        public int Length;
        public int Flags;
        public int Offset;
        public int Size;
        public int Capacity;
    }

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            // This override counts only zero as invalid, so a handle of -1 is treated as live and
            // will be freed.
            get { return handle == IntPtr.Zero; }
        }

        override protected bool ReleaseHandle()
        {
            // Release reports success only when NCryptFreeObject returns status 0.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        override protected bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    public static void ThrowIfFailed(uint status)
    {
        // Any nonzero status throws, and the message carries the code as decimal text.
        if (status != 0)
        {
            throw new InvalidOperationException(status.ToString());
        }
    }

    /// <summary>
    /// resultSize receives the number of bytes the native call reports for the output.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);
}
