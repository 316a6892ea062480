/// <summary>
/// Declares the ncrypt.dll entry points used to open a key storage provider, import a key blob and
/// encrypt with the imported key, plus safe handles that free those native objects. A provider
/// handle from NCryptOpenStorageProvider feeds NCryptImportKey, whose key handle feeds
/// NCryptEncrypt. ThrowIfError turns a nonzero status into an exception.
/// </summary>
internal static class NCryptNativeMethods
{
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(nint hObject);

    /// <summary>
    /// The byte counts travel separately from the arrays, so they must not exceed the arrays'
    /// lengths; pcbResult receives the number of bytes produced.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle hKey,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbInput,
        int cbInput,
        nint pPaddingInfo,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle hProvider,
        nint hImportKey,
        string pszBlobType,
        nint pParameterList,
        out SafeKeyHandle phKey,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbData,
        int cbData,
        uint dwFlags);

    [System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    public static void ThrowIfError(uint status)
    {
        // Zero means success; any other status becomes an exception whose message is the status in
        // decimal, so 5 yields "5".
        if (status != 0)
            throw new System.InvalidOperationException(status.ToString());
    }

	[System.Security.SecurityCritical]
	public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Passing true makes this handle own the native object, so disposal or finalization calls
		/// ReleaseHandle.
		/// </summary>
		public SafeKeyHandle() : base(true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid here, so a value of -1 is treated as live and is passed to
		/// NCryptFreeObject on release.
		/// </summary>
		public override bool IsInvalid => handle == System.IntPtr.Zero;

		/// <summary>
		/// Release reports success only when NCryptFreeObject returns a status of zero.
		/// </summary>
		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
	}

	[System.Security.SecurityCritical]
	public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle() : base(true)
		{
		}

		public override bool IsInvalid => handle == System.IntPtr.Zero;

		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
	}

    /// <summary>
    /// C# structs default to sequential layout, so this field order fixes the byte order if the
    /// struct is marshaled.
    /// </summary>
    public struct KeyBlobHeader
    {
        public uint Magic;
        public int Size;
        public int Offset;
        public int Length;
        public int Count;
        public int Flags;
    }
}
