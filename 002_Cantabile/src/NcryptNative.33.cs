using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security;

// Managed wrapping layer for the NCrypt APIs
internal static class NcryptNative {
	// P/Invoke declarations

	// Free a handle cleanly
	[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
	public static extern uint FreeObject(
			IntPtr obj); // Object
	// Encrypt
	[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
	public static extern uint Encrypt(
			// Params in order documented at
			// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376249(v=vs.85).aspx
			KeyHandle key,// KEY (key handle)
			[MarshalAs(UnmanagedType.LPArray)] byte[] input,// Input
			int inputSize, // inputSize
			IntPtr paddingInfo, // paddingInfo
			[MarshalAs(UnmanagedType.LPArray)] byte[] output,// output
			int outputSize, // outputSize 
			out int resultSize, // resultSize
			int flags // Flags
	);

	// Import a key, given a CryptoAPI blob
	[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
	public static extern uint ImportKey(
		ProviderHandle provider,// hProvider; the provider returned from e.g. OpenStorageProvider
		IntPtr importKey,// hImportKey; handle to public/private keypair
		string blobType,// pszBlobType; the shape of what we've given
		IntPtr parameterList,// pParameterList
		out KeyHandle key,// phKey [OUT]; wrapper class for handle deriving from SafeHandle for correct cleanup
		[MarshalAs(UnmanagedType.LPArray)]
		byte[] data,// pbData; raw import data
		int dataSize,// cbData; size of the same data
		uint flags// dwFlags; OR'ed NCRYPT_*_FLAGs
	);

	// Open a storage provider
	[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
	public static extern uint OpenStorageProvider(
		// Params documented at 
		// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376246(v=vs.85).aspx
		out ProviderHandle provider, // phProvider [OUT]; resulting wrapper for a handle
		string providerName, // pszProviderName; name of provider we want
		uint flags // dwFlags
	);

	public static void ThrowOnError(uint status) {
		// Any nonzero status is treated as failure, including values that are not errors.
		if (status != 0) {
			uint code = status;
			// The message holds only the status in decimal, so 0x80000000 reads as "2147483648".
			throw new InvalidOperationException(code.ToString());
		}
		return;
	}

	// Wrapper types. MSDN tells us these should be handled this way as they're just opaque pointers really in
	// the underlying DLL's world.

	[SecurityCritical]
	public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {
		public ProviderHandle() : base(true) { }
		/// <summary>
		/// Only zero is invalid here, so a handle equal to -1 still counts as valid and is freed on
		/// release.
		/// </summary>
		public override bool IsInvalid {
			get {
				return (handle == IntPtr.Zero);
			}
		}
		/// <summary>
		/// Returning false for a nonzero status tells SafeHandle that the release failed.
		/// </summary>
		protected override bool ReleaseHandle() {
			// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376262(v=vs.85).aspx
			return FreeObject(handle) == 0;
		}
	}
	[SecurityCritical]
	public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid {
		/// <summary>
		/// True marks the handle as owned, so ReleaseHandle runs on Dispose or finalization.
		/// </summary>
		public KeyHandle() : base(true) { }
		public override bool IsInvalid {
			get {
				return (handle == IntPtr.Zero);
			}
		}
		protected override bool ReleaseHandle() {
			// http://msdn.microsoft.com/en-us/library/windows/desktop/aa376262(v=vs.85).aspx
			return FreeObject(handle) == 0;
		}
	}

	// Basic BLOB shape
	public struct RsaKeyBlobHeader {
		/// <summary>
		/// Six 4-byte fields make a 24-byte header in this order; the size fields are byte counts
		/// of the parts that follow.
		/// </summary>
		public uint Magic;
		public int BitLength;
		public int PublicExponentSize;
		/// <summary>
		/// For example, a BitLength of 2048 gives a ModulusSize of 256 bytes.
		/// </summary>
		public int ModulusSize;
		public int Prime1Size;
		public int Prime2Size;
	}
}
