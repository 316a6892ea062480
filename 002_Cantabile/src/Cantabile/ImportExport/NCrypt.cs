/*
 * Declares bindings to the Windows CNG library ncrypt.dll to open a key storage provider, import a
 * key blob into it and encrypt with the resulting key. Provider and key handles are wrapped in
 * SafeHandle subclasses that free the native object through NCryptFreeObject. ThrowOnError turns
 * any nonzero status from these calls into an exception. NCryptImportKey takes the provider
 * handle, so the provider must be opened first.
 */
using System;
using System.Runtime.InteropServices;

namespace Cantabile.ImportExport;

internal static class NCrypt
{
    public struct NCRYPT_KEY_BLOB_HEADER
    {
        public uint dcAlgID;
        public int cbPublicKeyBlob;
        public int cbPublicKey;
        public int cbPrivateKey;
        public int cbPrivateKeyblob;
        public int cbPrivateKeyblobsize;
    }

    [System.Security.SecurityCritical]
    public sealed class SafeNcryptProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNcryptProviderHandle() : base( true )
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle of -1 would still be passed to
        /// NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        protected override bool ReleaseHandle()
        {
            // Release reports success only when NCryptFreeObject returns a zero status.
            return NCryptFreeObject( handle ) == 0;
        }
    }

    [System.Security.SecurityCritical]
    public sealed class SafeNcryptKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNcryptKeyHandle() : base( true )
        {
        }

        public override bool IsInvalid { get { return handle == IntPtr.Zero; } }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject( handle ) == 0;
        }
    }

    // Helpers
    [DllImport( "ncrypt.dll" )]
    public static extern uint NCryptFreeObject( IntPtr hObject );
    [DllImport( "ncrypt.dll" )]
    public static extern uint NCryptEncrypt( SafeNcryptKeyHandle hKey, [MarshalAs( UnmanagedType.LPArray )] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs( UnmanagedType.LPArray )] byte[] pbOutput, int cbOutput, out int pcbResult,
                                             int dwFlags );
    /// <summary>
    /// Unicode marshalling passes the blob type and provider name as UTF-16 strings.
    /// </summary>
    [DllImport( "ncrypt.dll", CharSet = CharSet.Unicode )]
    public static extern uint NCryptImportKey( SafeNcryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeNcryptKeyHandle phKey,
                                               [MarshalAs( UnmanagedType.LPArray )] byte[] pbData, int cbData, uint dwFlags );
    [DllImport( "ncrypt.dll", CharSet = CharSet.Unicode )]
    public static extern uint NCryptOpenStorageProvider( out SafeNcryptProviderHandle hProvider, string pszProviderName, uint dwFlags );
    /// <summary>
    /// A status of 0 returns quietly, and any other value throws with its decimal text, so
    /// 0x80000000 gives the message "2147483648".
    /// </summary>
    public static void ThrowOnError( uint result )
    {
        if (result != 0)
            throw new System.InvalidOperationException( result.ToString() );
    }
}
