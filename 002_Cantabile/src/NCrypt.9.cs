/*
 * Declares P/Invoke bindings to the CNG key storage functions in ncrypt.dll, with SafeHandle
 * wrappers that free provider and key handles through NCryptFreeObject. A caller opens a storage
 * provider, imports a key with that provider handle, then encrypts with the returned key handle,
 * checking each status with ThrowIfFailed.
 */
using System;
using System.Runtime.InteropServices;


static class NCrypt
{
	public struct KeyBlobHeader
	{
		public uint Magic;

		public int Length;

		public int Count;

		public int Offset;

		public int Stride;

		public int Capacity;
	}

	[System.Security.SecurityCritical]
	public sealed class NCryptKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Passing true makes the handle owned, so disposal or finalization calls ReleaseHandle.
		/// </summary>
		public NCryptKeyHandle() : base(true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid here, so a value of -1 is still released.
		/// </summary>
		public override bool IsInvalid => handle == IntPtr.Zero;

		/// <summary>
		/// Release succeeds only when NCryptFreeObject returns status 0.
		/// </summary>
		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
	}

	[System.Security.SecurityCritical]
	public sealed class NCryptProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
	{
		public NCryptProviderHandle() : base(true)
		{
		}

		/// <summary>
		/// Same zero-only validity and release rule as the key handle.
		/// </summary>
		public override bool IsInvalid => handle == IntPtr.Zero;

		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
	}
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptFreeObject(IntPtr hObject);

	[DllImport("ncrypt.dll")]
	public static extern uint NCryptEncrypt(NCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlag);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(NCryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out NCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out NCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);

	/// <summary>
	/// Zero means success; any other status throws with its decimal value as the message, so status
	/// 5 gives "5".
	/// </summary>
	public static void ThrowIfFailed(uint status)
	{
		if (status != 0)
		{
			var code = status;
			throw new InvalidOperationException(code.ToString());
		}
	}
}
