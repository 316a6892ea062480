/*
 * Provides bindings to Windows CNG key storage in ncrypt.dll: open a storage provider, import a
 * key blob into it, and encrypt a buffer with the resulting key. Provider and key handles come
 * back as SafeHandle subclasses whose release calls FreeObject, so a provider must be opened
 * before importing, and a key imported before encrypting.
 */
using System;

using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
	[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
	public static extern uint FreeObject(IntPtr handle);

	/// <summary>
	/// The length arguments are passed separately from the arrays, so they must not exceed those
	/// arrays' sizes.
	/// </summary>
	[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
	public static extern uint Encrypt(NCryptNative.SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputLength, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputLength, out int resultLength, int flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
	public static extern uint ImportKey(NCryptNative.SafeProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out NCryptNative.SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLength, uint flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
	public static extern uint OpenStorageProvider(out NCryptNative.SafeProviderHandle provider, string providerName, uint flags);

	/// <summary>
	/// Any nonzero status throws, with the status in decimal as the message.
	/// </summary>
	public static void ThrowIfFailed(uint status)
	{
		if (status != 0U)
		{
			throw new InvalidOperationException(status.ToString());
		}
	}

	[SecurityCritical]
	public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle() : base(true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid here, so a handle of -1 would still be released.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return this.handle == IntPtr.Zero;
			}
		}

		/// <summary>
		/// Release succeeds only when FreeObject reports a zero status.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			return NCryptNative.FreeObject(this.handle) == 0U;
		}
	}

	[SecurityCritical]
	public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle() : base(true)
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
			return NCryptNative.FreeObject(this.handle) == 0U;
		}
	}

	/// <summary>
	/// Field order fixes the marshaled layout, since C# structs default to sequential layout.
	/// </summary>
	public struct CryptBlobDescriptor
	{
		public uint Version;

		public int Length;

		public int Offset;

		public int Count;

		public int Stride;

		public int Limit;
	}
}
