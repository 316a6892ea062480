/// <summary>
/// Wraps Windows CNG key storage calls from ncrypt.dll. The signatures imply a call order: open a
/// storage provider, import a key into it, then encrypt with that key. Each call returns a status
/// that ThrowIfFailed turns into an exception. Provider and key handles are closed through
/// NCryptFreeObject when their SafeHandle is released.
/// </summary>
internal static class NCryptNative {
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(nint hObject);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(NCryptNative.SafeKeyHandle hKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbInput, int cbInput, nint pPaddingInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptImportKey(NCryptNative.SafeProviderHandle hProvider, nint hImportKey, string pszBlobType, nint pParameterList, out NCryptNative.SafeKeyHandle phKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out NCryptNative.SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    public static void ThrowIfFailed(uint status)
    {
        // Zero is the only success status; any other value, including warnings, throws.
        if (status != 0u)
        {
            uint code = status;
            // The message is the status in decimal, so a status of 0x10 gives "16".
            throw new System.InvalidOperationException(code.ToString());
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                // Only zero counts as invalid here, so a handle of -1 is still treated as valid
                // and released.
                return handle == System.IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            // A nonzero status from NCryptFreeObject returns false, which reports the release as
            // failed to the runtime.
            return NCryptNative.NCryptFreeObject(handle) == 0u;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                return handle == System.IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptNative.NCryptFreeObject(handle) == 0u;
        }
    }

    public struct KeyBlobHeader
    {
        public uint Version;
        public int Size;
        public int Flags;
        public int Reserved;
        public int Count;
        public int Offset;
    }
}
