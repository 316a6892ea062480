/// <summary>
/// Declares Windows CNG key-storage calls from ncrypt.dll for opening a storage provider, importing
/// a key blob into it, encrypting with the imported key and freeing objects. A provider handle from
/// NCryptOpenStorageProvider is passed to NCryptImportKey, whose key handle then goes to
/// NCryptEncrypt. Both handle types free themselves through NCryptFreeObject when disposed or
/// finalized. ThrowIfError turns a nonzero status into an exception.
/// </summary>
internal static class NCryptNative
{
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
	public static extern uint NCryptFreeObject(System.IntPtr handle);

	/// <summary>
	/// resultSize receives the number of bytes CNG reports for the output, and outputSize should
	/// not exceed output.Length.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
	public static extern uint NCryptEncrypt(SafeKeyHandle key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] input, int inputSize, System.IntPtr paddingInfo, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] output, int outputSize, out int resultSize, int flags);

	/// <summary>
	/// importKey is a raw pointer, so IntPtr.Zero can be passed when the blob is not wrapped by
	/// another key.
	/// </summary>
	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public static extern uint NCryptImportKey(SafeProviderHandle provider, System.IntPtr importKey, string blobType, System.IntPtr parameterList, out SafeKeyHandle key, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] data, int dataSize, uint flags);

	[System.Runtime.InteropServices.DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
	public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);

	/// <summary>
	/// Zero means success, and any other status becomes an exception whose message is the status in
	/// decimal, so status 5 gives "5".
	/// </summary>
	public static void ThrowIfError(uint status) {
		if (status != 0) {
			uint error = status;
			throw new System.InvalidOperationException(error.ToString());
		}
	}

	[System.Security.SecurityCritical]
	public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
		public SafeKeyHandle() : base(ownsHandle: true) {
		}

		/// <summary>
		/// Only zero counts as invalid here, so the base class's -1 check no longer applies.
		/// </summary>
		public override bool IsInvalid {
			get {
				return (handle == global::System.IntPtr.Zero);
			}
		}

		/// <summary>
		/// Returns true only when NCryptFreeObject reports status 0.
		/// </summary>
		protected override bool ReleaseHandle() {
			return (NCryptNative.NCryptFreeObject(handle) == 0);
		}
	}

	[System.Security.SecurityCritical]
	public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
		public SafeProviderHandle() : base(ownsHandle: true) {
		}

		public override bool IsInvalid {
			get {
				return (handle == global::System.IntPtr.Zero);
			}
		}

		protected override bool ReleaseHandle() {
			return (NCryptNative.NCryptFreeObject(handle) == 0);
		}
	}

	public struct KeyStorageInfo {
		public uint Flags;
		public int Size;
		public int Length;
		public int Offset;
		public int Capacity;
		public int Count;
	}
}
