/*
 * Binds the Windows CNG key storage functions in ncrypt.dll and wraps provider and key objects in
 * safe handles. A caller opens a storage provider, imports a key blob through it to get a key
 * handle, then encrypts with that key, passing each returned status to ThrowOnError. Both handle
 * types free their object through NCryptFreeObject.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

internal static class NCryptNative
{
	[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out ProviderHandle provider, string providerName, uint flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
	public static extern uint NCryptFreeObject(IntPtr handle);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
	public static extern uint NCryptEncrypt(KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input, int inputLength, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputLength, out int resultLength, int flags);

	[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey(ProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out KeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataLength, uint flags);

	/// <summary>
	/// Zero means success; any other status becomes an InvalidOperationException whose message is
	/// the decimal code.
	/// </summary>
	public static void ThrowOnError(uint result)
	{
		if (result != 0)
		{
			uint status = result;
			throw new InvalidOperationException(status.ToString());
		}
	}

	[StructLayout(LayoutKind.Sequential)]
	public struct CryptBufferDescriptor
	{
		public uint Version;
		public int BufferCount;
		public int BufferType;
		public int Flags;
		public int Reserved;
		public int Size;
	}

	[SecurityCritical]
	public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Only zero counts as invalid here, so minus one is treated as a live handle.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return base.handle == IntPtr.Zero;
			}
		}
		public KeyHandle() : base(true)
		{
		}
		/// <summary>
		/// Reports success to the runtime only when NCryptFreeObject returns zero.
		/// </summary>
		protected override bool ReleaseHandle()
		{
			return NCryptNative.NCryptFreeObject(base.handle) == 0u;
		}
	}

	[SecurityCritical]
	public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public override bool IsInvalid
		{
			get
			{
				return base.handle == IntPtr.Zero;
			}
		}
		public ProviderHandle() : base(true)
		{
		}
		protected override bool ReleaseHandle()
		{
			return NCryptNative.NCryptFreeObject(base.handle) == 0u;
		}
	}
}
