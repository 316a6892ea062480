/*
 * Wraps Windows CNG key storage functions from ncrypt.dll: a storage provider is opened, a key
 * blob is imported through that provider, and the resulting key handle is used to encrypt a
 * buffer. Both handle classes free their native object through NCryptFreeObject when released.
 * Every native call returns a status code, which ThrowIfFailed turns into an exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
	public struct BufferDescriptor
	{
		public uint Magic;

		public int Size;

		public int Flags;

		public int Offset;

		public int Length;

		public int Capacity;
	}

	[SecurityCritical]
	public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		/// <summary>
		/// Only a zero handle counts as invalid here, so a value of -1 is still treated as live and
		/// released.
		/// </summary>
		public override bool IsInvalid
		{
			get
			{
				return base.handle == IntPtr.Zero;
			}
		}

		public SafeKeyHandle()
			: base(ownsHandle: true)
		{
		}

		protected override bool ReleaseHandle()
		{
			// Release succeeds only when the native call reports status zero.
			return NCryptFreeObject(base.handle) == 0;
		}
	}

	[SecurityCritical]
	public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
	{
		public override bool IsInvalid
		{
			get
			{
				return base.handle == IntPtr.Zero;
			}
		}

		public SafeProviderHandle()
			: base(ownsHandle: true)
		{
		}

		protected override bool ReleaseHandle()
		{
			return NCryptFreeObject(base.handle) == 0;
		}
	}

	/// <summary>
	/// The method writes at most outputSize bytes into output and reports the count written through
	/// resultSize.
	/// </summary>
	[DllImport("ncrypt.dll")]
	public static extern uint NCryptEncrypt([In] SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] [In] byte[] input, int inputSize, [In] IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] [Out] byte[] output, int outputSize, out int resultSize, int flags);

	[DllImport("ncrypt.dll")]
	public static extern uint NCryptFreeObject([In] IntPtr handle);

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, [In] string providerName, uint flags);

	[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
	public static extern uint NCryptImportKey([In] SafeProviderHandle provider, [In] IntPtr importKey, [MarshalAs(UnmanagedType.LPWStr)] string blobType, [In] IntPtr parameterList, out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] [Out] byte[] data, int dataSize, uint flags);

	public static void ThrowIfFailed(uint status)
	{
		// Any nonzero status throws, with its decimal value as the message.
		if (status != 0)
		{
			uint num = status;
			throw new InvalidOperationException(num.ToString());
		}
	}
}
