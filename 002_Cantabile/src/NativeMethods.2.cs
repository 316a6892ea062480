/*
 * Declares Windows CNG (ncrypt.dll) calls that open a storage provider, import a key blob into it,
 * encrypt with that key and free the native objects. The provider handle returned by
 * NCryptOpenStorageProvider feeds NCryptImportKey, whose key handle feeds NCryptEncrypt. Each call
 * returns a status meant for ThrowOnError.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using Microsoft.Win32.SafeHandles;

internal static class NativeMethods
{
	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out Flags phProvider, string pszProviderName, uint dwFlags);

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(Flags hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out KeyHandle phKey,

	[MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

	/// <summary>
	/// pcbResult receives the number of bytes actually written into pbOutput, which holds cbOutput
	/// bytes.
	/// </summary>
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptEncrypt(KeyHandle hKey,
	[MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo,
	[MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

	[DllImport("ncrypt.dll")]
	public static extern uint NCryptFreeObject(IntPtr hObject);

	public struct BufferInfo
	{
		public uint Version;
		public int Size;
		public int Offset;
		public int Count;
		public int Length;
		public int Type;
	}

	[SecurityCritical]
	public sealed class Flags : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Passing true makes the handle owned, so ReleaseHandle frees it on dispose or
		/// finalization.
		/// </summary>
		public Flags() : base(true)
		{
		}

		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
		/// <summary>
		/// Only zero counts as invalid here, so -1 is treated as a live handle.
		/// </summary>
		public override bool IsInvalid => handle == IntPtr.Zero;
	}

	[SecurityCritical]
	public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public KeyHandle() : base(true)
		{
		}

		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
		public override bool IsInvalid => handle == IntPtr.Zero;
	}

	/// <summary>
	/// Zero means success; any other status becomes an exception whose message is the decimal
	/// status value.
	/// </summary>
	public static void ThrowOnError(uint status)
	{
		if (status != 0)
		{
			var code = status;
			throw new InvalidOperationException(code.ToString());
		}
	}
}
