/*
 * Wraps the Windows CNG ncrypt.dll calls needed to open a storage provider, import a key blob into
 * it and encrypt with that key, in that order. Provider and key handles come back as safe handles
 * that free the native object through NCryptFreeObject. Each call returns a status code for
 * ThrowOnError to check.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
	[DllImport("ncrypt.dll",
		EntryPoint = "NCryptFreeObject")]
	public static extern uint NCryptFreeObject(
		IntPtr handle);

	[DllImport("ncrypt.dll",
		EntryPoint = "NCryptEncrypt")]
	public static extern uint NCryptEncrypt(
		SafeKeyHandle key,
		[MarshalAs(UnmanagedType.LPArray)] byte[] input,
		int inputSize,
		IntPtr paddingInfo,
		[MarshalAs(UnmanagedType.LPArray)] byte[] output,
		int outputSize,
		out int resultSize,
		int flags);

	[DllImport("ncrypt.dll",
		EntryPoint = "NCryptImportKey",
		CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(
		SafeProviderHandle provider,
		IntPtr importKey,
		string blobType,
		IntPtr parameterList,
		out SafeKeyHandle key,
		[MarshalAs(UnmanagedType.LPArray)] byte[] data,
		int dataSize,
		uint flags);

	[DllImport("ncrypt.dll",
		EntryPoint = "NCryptOpenStorageProvider",
		CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(
		out SafeProviderHandle provider,
		string providerName,
		uint flags);

	/// <summary>
	/// A zero status returns; any other status throws, with the code in decimal as the message.
	/// </summary>
	public static void ThrowOnError(uint errorCode)
	{
		if (errorCode != 0)
		{
			uint code = errorCode;
			throw new InvalidOperationException(code.ToString());
		}
	}

	[SecurityCritical] public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeProviderHandle() : base(true)
		{
		}

		/// <summary>
		/// Only zero counts as invalid here, so a handle of -1 would still be released.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return handle == IntPtr.Zero;
			}
		}

		/// <summary>
		/// Reports success only when NCryptFreeObject returns a zero status.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			return NCryptFreeObject(handle) == 0;
		}
	}

	[SecurityCritical] public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public SafeKeyHandle() : base(true)
		{
		}

		public override bool IsInvalid
		{
			get
			{
				return handle == IntPtr.Zero;
			}
		}

		protected override bool ReleaseHandle()
		{
			return NCryptFreeObject(handle) == 0;
		}
	}

	/// <summary>
	/// Sequential layout keeps the fields in declared order for native marshalling.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)] public struct NativeBufferDescriptor
	{
		public uint Flags;
		public int Size;
		public int Count;
		public int Offset;
		public int Length;
		public int Reserved;
	}
}
