using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

	/// <summary>
	/// Every extern here returns a status that is zero on success, which is why ThrowOnError and
	/// both ReleaseHandle overrides test against zero.
	/// </summary>
	internal static class NCryptNative
	{
		/// <summary>
		/// Represents a safe handle to an NCrypt key.
		/// </summary>
		[SecurityCritical]
		public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
		{
			public SafeNCryptKeyHandle()
				: base(true)
			{
			}

			/// <returns>`true` if the handle is equal to <see cref="F:System.IntPtr.Zero" />; otherwise, `false`.</returns>
			public override bool
				IsInvalid { get { return handle == IntPtr.Zero; } }

			/// <summary>
			/// Frees the handle.
			/// </summary>
			/// <returns>`true` if the handle is released successfully; otherwise, `false`.</returns>
			protected override bool ReleaseHandle()
			{
				// A nonzero NCrypt status makes this return false, which the runtime treats as a
				// failed release rather than throwing.
				return NCryptFreeObject(handle) == 0;
			}
		}

		/// <summary>
		/// Represents a safe handle to the NCrypt Key Storage Provider.
		/// </summary>
		[SecurityCritical]
		public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
		{
			public SafeNCryptProviderHandle()
				: base(true)
			{
			}

			/// <returns>`true` if the handle is equal to <see cref="F:System.IntPtr.Zero" />; otherwise, `false`.</returns>
			public override bool
				IsInvalid { get { return handle == IntPtr.Zero; } }

			/// <summary>
			/// Frees the handle.
			/// </summary>
			/// <returns>`true` if the handle is released successfully; otherwise, `false`.</returns>
			protected override bool ReleaseHandle()
			{
				return NCryptFreeObject(handle) == 0;
			}
		}

		/// <summary>
		/// Six 32-bit fields with no explicit layout attribute, so the struct is sequential and
		/// occupies 24 bytes; keep field order and widths as they are, because native code reads it
		/// by offset.
		/// </summary>
		public struct CryptBufferHeader
		{
			public UInt32 Version;
			public Int32 BufferSize;
			public Int32 BufferType;
			public Int32 Reserved;
			public Int32 Flags;
			public Int32 Padding;
		}

		//
		// NCrypt interop definitions
		//

		[DllImport("ncrypt.dll")]
		public static extern uint
			NCryptFreeObject(IntPtr hObject);

		/// <summary>
		/// pcbResult receives the number of bytes NCrypt wrote, which can be fewer than cbOutput;
		/// callers should trim the output array to it.
		/// </summary>
		[DllImport("ncrypt.dll")]
		public static extern uint
			NCryptEncrypt(
			SafeNCryptKeyHandle hKey,
			[MarshalAs(UnmanagedType.LPArray)] Byte[] pbInput,
			Int32 cbInput,
			IntPtr pPaddingInfo,
			[MarshalAs(UnmanagedType.LPArray)] Byte[] pbOutput,
			Int32 cbOutput,
			out Int32 pcbResult,
			Int32 dwFlags);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		public static extern uint
			NCryptImportKey(
			SafeNCryptProviderHandle hProvider,
			IntPtr hImportKey,
			[MarshalAs(UnmanagedType.LPWStr)]String pszBlobType,
			IntPtr pParameterList,
			out SafeNCryptKeyHandle phKey,
			[MarshalAs(UnmanagedType.LPArray)] Byte[] pbData,
			int cbData,
			UInt32 dwFlags
			);

		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
		public static extern uint
			NCryptOpenStorageProvider(
			out SafeNCryptProviderHandle phProvider,
			[MarshalAs(UnmanagedType.LPWStr)] String pszProviderName,
			UInt32 dwFlags
			);

		public static void
			ThrowOnError(UInt32 status)
		{
			if (status != 0)
			{
				// The message carries only the decimal form of the status code, so callers must
				// parse it to recover the value.
				throw new InvalidOperationException(status.ToString());
			}
		}
	}
