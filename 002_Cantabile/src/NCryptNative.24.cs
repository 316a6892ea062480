/*
 * Declares Windows CNG calls from ncrypt.dll that open a key storage provider, import a key blob
 * into it and encrypt bytes with the resulting key. Provider and key handles come back wrapped in
 * safe-handle classes that free themselves through NCryptFreeObject when disposed. Each native
 * call returns a status code, which ThrowIfError turns into an exception.
 */
using System;
using System.Runtime.InteropServices;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle hProvider, string pszProviderName, uint dwFlags);

    [System.Security.SecurityCritical]
    public sealed class SafeNCryptProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle() : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so this replaces the base check that would also reject
        /// minus one.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            // Release succeeds only when NCryptFreeObject returns status zero; any other status is
            // reported to the runtime as a failed release.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// The lengths are passed apart from the arrays, so cbInput and cbOutput must match the bytes
    /// to be read and written; pcbResult receives the count produced.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        SafeNCryptKeyHandle hKey,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeNCryptProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out SafeNCryptKeyHandle phKey,
        [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray)] byte[] pbData,
        int cbData,
        uint dwFlags);

    [System.Security.SecurityCritical]
    public sealed class SafeNCryptKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle() : base(true)
        {
        }

        /// <summary>
        /// Uses the same zero-only validity rule as the provider handle.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;

        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    public struct CryptBufferDescriptor
    {
        public uint Version;

        public int Count;
        public int Size;
        public int Offset;
        public int Type;
        public int Reserved;
    }

    public static void ThrowIfError(uint result)
    {
        // Zero means success; any other status is thrown with its decimal value as the message, so
        // status 5 gives "5".
        if (result != 0)
            throw new InvalidOperationException(result.ToString());
    }
}
