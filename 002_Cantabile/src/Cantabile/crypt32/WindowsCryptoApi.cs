/*
 * Declares bindings to the Windows CNG key storage library (ncrypt.dll) for opening a storage
 * provider, importing a key blob and encrypting with that key, along with safe-handle wrappers
 * that free their native object through NCryptFreeObject. The signatures set the call order: the
 * provider handle from NCryptOpenStorageProvider feeds NCryptImportKey, and the key handle it
 * yields feeds NCryptEncrypt. Each native call returns a status that ThrowIfFailed turns into an
 * exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32.SafeHandles;

namespace Cantabile.crypt32;

#pragma warning disable SYSLIB0032 // Type or member is obsolete

internal static class WindowsCryptoApi
{
    [StructLayout(LayoutKind.Sequential)]
    public struct CngParameterBlock
    {
        public uint Flags;
        public int Reserved;
        public int Length;
        public int Capacity;
        public int Position;
        public int Offset;
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only a zero handle counts as invalid, so unlike the base class a value of -1 is treated
        /// as live and would be passed to NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release reports success only when the native call returns status zero.
            return NCryptFreeObject(handle) == 0u;
        }
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Same zero-only validity rule as the provider handle.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0u;
        }
    }

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// The out SafeProviderHandle lets the marshaller wrap the native handle so it is freed when
    /// the wrapper is disposed or finalized.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out SafeKeyHandle phKey,
        [MarshalAs(UnmanagedType.LPArray)] 
        byte[] pbData,
        int cbData,
        uint dwFlags);

    /// <summary>
    /// Output is written into the caller's pbOutput array of cbOutput bytes, and pcbResult reports
    /// how many bytes were produced.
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

    public static void ThrowIfFailed(uint status)
    {
        // Zero is the success status; any other value throws with the status, printed in decimal,
        // as the message.
        if (status != 0u)
        {
            var ex = new InvalidOperationException(status.ToString());
            throw ex;
        }
    }
}
#pragma warning restore SYSLIB0032 // Type or member is obsolete
