using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Contains interop declarations for the "NCrypt" APIs.
/// </summary>
static class NCryptNative
{
    /// <summary>
    /// Only zero is treated as success. Any nonzero status, including informational codes, is
    /// handled as a failure.
    /// </summary>
    private const uint ERROR_SUCCESS = 0;

    /// <summary>
    /// A SafeHandle class that wraps an NCrypt provider handle.
    /// </summary>
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// The marshaller needs a public parameterless constructor to create this for out
        /// parameters. ownsHandle true makes disposal call ReleaseHandle.
        /// </summary>
        public SafeProviderHandle() : base(ownsHandle: true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, while the base class also rejects -1. A handle value
        /// of -1 is therefore treated as live and passed to NCryptFreeObject on release.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Returning false does not throw. SafeHandle only reports the failed release, and the
            // handle is not retried. This runs once, from Dispose or the finalizer.
            return NCryptFreeObject(handle) == ERROR_SUCCESS;
        }
    }

    /// <summary>
    /// A SafeHandle class that wraps an NCrypt key handle.
    /// </summary>
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// This is created by the marshaller for the out key of NCryptImportKey, so it must stay
        /// parameterless. With ownsHandle true, disposal frees the key.
        /// </summary>
        public SafeKeyHandle() : base(ownsHandle: true)
        {
        }

        /// <summary>
        /// Same narrowing as the provider handle: only zero is invalid, so -1 would still be freed
        /// on release.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // A failed free is reported by returning false and is not retried. The key handle is
            // released independently of the provider it was imported from.
            return NCryptFreeObject(handle) == ERROR_SUCCESS;
        }
    }

    #region Structures

    /// <summary>
    /// Header of a cryptographic key BLOB.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CryptBlobHeader
    {
        /// <summary>
        /// Sequential layout makes declaration order the byte layout passed to native code.
        /// Reordering, adding or retyping fields changes every offset after it.
        /// </summary>
        public uint Size;

        public int Version;

        public int Algorithm;

        public int KeyLength;

        public int Reserved;

        public int Flags;
    }

    #endregion

    #region Import functions

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    /// <summary>
    /// The NCryptFreeObject function frees an NCrypt object. This function can be
    /// called at any time.

    /// WINAPI equivalences:
    /// SECURITY_STATUS
    /// WINAPI
    /// NCryptFreeObject(__in NCRYPT_HANDLE hObject);
    /// </summary>
    /// <param name="handle">[in] The handle of the NCrypt object to be freed.</param>
    /// <returns>ERROR_SUCCESS if the function was successful, or an NTSTATUS winerror.h error code otherwise.</returns>
    public static extern uint NCryptFreeObject(IntPtr handle);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    /// <summary>
    /// The NCryptEncrypt function is the generic encryption function used by a custom
    /// security provider (CSP).

    /// WINAPI equivalences:
    /// SECURITY_STATUS
    /// WINAPI
    /// NCryptEncrypt(
    /// __in NCRYPT_KEY_HANDLE hKey,
    /// __in_bcount_opt(cbInput) PBYTE pbInput,
    /// __in DWORD cbInput,
    /// __in_opt VOID *pPaddingInfo,
    /// __out_bcount_part_opt(cbOutput, *pcbResult) PBYTE pbOutput,
    /// __in DWORD cbOutput,
    /// __out DWORD *pcbResult,
    /// __in DWORD dwFlags);
    /// </summary>
    /// <param name="key">[in] Handle of a key used to encrypt the message. An application obtains this handle from
    /// a call to the NCryptCreatePersistedKey, NCryptOpenKey, or NCryptImportKey function.</param>
    /// <param name="input">[in, optional] Address of the data buffer.</param>
    /// <param name="inputSize">[in] Size, in bytes, of the pbInput buffer.</param>
    /// <param name="paddingInfo">[in, optional] Address of a structure that contains padding information. This parameter
    /// is only used with asymmetric key operations.</param>
    /// <param name="output">[out, optional] Address of the output buffer that receives the encrypted data. If this
    /// parameter is NULL, this function retrieves the size of the buffer needed to contain the encrypted data in
    /// the DWORD value pointed to by the pcbResult parameter.</param>
    /// <param name="outputSize">[in] Size, in bytes, of the pbOutput buffer.</param>
    /// <param name="resultSize">[out] Address of a DWORD variable that receives the number of bytes copied to the
    /// pbOutput buffer. If pbOutput is NULL, the DWORD value receives the size, in bytes, of the required buffer.</param>
    /// <param name="flags">[in] Flags that modify the behavior of this function.</param>
    /// <returns>ERROR_SUCCESS (0x00000000) if the function is successful, or an NTSTATUS error code otherwise.</returns>
    public static extern uint
        NCryptEncrypt(
        SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] input,
        int inputSize,
        IntPtr paddingInfo,
        [MarshalAs(UnmanagedType.LPArray)] byte[] output,
        int outputSize,
        out int resultSize,
        int flags);

    /// <summary>
    /// CharSet.Unicode is required because pszBlobType is an LPCWSTR. ANSI marshalling would pass a
    /// string the provider cannot match.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    /// <summary>
    /// The NCryptImportKey function imports a key from a key BLOB into the specified CNG key
    /// storage provider (KSP) or cryptographic service provider (CSP).

    /// WINAPI equivalences:
    /// SECURITY_STATUS
    /// WINAPI
    /// NCryptImportKey
    /// (__in NCRYPT_PROV_HANDLE       hProvider,
    ///     __in_opt NCRYPT_KEY_HANDLE hImportKey,
    ///     __in LPCWSTR pszBlobType,
    ///     __in_opt NCryptBufferDesc* pParameterList,
    ///     __out NCRYPT_KEY_HANDLE*   phKey,
    ///     __in_bcount(cbData) PBYTE  pbData,
    ///     __in DWORD                 cbData,
    ///     __in DWORD                 dwFlags
    /// );
    /// </summary>
    /// <param name="provider">[in] Handle of the KSP or CSP from which to import the key. Use
    /// NCryptOpenStorageProvider to get a provider handle.</param>
    /// <param name="importKey">[in, optional] Handle of the import key. Required if the key BLOB has been wrapped or
    /// encrypted.</param>
    /// <param name="blobType">[in] Value that identifies the type of key BLOB referenced by the pbData parameter.
    /// This can be one of the format identifiers listed under Remarks.</param>
    /// <param name="parameterList">[in, optional] Address of an NCryptBufferDesc structure that describes other values used by
    /// the function. This parameter typically contains a NCRYPTBUFFER_PKCS_ALG_PARAM-typed buffer that represents
    /// OID strings that indicate algorithms to be used for derivation of the KEK and its initialization vector,
    /// represented by BCRYPT_OID_LIST strings.</param>
    /// <param name="key">[out] Pointer to the address of the NCRYPT_KEY_HANDLE handle for the newly imported key.
    /// On successful return, this parameter points to the new key. On an error return, this parameter is
    /// undefined.</param>
    /// <param name="data">[in, size_is(cbData)] Address of an array of bytes that contains the key BLOB.</param>
    /// <param name="dataSize">[in] Length, in bytes, of the key BLOB data specified in pbData.</param>
    /// <param name="flags">[in] Flags that modify the behavior of this function. This parameter can be one or more of
    /// the following values.</param>
    /// <returns>ERROR_SUCCESS if the function was successful, or an NTSTATUS error code otherwise.</returns>
    public static extern uint
        NCryptImportKey(
        SafeProviderHandle provider,
        IntPtr importKey,
        string blobType,
        IntPtr parameterList,
        out SafeKeyHandle key,
        [MarshalAs(UnmanagedType.LPArray)] byte[] data,
        int dataSize,
        uint flags);

    /// <summary>
    /// Unicode marshalling matches LPCWSTR. A null providerName is passed as a native NULL.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    /// <summary>
    /// The NCryptOpenStorageProvider function loads and initializes a storage provider.
    ///
    /// WINAPI equivalences:
    /// SECURITY_STATUS
    /// WINAPI
    /// NCryptOpenStorageProvider(
    ///     __out NCRYPT_PROV_HANDLE *phProvider,
    ///     __in_opt LPCWSTR pszProviderName,
    ///     __in DWORD dwFlags);
    /// </summary>
    /// <param name="provider">[out] Pointer to an NCRYPT_PROV_HANDLE variable that recieves a handle to the storage provider.</param>
    /// <param name="providerName">[in] Null-terminated Unicode string that specifies the name of the storage provider.</param>
    /// <param name="flags">[in] Flags that modify the behavior of this function. This parameter can be set to zero or
    /// to one of the following values. For details on this value, see
    /// http://msdn2.microsoft.com/en-us/library/aa376246.aspx</param>
    /// <returns>ERROR_SUCCESS if the function was successful, or an NTSTATUS error code otherwise.</returns>
    public static extern uint NCryptOpenStorageProvider(
        out SafeProviderHandle provider,
        string providerName,
        uint flags);

    #endregion

    /// <summary>
    /// The message is the status in decimal, so 0x80000000 appears as "2147483648". Convert it back
    /// to hex to look it up.
    /// </summary>
    public static void ThrowIfNtStatusFailed(uint status)
    {
        // This throws for every nonzero value, so callers cannot pass through a status they expect
        // and tolerate.
        if (status != ERROR_SUCCESS)
            throw new InvalidOperationException(status.ToString());
    }
}
