/*
 * Declares the ncrypt.dll calls needed to open a key storage provider, import a key blob into it,
 * encrypt with the resulting key and free native objects. NCryptOpenStorageProvider yields a
 * provider handle, which NCryptImportKey takes to produce a key handle, which NCryptEncrypt then
 * takes. Both handle classes free their native object through NCryptFreeObject when disposed or
 * finalized. ThrowOnError turns any nonzero status from these calls into an exception.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Native NCrypt (CNG) API declarations
/// </summary>
internal static class NCryptNative
{
    /// <summary>
    /// Both handle classes call this from ReleaseHandle and treat a return of zero as success.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// pcbResult receives the number of bytes the call reports, and cbOutput should match the
    /// length of pbOutput.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(SafeKeyHandle hKey,
                                            [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
                                            int cbInput,
                                            IntPtr pPaddingInfo,
                                            [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
                                            int cbOutput,
                                            out int pcbResult,
                                            int dwFlags);

    /// <summary>
    /// The key handle returned in phKey is owned by a SafeKeyHandle, so it is freed when that
    /// wrapper is disposed.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeProviderHandle hProvider,
                                              IntPtr hImportKey,
                                              string pszBlobType,
                                              IntPtr pParameterList,
                                              out SafeKeyHandle phKey,
                                              [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
                                              int cbData,
                                              uint dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider,
                                                        string pszProviderName,
                                                        uint dwFlags);

    /// <summary>
    /// Throws an exception if an NCrypt call returned a failure status
    /// </summary>
    /// <param name="status">The status code returned by the NCrypt call</param>
    public static void ThrowOnError(uint status)
    {
        // The exception message is the status as a plain decimal number, so it must be converted
        // to hex to compare it with NTSTATUS or HRESULT tables.
        if (status != 0)
            throw new InvalidOperationException(status.ToString());
    }

    /// <summary>
    /// Safe handle to an NCrypt storage provider
    /// </summary>
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes this wrapper own the native handle, so ReleaseHandle runs on dispose
        /// or finalization.
        /// </summary>
        public SafeProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get
            {
                // Only zero counts as invalid here, so a handle value of -1 would still be
                // released.
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Safe handle to an NCrypt key
    /// </summary>
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true gives this wrapper ownership of the key, so ReleaseHandle frees it.
        /// </summary>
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
    /// C# structs use sequential layout by default, so the field order here is the order used when
    /// marshaled.
    /// </summary>
    public struct BlobHeader
    {
        public uint Size;
        public int Flags;
        public int Kind;
        public int Offset;
        public int Length;
        public int Capacity;
    }
}
