/// <summary>
/// Declares P/Invoke bindings to the Windows CNG key storage library, ncrypt.dll, for opening a
/// storage provider, importing a key blob into it and encrypting with the resulting key.
/// NCryptImportKey takes the provider handle, so the provider must be opened first. Both handle
/// types free their native object through NCryptFreeObject when released. ThrowIfFailed turns a
/// returned status into an exception.
/// </summary>
internal static class NCryptNative
{
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
	public static extern uint NCryptFreeObject(System.IntPtr hObject);

	/// <summary>
	/// The byte counts are passed apart from the arrays, so cbInput and cbOutput must not exceed
	/// the array lengths; pcbResult receives the number of bytes produced.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
	public static extern uint NCryptEncrypt(NCryptNative.SafeKeyHandle hKey,[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbInput, int cbInput, System.IntPtr pPaddingInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public static extern uint NCryptImportKey(NCryptNative.SafeProviderHandle hProvider,System.IntPtr hImportKey, string pszBlobType, System.IntPtr pParameterList, out NCryptNative.SafeKeyHandle phKey,[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out NCryptNative.SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

	/// <summary>
	/// Any nonzero status throws, and the message is the status in decimal: status 0x10 gives "16".
	/// </summary>
	public static void ThrowIfFailed(uint status)
	{
		if (status != 0)
		{
			uint code = status;
			throw new System.InvalidOperationException(code.ToString());
		}
	}

	[System.Security.SecurityCritical]
	public sealed class SafeProviderHandle: Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{ 
		public SafeProviderHandle()
			: base(ownsHandle: true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid here, so a handle of -1 is treated as live and goes to
		/// NCryptFreeObject on release.
		/// </summary>
		public override bool IsInvalid => handle == System.IntPtr.Zero;

		/// <summary>
		/// A nonzero status from NCryptFreeObject returns false, which tells the runtime that the
		/// release failed.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			uint num = NCryptFreeObject(handle);
			return num == 0;
		}
	}

	/// <summary>
	/// Holds the key that NCryptImportKey returns and NCryptEncrypt uses. It applies the same
	/// zero-only validity rule and release path as the provider handle.
	/// </summary>
	[System.Security.SecurityCritical]
	public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle()
			: base(ownsHandle: true)
		{
		}

		public override bool IsInvalid => handle == System.IntPtr.Zero;

		protected override bool ReleaseHandle()
		{
			uint num = NCryptFreeObject(handle);
			return num == 0;
		}
	}

	/// <summary>
	/// The struct keeps its fields in declaration order: six 4-byte fields, 24 bytes in all.
	/// </summary>
	public struct KeyBlobHeader
	{
		public uint Version;
		public int Length;
		public int Offset;
		public int Flags;
		public int Reserved;
		public int Count;
	}
}
