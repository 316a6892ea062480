/*
 * Declares the ncrypt.dll calls that open a key storage provider, import a key from a byte blob
 * and encrypt with that key, plus handle classes that free each returned object through
 * NCryptFreeObject. A caller opens a provider, passes its handle to NCryptImportKey to get a key
 * handle, then passes that key to NCryptEncrypt, checking each returned status with ThrowOnError.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security;
using System;

internal static class NCryptInterop
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// The input and output arrays marshal as native byte arrays whose lengths go separately in
    /// cbInput and cbOutput, and pcbResult receives the byte count the call reports.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
    SafeKeyHandle hKey,
                                                    [MarshalAs(UnmanagedType.LPArray)]
                                                    byte[] pbInput,
                                                    int cbInput,
                                                    IntPtr pPaddingInfo,
                                                    [MarshalAs(UnmanagedType.LPArray)]
                                                    byte[] pbOutput,
                                                    int cbOutput,
                                                    out int pcbResult,
                                                    int dwFlags);
    /// <summary>
    /// The Unicode charset makes the blob type string marshal as UTF-16, and the key comes back as
    /// a SafeKeyHandle, so it is freed when disposed or finalized.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet =
    CharSet.Unicode)]

    public static extern uint NCryptImportKey(
                                                 SafeProviderHandle hProvider,
                                                 IntPtr hImportKey,
                                                 string pszBlobType,
                                                 IntPtr pParameterList,
                                                 out SafeKeyHandle hKey,
                                                 [MarshalAs(UnmanagedType.LPArray)]
                                                  byte[]
                                                 pbData,
                                                 int
                                                 cbData,
                                                 uint dwFlags);
    [DllImport("ncrypt.dll", CharSet =
    CharSet.Unicode)]

    public static extern uint
    NCryptOpenStorageProvider(
                                 out SafeProviderHandle
                                 hProvider,
                                 string pszProviderName,
                                 uint dwFlags);

    /// <summary>
    /// Any nonzero status becomes an InvalidOperationException whose message is the status as a
    /// decimal number, while zero returns without effect.
    /// </summary>
    public static void ThrowOnError(uint error)
    {
        if (error != 0)
        {
            throw new InvalidOperationException(error.ToString());
        }
    }

    /// <summary>
    /// The six fields stay in declaration order, because a struct's default layout is sequential.
    /// </summary>
    public struct KeyBlobHeader
    {
        public uint Version;
        public int Size;
        public int Magic;
        public int Flags;
        public int Count;
        public int Reserved;
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true) { }

        /// <summary>
        /// This override treats only a zero handle as invalid.
        /// </summary>
        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        /// <summary>
        /// The runtime is told the release succeeded only when NCryptFreeObject returns a zero
        /// status.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptInterop.NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true) { }

        public override bool IsInvalid
        {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptInterop.NCryptFreeObject(handle) == 0;
        }
    }
}
