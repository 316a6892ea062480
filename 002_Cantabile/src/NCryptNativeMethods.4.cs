/// <summary>
/// Wraps Windows CNG key storage functions in ncrypt.dll so managed code can open a storage
/// provider, import a key blob through it and encrypt with the resulting key. The provider handle
/// from NCryptOpenStorageProvider feeds NCryptImportKey, and the key handle it returns feeds
/// NCryptEncrypt, so calls must follow that order. Both handle types own their native objects and
/// free them through NCryptFreeObject on release. ThrowOnError turns a non-zero status from these
/// calls into an exception.
/// </summary>
internal static class NCryptNativeMethods
{
    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(ownsHandle: true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle value of -1 is treated as live and would
        /// be passed to NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid => base.handle == System.IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // The release counts as successful only when NCryptFreeObject returns status 0.
            return NCryptNativeMethods.NCryptFreeObject(base.handle) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(ownsHandle: true)
        {
        }

        public override bool IsInvalid => base.handle == System.IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptNativeMethods.NCryptFreeObject(base.handle) == 0;
        }
    }

    public struct CngBufferHeader
    {
        public uint Version;

        public int Length;

        public int Kind;

        public int Flags;

        public int Offset;

        public int Reserved;
    }

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(System.IntPtr hObject);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbInput, int cbInput, System.IntPtr pPaddingInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    /// <summary>
    /// CharSet.Unicode marshals the blob type name as UTF-16 for the wide-character entry point.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider, System.IntPtr hImportKey, string pszBlobType, System.IntPtr pParameterList, out SafeKeyHandle phKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    /// <summary>
    /// Zero means success and any other status throws with its decimal text as the message, so
    /// status 5 gives "5".
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
        {
            uint errorCode = status;
            throw new System.InvalidOperationException(errorCode.ToString());
        }
    }
}
