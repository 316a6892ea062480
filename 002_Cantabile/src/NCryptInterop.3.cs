using System;

internal static class NCryptInterop
{
    /// <summary>
    /// Any nonzero status from the native calls is treated as failure, so informational codes above
    /// zero also throw; zero is the only success value.
    /// </summary>
    public static void ThrowOnError(uint status)
    {
        if (status != 0)
        {
            var error = status;

            // The message carries only the decimal form of the status code, not a formatted system
            // message.
            throw new InvalidOperationException(error.ToString());
        }
    }


    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct KeyBlobHeader
    {
        public uint Version;
        public int Size;
        public int Offset;
        public int Length;
            public int Flags;
        public int Reserved;
    }


    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle() : base(true)
        {
        }
        override public bool IsInvalid
        {
            // Only zero counts as invalid here, so a handle of -1 would be passed to
            // NCryptFreeObject on release.
            get { return this.handle == System.IntPtr.Zero; }
        }
        override protected bool ReleaseHandle()
        {
            // Release reports success only when NCryptFreeObject returns zero; the handle was
            // created with ownsHandle true, so this runs on dispose or finalization.
            return NCryptFreeObject(this.handle) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return this.handle == System.IntPtr.Zero; }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(this.handle) == 0;
        }
    }

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(
        IntPtr objectHandle);

    /// <summary>
    /// DataSize must match the blob length, since only a pointer to the array reaches native code.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle provider,
        IntPtr importKey,
        string blobType,
        IntPtr parameterList,
        out SafeKeyHandle key,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data,
        int dataSize,
        uint flags
        );

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeProviderHandle provider,
        string providerName,
        uint flags);

    /// <summary>
    /// Output and outputSize must describe the same buffer; resultSize receives the byte count
    /// actually written.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle key,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] input,
        int inputSize,
        IntPtr paddingInfo,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] output,
            int outputSize,
        out int resultSize,
        int flags);
}
