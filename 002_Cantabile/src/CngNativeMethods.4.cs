/*
 * Declares the Windows CNG key storage functions in ncrypt.dll and typed handle wrappers for them,
 * so that handles are released through NCryptFreeObject when disposed or finalized. Callers open a
 * storage provider, import a key blob into that provider, and then encrypt with the resulting key
 * handle. ThrowOnError turns any non-zero status from these calls into an exception.
 */
using System;
using System.Buffers;
using System.Security.Cryptography;

internal static class CngNativeMethods
{
    [System.Runtime.InteropServices.DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    /// <summary>
    /// The byte arrays are passed as native pointers, and inputSize and outputSize give their byte
    /// lengths; resultSize receives the number of bytes the call reports.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
    public static extern uint NCryptEncrypt(
    SafeNCryptKeyHandle key,
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)]
    byte[] input,
    int inputSize,
    IntPtr paddingInfo,
    [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)]
    byte[] output,
    int outputSize,
    out int resultSize,
    int flags);

    /// <summary>
    /// Unicode marshalling passes blobType as a UTF-16 string; on success the new key handle comes
    /// back wrapped in a SafeNCryptKeyHandle.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeNCryptProviderHandle provider,
        IntPtr importKey,
        string blobType,
        IntPtr parameterList,
        out SafeNCryptKeyHandle key,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)]
        byte[] data,
        int dataSize,
        uint flags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeNCryptProviderHandle provider,
        string providerName,
        uint flags);

    /// <summary>
    /// Zero is the only success value; for example, status 5 throws with the message "5".
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
            throw new InvalidOperationException(status.ToString());
    }

    [System.Security.SecurityCritical]
    public sealed class SafeNCryptKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 is still released.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// Release succeeds only when NCryptFreeObject returns zero.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeNCryptProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle()
            : base(true)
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
    /// Structs default to sequential layout, so reordering these fields changes their marshalled
    /// layout.
    /// </summary>
    public struct CngBufferHeader
    {
        public uint Magic;
        public int Version;

        public int Size;
        public int Type;
        public int Reserved;
        public int Count;
    }
}
