/*
 * Declares Windows CNG calls from ncrypt.dll and typed handles for their results. A provider
 * handle from NCryptOpenStorageProvider feeds NCryptImportKey, whose key handle then feeds
 * NCryptEncrypt. Both handle classes free their object through NCryptFreeObject when released.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

internal static class NativeCngMethods
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// The caller sizes pbOutput and passes its length as cbOutput; pcbResult receives the byte
    /// count the call reports.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeNCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [System.Security.SecurityCritical]
    public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle() : base(ownsHandle: true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be passed to
        /// ReleaseHandle.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reports success only when NCryptFreeObject returns status 0.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle() : base(ownsHandle: true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }


    /// <summary>
    /// CharSet.Unicode marshals pszBlobType as UTF-16, and the new key comes back already owned by
    /// a SafeNCryptKeyHandle.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeNCryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeNCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);


    public struct KeyBlobHeader
    {
        public uint Signature;

        public int Magic;

        public int KeyLength;

        public int Flags;

        public int Reserved;

        public int DataLength;
    }

    /// <summary>
    /// Any nonzero status throws, with the decimal code as the message, so 5 gives "5".
    /// </summary>
    public static void ThrowIfFailed(uint err)
    {
        if (err != 0)
        {
            throw new InvalidOperationException(err.ToString());
        }
    }
}
