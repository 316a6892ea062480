/*
 * Declares bindings to the Windows CNG key storage library (ncrypt.dll) for opening a storage
 * provider, importing a key blob into it and encrypting bytes with the imported key. The provider
 * handle from NCryptOpenStorageProvider is passed to NCryptImportKey, whose key handle is then
 * passed to NCryptEncrypt. Both handle types release through NCryptFreeObject. Each call returns a
 * status code that ThrowOnError can turn into an exception.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32.SafeHandles;

static class NcryptNativeMethods
{
    #region DLL Imports

    [DllImport( "ncrypt.dll", EntryPoint = "NCryptFreeObject" )]
    public static extern uint NCryptFreeObject( IntPtr hObject );

    /// <summary>
    /// pcbResult receives the number of bytes the call reports, and pPaddingInfo is a raw pointer,
    /// so IntPtr.Zero passes no padding structure.
    /// </summary>
    [DllImport( "ncrypt.dll", EntryPoint = "NCryptEncrypt" )]
    public static extern uint NCryptEncrypt(
        SafeNcryptKeyHandle hKey,
        [MarshalAs( UnmanagedType.LPArray )]
        byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs( UnmanagedType.LPArray )]
        byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags );

    [DllImport( "ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptImportKey" )]
    public static extern uint NCryptImportKey(
        SafeNcryptProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out SafeNcryptKeyHandle phKey,
        [MarshalAs( UnmanagedType.LPArray )]
        byte[] pbData,
        int cbData,
        uint dfwFlags );

    [DllImport( "ncrypt.dll", CharSet = CharSet.Unicode, EntryPoint = "NCryptOpenStorageProvider" )]
    public static extern uint NCryptOpenStorageProvider(
        out SafeNcryptProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags );

    /// <summary>
    /// Sequential layout keeps the six 4-byte fields in declared order, giving a 24-byte header.
    /// </summary>
    [StructLayout( LayoutKind.Sequential )]
    public struct KeyBlobHeader
    {
        public uint Magic;
        public int Version;
        public int KeyLength;
        public int Flags;
        public int Reserved;
        public int Unused;
    }

    [SecurityCritical]
    public sealed class SafeNcryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNcryptKeyHandle()
            : base( true ) { }

        /// <summary>
        /// Overrides the base check so only zero counts as invalid; a handle of -1 is treated as
        /// valid and would be released.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return ( ( ( System.IntPtr )( handle ) ) == System.IntPtr.Zero );
            }
        }

        /// <summary>
        /// Release counts as successful only when NCryptFreeObject returns status 0.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return ( NCryptFreeObject( handle ) == 0 );
        }
    }

    [SecurityCritical]
    public sealed class SafeNcryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNcryptProviderHandle()
            : base( true ) { }

        public override bool IsInvalid
        {
            get
            {
                return ( ( ( System.IntPtr )( handle ) ) == System.IntPtr.Zero );
            }
        }

        protected override bool ReleaseHandle()
        {
            return ( NCryptFreeObject( handle ) == 0 );
        }
    }

    #endregion

    /// <summary>
    /// Any nonzero status throws, with the status printed as a decimal number as the message.
    /// </summary>
    public static void ThrowOnError( uint status )
    {
        if ( status != 0 )
        {
            throw new InvalidOperationException( status.ToString() );
        }
    }
}
