/*
 * Wraps the Windows CNG key-storage functions in ncrypt.dll so managed code can open a storage
 * provider, import a key blob through that provider and encrypt with the resulting key. Native
 * handles are held in safe-handle types that free them with NCryptFreeObject. Status codes are
 * returned raw, and ThrowOnError turns a nonzero code into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    // Imports
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);

    /// <summary>
    /// The provider handle from NCryptOpenStorageProvider must be open before this call, and the
    /// key handle it yields is what NCryptEncrypt takes.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeNCryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeNCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    /// <summary>
    /// cbOutput gives the size of pbOutput, and pcbResult receives the number of bytes actually
    /// produced.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeNCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    // Types
    [SecurityCritical]
    public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle()
          : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be passed to
        /// ReleaseHandle.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release reports success only when the native status is zero.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle()
          : base(true)
        {
        }

        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    public struct CryptBufferHeader
    {
        public uint Flags;
        public int HeaderSize;
        public int DataOffset;
        public int DataLength;
        public int TagLength;
        public int NonceLength;
    }

    static public void ThrowOnError(uint result)
    {
        // The exception message is the status in decimal, so a status of 5 produces the message
        // "5".
        if (result != 0) throw new InvalidOperationException((result).ToString());
    }

}
