/*
 * Declares bindings to the Windows CNG key storage functions in ncrypt.dll and wraps their
 * provider and key handles so they are freed automatically. A caller opens a provider, imports a
 * key blob into it, then encrypts with the imported key, passing each returned status to
 * ThrowOnFailure. Both handle classes release through NCryptFreeObject.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class NcryptInterop
{
	[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", CharSet = CharSet.None, ExactSpelling = false)]
	public static extern uint NCryptFreeObject(IntPtr hObject);

	/// <summary>
	/// Reports failure only through the returned status, and the count of bytes written into output
	/// comes back through result.
	/// </summary>
	[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt", ExactSpelling = false, PreserveSig = true, SetLastError = false)]
	public static extern uint NCryptEncrypt([In] SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] [In] byte[] input, [In] int inputSize, [In] IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] [In] [Out] byte[] output, [In] int outputSize, [Out] out int result, [In] int flags);
	[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode, ExactSpelling = false, PreserveSig = true, SetLastError = false)]
	public static extern uint NCryptImportKey([In] SafeProviderHandle hProvider, [In] IntPtr hImportKey, [In] [MarshalAs(UnmanagedType.LPWStr)] string blobType, [In] IntPtr parameterList, [Out] out SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] [In] byte[] data, [In] int dataSize, [In] uint flags);
	[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode, SetLastError = false)]
	public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle hProvider, [MarshalAs(UnmanagedType.LPWStr)] string providerName, [In] uint flags);

	/// <summary>
	/// Any nonzero status becomes an exception whose message is the status in decimal, while zero
	/// returns silently.
	/// </summary>
	public static void ThrowOnFailure(uint status)
	{
		if (status != 0U)
		{
			throw new InvalidOperationException(status.ToString());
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
		/// Only a zero handle counts as invalid here, narrowing the base class check, which also
		/// rejects minus one.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return this.handle == IntPtr.Zero;
			}
		}

		/// <summary>
		/// A nonzero status from NCryptFreeObject makes this return false, which tells the runtime
		/// that the release failed.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			return NcryptInterop.NCryptFreeObject(this.handle) == 0U;
		}
	}

	[SecurityCritical]
	public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle()
			: base(true)
		{
		}

		public override bool IsInvalid
		{
			get
			{
				return this.handle == IntPtr.Zero;
			}
		}

		protected override bool ReleaseHandle()
		{
			return NcryptInterop.NCryptFreeObject(this.handle) == 0U;
		}
	}

	public struct KeyBlobHeader
	{
		public uint Version;

		public int Size;

		public int Type;

		public int Flags;

		public int Reserved;

		public int Padding;
	}
}
