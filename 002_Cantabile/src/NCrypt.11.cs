/*
 * Declares Windows CNG (ncrypt.dll) calls that open a key storage provider, import a key blob and
 * encrypt with that key, plus handle wrappers that free those objects. A provider opened into a
 * SafeProviderHandle is passed to NCryptImportKey, which returns a SafeKeyHandle that
 * NCryptEncrypt takes. Each call returns a status code that ThrowOnError can check.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

#nullable disable
internal static class NCrypt
{
	[DllImport("ncrypt.dll", CharSet = CharSet.None, ExactSpelling = false)]
	public static extern uint NCryptFreeObject(IntPtr hObject);

	[DllImport("ncrypt.dll", CharSet = CharSet.None, ExactSpelling = false)]
	public static extern uint NCryptEncrypt(NCrypt.SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, ExactSpelling = false)]
	public static extern uint NCryptImportKey(NCrypt.SafeProviderHandle hProvider, IntPtr hImportKey, [MarshalAs(UnmanagedType.LPWStr)] string pszBlobType, IntPtr pParameterList, out NCrypt.SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode, ExactSpelling = false)]
	public static extern uint NCryptOpenStorageProvider(out NCrypt.SafeProviderHandle phProvider, [MarshalAs(UnmanagedType.LPWStr)] string pszProviderName, uint dwFlags);

	/// <summary>
	/// Zero means success; any other status becomes an InvalidOperationException whose message is
	/// the status in decimal, so status 5 gives the message "5".
	/// </summary>
	public static void ThrowOnError(uint a)
	{
		if (a != 0)
		{
			uint value = a;
			throw new InvalidOperationException(value.ToString());
		}
	}

	[SecurityCritical]
	public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle()
			: base(true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid here, so any other value, including -1, reaches
		/// ReleaseHandle when the handle is released.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return handle == IntPtr.Zero;
			}
		}

		/// <summary>
		/// Tells the runtime the release worked only when NCryptFreeObject returns status 0.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			return NCrypt.NCryptFreeObject(handle) == 0U;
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
		/// Uses the same zero-only invalid rule and status-0 release check as SafeProviderHandle.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return handle == IntPtr.Zero;
			}
		}

		protected override bool ReleaseHandle()
		{
			return NCrypt.NCryptFreeObject(handle) == 0U;
		}
	}

	/// <summary>
	/// Sequential layout keeps the fields in declared order when marshaled: six 4-byte fields, 24
	/// bytes in all.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct KeyBlobHeader
	{
		public uint Version;

		public int BufferLength;

		public int BufferType;

		public int Flags;

		public int Reserved;

		public int DataSize;
	}
}
