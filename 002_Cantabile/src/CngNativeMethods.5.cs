using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// All return values are raw status codes; pass them to ThrowOnError after each call to turn
/// failures into exceptions.
/// </summary>
internal static class CngNativeMethods
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order so the struct can be passed to native
    /// code field by field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct CngBufferDescriptor
    {
        public uint Version;
        public int BufferCount;
        public int BufferSize;
        public int BufferType;
        public int Reserved;
        public int Flags;
    }

    [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediately", Justification = "The native code will not call this DLL because of the call stack")]
    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, string pszProviderName, uint dwFlags);

    [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediately", Justification = "The native code will not call this DLL because of the call stack")]
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle hProvider,       //NCRYPT_PROV_HANDLE hProvider = A handle that represents the CNG key storage provider (KSP) to use
        IntPtr hImportKey,                  //NCRYPT_KEY_HANDLE hImportKey = For internal use only. Must be NULL.
        string pszBlobType,                 //LPCWSTR pszBlobType = A pointer to a null terminated string that contains the type of key BLOB to import
        IntPtr pParameterList,              //NCryptBufferDesc *pParameterList = NULL
        out SafeKeyHandle hKey,             //NCRYPT_KEY_HANDLE *phKey  = Returns a handle to the newly created key.
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,                      //PBYTE pbData = A pointer to a buffer that contains key data. 
        int cbData,                         //DWORD cbData = The size, in bytes, of the pbData buffer
        uint dwFlags);                      //DWORD dwFlags = Flags that modify the behavior of this function. 

    // Return type is really in SECURITY_STATUS
    [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediately", Justification = "The native code will not call this DLL because of the call stack")]
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        SafeKeyHandle hKey,                  //NCRYPT_KEY_HANDLE hKey  = The key to use for encryption. 
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,                     //Ptr to a buffer that contains the plaintext to be encrypted. 
        int cbInput,                         //DWORD cbInput = The size, in bytes, of the plaintext contained in the pbInput buffer. 
        IntPtr pPaddingInfo,                 //VOID *pPaddingInfo  = Ptr to a structure that contains information about the padding mode to be used if padding is selected. If OAEP is selected, the pPaddingInfo parameter must be a pointer to a BCRYPT_OAEP_PADDING_INFO structure 
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,                    //PBYTE pbOutput  = Ptr to a buffer that receives the ciphertext. If this parameter is NULL, the number of bytes required for the encrypted form of the plaintext is returned in the pcbResult parameter
        int cbOutput,                        //DWORD cbOutput  = The size, in bytes, of the pbOutput buffer. If the pbOutput parameter is NULL, this parameter must be zero
        out int pcbResult,                   //DWORD *pcbResult  = Ptr to a DWORD variable that receives the number of bytes copied to the pbOutput buffer
        int dwFlags );                       //DWORD dwFlags = Flags that modify the behavior of this function.

    public static void ThrowOnError(uint error)
    {
        // Native CNG calls return zero on success, so any non-zero status becomes an exception and
        // callers need no check of their own.
        if (error != 0)
        {
            var error2 = error;
            // The message carries only the decimal form of the status, so a hexadecimal status
            // must be converted before it is looked up.
            throw new InvalidOperationException(error2.ToString());
        }
    }

    [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediately", Justification = "The native code will not call this DLL because of the call stack")]
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public extern static uint NCryptFreeObject(IntPtr hObject);

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes the SafeHandle own the native handle, so ReleaseHandle frees it when
        /// the object is disposed or finalized.
        /// </summary>
        public SafeProviderHandle() : base(true) { }

        #region SafeHandleZeroOrMinusOneIsInvalid Members
        [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediately", Justification = "The native code will not call this DLL because of the call stack")]
        public override bool IsInvalid
        {
            get
            {
                // Only zero counts as invalid here, unlike the base class, which also rejects -1,
                // so a handle value of -1 would still reach NCryptFreeObject on release.
                return handle == IntPtr.Zero;
            }
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediately", Justification = "The native code will not call this DLL because of the call stack")]
        protected override bool ReleaseHandle()
        {
            // Runs once when the SafeHandle is disposed or finalized; returning false on a
            // non-zero status tells the runtime the release failed instead of throwing from a
            // finalizer.
            uint retVal = NCryptFreeObject(handle);
            return (retVal == 0);
        }
        #endregion
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Owns the key handle in the same way; the out parameter of NCryptImportKey fills it, so a
        /// failed import leaves it invalid and it is never freed.
        /// </summary>
        public SafeKeyHandle() : base(true) { }
        #region SafeHandleZeroOrMinusOneIsInvalid Members
        [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediately", Justification = "The native code will not call this DLL because of the call stack")]
        public override bool IsInvalid
        {
            get
            {
                // Same zero-only rule as the provider handle, so both handle kinds treat -1 alike.
                return (this.handle == IntPtr.Zero);
            }
        }

        [SuppressMessage("Microsoft.Interoperability", "CA1404:CallGetLastErrorImmediately", Justification = "The native code will not call this DLL because of the call stack")]
        protected override bool ReleaseHandle()
        {
            // Keys and providers are freed through the same NCryptFreeObject entry point; the key
            // handle is released on its own and does not release the provider it came from.
            uint retVal = NCryptFreeObject(handle);
            return (retVal == 0);
        }
        #endregion
    }
}
