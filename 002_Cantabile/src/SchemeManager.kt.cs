/// <summary>
/// Declares bindings to the Windows CNG key storage functions in ncrypt.dll, plus handle wrappers
/// that own provider and key objects and free them through NCryptFreeObject. A caller opens a
/// storage provider into a SafeProviderHandle, imports a key blob through it into a SafeKeyHandle,
/// then passes that key to NCryptEncrypt. Each call returns a status code that ThrowIfError can
/// turn into an exception.
/// </summary>
internal static class NCryptNative {
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

	[System.Runtime.InteropServices.DllImport("ncrypt.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public static extern uint NCryptImportKey(SafeProviderHandle hProvider, System.IntPtr hImportKey, string pszBlobType, System.IntPtr pParameterList, out SafeKeyHandle phKey, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

	/// <summary>
	/// No CharSet is needed here because every parameter is a handle, pointer, byte array or
	/// integer; the count of bytes written comes back in pcbResult.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("ncrypt.dll")]
	public static extern uint NCryptEncrypt(
		SafeKeyHandle hKey,
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbInput,
		int cbInput,
		System.IntPtr pPaddingInfo,
		[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbOutput,
		int cbOutput,
		out int pcbResult,
		int dwFlags);

	[System.Runtime.InteropServices.DllImport("ncrypt.dll")]
	public static extern uint NCryptFreeObject(nint hObject);

	/// <summary>
	/// Any nonzero status counts as failure, and the message is just the status in decimal, so a
	/// status of 5 gives the message "5".
	/// </summary>
	public static void ThrowIfError(uint status) {
		if (status != 0) {
			uint error = status;
			throw new System.InvalidOperationException(error.ToString());
		}
	}

	[System.Security.SecurityCritical]
	public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle() : base(true)
		{
		}

		/// <summary>
		/// Only a zero handle counts as invalid here, so a value of -1 is treated as live and would
		/// be passed to NCryptFreeObject on release.
		/// </summary>
		public override bool IsInvalid {
			get { return handle == System.IntPtr.Zero; }
		}

		protected override bool ReleaseHandle()
		{
			// The release reports success to the runtime only when NCryptFreeObject returns zero.
			bool release = (NCryptFreeObject(handle) == 0);
			return release;
		}
	}

	[System.Security.SecurityCritical]
	public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle() : base(true)
		{
		}

		public override bool IsInvalid {
			get { return handle == System.IntPtr.Zero; }
		}

		protected override bool ReleaseHandle()
		{
			bool release = (NCryptFreeObject(handle) == 0);
			return release;
		}
	}

	/// <summary>
	/// Sequential layout keeps the six fields in declaration order so the struct maps field by
	/// field onto native memory.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential)]
	public struct KeyBlobHeader
	{
		public uint Flags;
		public int Size;
		public int Offset;
		public int Length;
		public int Alignment;
		public int Reserved;
	}
}
