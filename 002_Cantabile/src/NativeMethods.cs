/*
 * Declares P/Invoke bindings to ncrypt.dll: callers open a storage provider, import a key into it
 * from a byte blob, then encrypt with the returned key handle. Both handle classes own their
 * native object and free it through NCryptFreeObject; ThrowIfFailed turns a nonzero returned
 * status into an exception.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Functions in NCrypt
/// </summary>
internal static class NativeMethods
{
	/// <summary>
	/// Frees the specified nCrypt object
	/// </summary>
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptFreeObject(
		nint hObject);

	/// <summary>
	/// nCrypt safe handle
	/// </summary>
	[SecurityCritical]
	public sealed class KeyLength : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Passing true makes the handle owned, so ReleaseHandle runs on dispose or finalization;
		/// the parameterless constructor lets the marshaller create the instance for out
		/// parameters.
		/// </summary>
		public KeyLength()
			: base(true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid, replacing the base check that also rejects minus one.
		/// </summary>
		public override bool IsInvalid => handle == IntPtr.Zero;

		/// <summary>
		/// Release reports success only when NCryptFreeObject returns status zero.
		/// </summary>
		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
	}

	/// <summary>
	/// nCrypt provider handle
	/// </summary>
	[SecurityCritical]
	public sealed class ProviderFlags : SafeHandleZeroOrMinusOneIsInvalid
	{
		public ProviderFlags()
			: base(true)
		{
		}

		public override bool IsInvalid => handle == IntPtr.Zero;

		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
	}

	/// <summary>
	/// Encrypts the specified data
	/// </summary>
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptEncrypt(
		KeyLength hKey,
		[MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
		int cbInput,
		nint pPaddingInfo,
		[MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
		int cbOutput,
		out int pcbResult,
		int dwFlags);

	/// <summary>
	/// Sequential layout keeps the six 4-byte fields in declared order, 24 bytes in total.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct BlobHeader
	{
		public uint Magic;
		public int CipherSize;
		public int BlockSize;
		public int ModulusSize;
		public int PrimeSize;
		public int OutputSize;
	};

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(
		NativeMethods.ProviderFlags hKey,
		nint hImportKey,
		string pszKeyName,
		nint pParameterList,
		out NativeMethods.KeyLength phKey,
		[MarshalAs(UnmanagedType.LPArray)]byte[] pbData,
		int cbData,
		uint flags);

	/// <summary>
	/// Open an nCrypt provider
	/// </summary>
	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(
		out ProviderFlags phProvider,
		string pszProviderName,
		uint dwFlags);

	/// <summary>
	/// Throw an exception if flag is non-zero
	/// </summary>
	public static void ThrowIfFailed(uint flag)
	{
		// Zero means success; any other status, say 5, throws with the message "5".
		if (flag != 0)
			throw new InvalidOperationException(flag.ToString());
	}
}
