/// <summary>
/// Declares Windows CNG (ncrypt.dll) entry points for opening a key storage provider, importing a
/// key blob, encrypting with the key, and freeing CNG objects. The signatures chain together: the
/// provider handle from NCryptOpenStorageProvider goes into NCryptImportKey, which yields the key
/// handle that NCryptEncrypt takes. Both handle types free themselves through NCryptFreeObject.
/// ThrowIfFailed turns any nonzero status into an exception.
/// </summary>
internal static class NCryptNative
{
    /// <summary>
    /// Returns a CNG status where zero means success. Both safe handle classes call it from
    /// ReleaseHandle.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = global::System.Runtime.InteropServices.CharSet.None, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Winapi, EntryPoint = "NCryptFreeObject", ExactSpelling = false, PreserveSig = true, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = false)]
    public static extern uint NCryptFreeObject(nint hObject);

    /// <summary>
    /// The output array is marked Out so the native result is copied back. cbOutput gives the
    /// buffer capacity and pcbResult receives the byte count actually written. Padding information
    /// is passed as a raw pointer.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = global::System.Runtime.InteropServices.CharSet.None, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Winapi, EntryPoint = "NCryptEncrypt", ExactSpelling = false, PreserveSig = true, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = false)]
    public static extern uint NCryptEncrypt(SafeNCryptKeyHandle hKey, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = global::System.Runtime.InteropServices.UnmanagedType.U1)][global::System.Runtime.InteropServices.In] byte[] pbInput, int cbInput, nint pPaddingInfo, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = global::System.Runtime.InteropServices.UnmanagedType.U1)][global::System.Runtime.InteropServices.Out] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    /// <summary>
    /// The marshaler places the new key directly in a SafeNCryptKeyHandle, so the key is freed
    /// through NCryptFreeObject when that handle is released.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Winapi, EntryPoint = "NCryptImportKey", ExactSpelling = false, PreserveSig = true, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = false)]
    public static extern uint NCryptImportKey(SafeNCryptProviderHandle hProvider, nint hImportKey, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)][global::System.Runtime.InteropServices.In] string pszBlobType, nint pParameterList, out SafeNCryptKeyHandle phKey, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = global::System.Runtime.InteropServices.UnmanagedType.U1)][global::System.Runtime.InteropServices.In] byte[] pbData, int cbData, uint dwFlags);

    /// <summary>
    /// Takes the provider name as a wide string and returns the provider handle that
    /// NCryptImportKey needs.
    /// </summary>
    [global::System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = global::System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = global::System.Runtime.InteropServices.CallingConvention.Winapi, EntryPoint = "NCryptOpenStorageProvider", ExactSpelling = false, PreserveSig = true, SetLastError = false, BestFitMapping = false, ThrowOnUnmappableChar = false)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle phProvider, [global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)][global::System.Runtime.InteropServices.In] string pszProviderName, uint dwFlags);

    /// <summary>
    /// Zero is success and returns at once. Any other status throws, with the status formatted in
    /// decimal as the message; for example, 0x80000001 becomes "2147483649".
    /// </summary>
    public static void ThrowIfFailed(uint status)
    {
        if (status == 0)
        {
            return;
        }
        var code = status;

        throw new global::System.InvalidOperationException(code.ToString());
    }

    [global::System.Security.SecurityCritical]
    public sealed class SafeNCryptKeyHandle : global::Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                return handle == global::System.IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reports success only when NCryptFreeObject returns zero; returning false tells the
        /// runtime the release failed.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptNative.NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Follows the same ownership and validity rules as SafeNCryptKeyHandle, applied to provider
    /// handles.
    /// </summary>
    [global::System.Security.SecurityCritical]
    public sealed class SafeNCryptProviderHandle : global::Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                // This override replaces the base zero-or-minus-one test, so only a zero handle
                // counts as invalid.
                return handle == global::System.IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptNative.NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// As a C# struct it has sequential layout by default: one uint and five ints in declared
    /// order, 24 bytes in all.
    /// </summary>
    public struct KeyBufferInfo
    {
        public uint Magic;
        public int Version;
        public int Length;
        public int Offset;
        public int Size;
        public int Capacity;
    }
}
