/*
 * Declares managed bindings to the Windows CNG key storage functions in ncrypt.dll for opening a
 * storage provider, importing a key blob into it and encrypting with the key. Provider and key
 * handles come back in safe handle wrappers that free them with NCryptFreeObject when disposed or
 * finalized. EnsureSuccess turns a nonzero status from these calls into an exception.
 */
using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security;

namespace ncrypt
{
	internal static class API
	{
		[SecurityCritical]
		public sealed class SafeNCryptHandle : SafeHandleZeroOrMinusOneIsInvalid
		{
			public SafeNCryptHandle() : base(true) { }

			public override bool IsInvalid
			{
				// Only zero counts as invalid here, so a handle value of -1 is treated as valid
				// even though the base class name suggests otherwise.
				get { return handle == IntPtr.Zero; }
			}

			protected override bool ReleaseHandle()
			{
				// A nonzero status from NCryptFreeObject makes this return false, which tells the
				// runtime the release failed.
				return NCryptFreeObject( handle ) == 0;
			}
		}

		[SecurityCritical]
		public sealed class SafeNCryptStorageHandle : SafeHandleZeroOrMinusOneIsInvalid
		{
			public SafeNCryptStorageHandle() : base(true) { }

			public override bool IsInvalid
			{
				get { return handle == IntPtr.Zero; }
			}

			protected override bool ReleaseHandle()
			{
				return NCryptFreeObject( handle ) == 0;
			}
		}

		// NCryptFreeObject
		// http://msdn2.microsoft.com/en-us/library/aa375215.aspx
		[DllImport( "ncrypt.dll" )]
		public static extern uint NCryptFreeObject( IntPtr hHandle );

		// NCryptEncrypt
		// http://msdn.microsoft.com/en-us/library/aa375210.aspx
		[DllImport( "ncrypt.dll" )]
		public static extern uint NCryptEncrypt( SafeNCryptHandle hKey,
			[MarshalAs( UnmanagedType.LPArray )] byte[] pbInput, int cbInput, IntPtr pPaddingInfo,
			[MarshalAs( UnmanagedType.LPArray )] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags );

		// NCryptImportKey
		// http://msdn.microsoft.com/en-us/library/aa375214.aspx
		[DllImport( "ncrypt.dll", CharSet = CharSet.Unicode )]
		public static extern uint NCryptImportKey( SafeNCryptStorageHandle hProvider, IntPtr hImportKey,
			string pszBlobType, IntPtr pParameterList, out SafeNCryptHandle hKey,
			[MarshalAs( UnmanagedType.LPArray )] byte[] pbData, int cbData, uint dwFlags );

		// NCryptOpenStorageProvider
		// http://msdn.microsoft.com/en-us/library/aa376276.aspx
		[DllImport( "ncrypt.dll", CharSet = CharSet.Unicode )]
		public static extern uint NCryptOpenStorageProvider( out SafeNCryptStorageHandle hProvider,
			string pszProviderName, uint dwFlags );

		// Ensures success of the call returning the given DWORD/long status.
		public static void EnsureSuccess( uint status )
		{
			// Zero means success; any other status is thrown with its decimal text as the message,
			// so status 5 gives the message "5".
			if ( status != 0 )
#pragma warning disable CA2201 // Do not raise reserved exception types
				throw new System.InvalidOperationException(status.ToString());
#pragma warning restore CA2201 // Do not raise reserved exception types
		}

		/// <summary>
		/// Sequential layout keeps the fields in declared order when the struct is marshaled to
		/// native code.
		/// </summary>
		[StructLayout( LayoutKind.Sequential )]
		public struct BCRYPT_OAEP_PADDING_INFO
		{
			public uint cbSize;
			public int pszAlgId;
			public int cbLabel;
			public int pbLabel;
			public int pcbOutput;
			public int pbOutput;
		}
	}
}
