/*
 * Wraps the Windows CNG key-storage functions from ncrypt.dll so managed code can open a storage
 * provider, import a key blob into it and encrypt with the resulting key. The provider handle
 * comes first, then the import that produces a key handle, then the encryption calls. Each native
 * call returns a status code that ThrowIfError turns into an exception. The two handle classes
 * free their native objects through NCryptFreeObject when disposed or finalized.
 */
using System;
using System.Security;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using static NCrypt;

internal static class NCrypt {
	#region Native API interop

	[DllImport("ncrypt.dll")]
	public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider,
		[MarshalAs(UnmanagedType.LPWStr)] string providerName, uint flags);

	[DllImport("ncrypt.dll")]
	public static extern uint NCryptImportKey(SafeProviderHandle provider, IntPtr importKey,
		[MarshalAs(UnmanagedType.LPWStr)] string blobType, IntPtr parameterList,
		out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] data, int dataSize,
		uint flags);

	[DllImport("ncrypt.dll")]
	public static extern uint NCryptEncrypt(SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)] byte[] input,
		int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] output, int outputSize,
		out int resultSize, int flags);

	[DllImport("ncrypt.dll")]
	public static extern uint NCryptFreeObject(IntPtr handle);

	#endregion

	[SecurityCritical]
	public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {
		public SafeProviderHandle() : base(true) { }
		/// <summary>
		/// Only zero counts as invalid here, so a handle value of -1 is still treated as live and
		/// released.
		/// </summary>
		public override bool IsInvalid => handle == IntPtr.Zero;
		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
	}

	[SecurityCritical]
	public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid {
		public SafeKeyHandle() : base(true) { }
		public override bool IsInvalid => handle == IntPtr.Zero;
		/// <summary>
		/// Release reports success only when NCryptFreeObject returns status zero.
		/// </summary>
		protected override bool ReleaseHandle() => NCryptFreeObject(handle) == 0;
	}


	/// <summary>
	/// Default sequential layout keeps these six 4-byte fields in declared order, 24 bytes in all.
	/// </summary>
	public struct KeyBlobHeader {
		public UInt32 Version;
		public Int32 Length;
		public Int32 Count;
		public Int32 Flags;
		public Int32 Tag;
		public Int32 Reserved;
	}

	#region Some Convenience Methods

	public static void ThrowIfError(uint result) {
		// Any nonzero status, such as one from a failed import, surfaces as its decimal value in
		// the exception message.
		if (result != 0) throw new InvalidOperationException(result.ToString());
	}

	#endregion
}
