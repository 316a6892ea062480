/*
 * Declares NCrypt entry points and wraps the provider and key handles they return so that each
 * handle is freed through NCryptFreeObject. Callers open a storage provider, import a key into it,
 * and then encrypt with that key handle, checking each returned status with ThrowOnError.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using Microsoft.Win32.SafeHandles;

// A set of methods for calling NCrypt
internal static class NativeCryptoMethods
{
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptFreeObject(IntPtr hObject);

	/// <summary>
	/// cbOutput gives the capacity of pbOutput, and pcbResult receives the byte count that NCrypt
	/// reports.
	/// </summary>
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptEncrypt(SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(SafeProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

	public static void ThrowOnError(uint status)
	{
		// Zero means success; a status of 5, for example, throws with the message "5".
		if (status != 0)
		{
			throw new InvalidOperationException(status.ToString());
		}
	}

	[SecurityCritical]
	public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle()
			: base(true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid here, so a handle of -1 would still be passed to
		/// NCryptFreeObject.
		/// </summary>
		public override bool IsInvalid => handle == IntPtr.Zero;

		protected override bool ReleaseHandle()
		{
			// A nonzero NCrypt status makes this report a failed release.
			return NCryptFreeObject(handle) == 0;
		}
	}

	[SecurityCritical]
	public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle()
			: base(true)
		{
		}

		public override bool IsInvalid => handle == IntPtr.Zero;

		protected override bool ReleaseHandle()
		{
			return NCryptFreeObject(handle) == 0;
		}
	}

	/// <summary>
	/// Sequential layout keeps the fields in declared order for native code.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct KeyBlobHeader
	{
		public uint Magic;
		public int Version;
		public int Length;
		public int Flags;
		public int Reserved;
		public int Padding;
	}
}
