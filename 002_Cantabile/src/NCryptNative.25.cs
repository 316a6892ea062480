/// <summary>
/// Wraps the Windows CNG key storage functions in ncrypt.dll so managed code can open a storage
/// provider, import a key blob into it and encrypt with the resulting key. Native handles come back
/// as SafeProviderHandle and SafeKeyHandle, which release them through NCryptFreeObject. Calls must
/// run in order: open the provider, import the key through it, then encrypt. Each call returns a
/// status that ThrowOnError turns into an exception.
/// </summary>
internal static class NCryptNative {
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint="NCryptFreeObject")]
    public static extern uint NCryptFreeObject(nint handle);
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint="NCryptEncrypt")]
    public static extern uint NCryptEncrypt(NCryptNative.SafeKeyHandle key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] input, int inputSize, nint paddingInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptImportKey")]
    public static extern uint NCryptImportKey(NCryptNative.SafeProviderHandle provider, nint importKey, string blobType, nint parameterList, out NCryptNative.SafeKeyHandle key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet=System.Runtime.InteropServices.CharSet.Unicode, EntryPoint="NCryptOpenStorageProvider")]
    public static extern uint NCryptOpenStorageProvider(out NCryptNative.SafeProviderHandle provider, string providerName, uint flags);
    /// <summary>
    /// Zero is success, and any other status throws with the code in decimal, so 0x80000000 becomes
    /// the message "2147483648".
    /// </summary>
    public static void ThrowOnError(uint status) { if (status != 0) { throw new System.InvalidOperationException(status.ToString()); } }
    [System.Security.SecurityCritical]
    public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// Passing true marks the handle as owned, so disposal or finalization frees it.
        /// </summary>
        public SafeProviderHandle() : base(true) { } 
        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid { get { return this.handle == System.IntPtr.Zero; } }
        /// <summary>
        /// Release succeeds only when NCryptFreeObject returns zero.
        /// </summary>
        protected override bool ReleaseHandle() { return NCryptNative.NCryptFreeObject(this.handle) == 0; }
    }
    [System.Security.SecurityCritical]
    public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
        public SafeKeyHandle() : base(true) { } 
        public override bool IsInvalid { get { return this.handle == System.IntPtr.Zero; } }
        protected override bool ReleaseHandle() { return NCryptNative.NCryptFreeObject(this.handle) == 0; }
    }
    /// <summary>
    /// Struct fields lay out sequentially by default, so this field order is the native memory
    /// order.
    /// </summary>
    public struct BufferHeader {
        public uint Version;
        public int Count;
        public int Type;
        public int Size;
        public int Offset;
        public int Flags;
    }
}
