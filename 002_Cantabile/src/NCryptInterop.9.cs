/*
 * Declares bindings into ncrypt.dll for opening a CNG storage provider, importing a key blob into
 * it and encrypting with the resulting key, plus SafeHandle wrappers that free provider and key
 * handles through NCryptFreeObject. A caller opens a provider, passes that handle to
 * NCryptImportKey to obtain a key handle, then hands the key to NCryptEncrypt. The native calls
 * return uint status codes that ThrowIfError converts into exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

static class NCryptInterop
{
    // Helper to handle the return value
    public static void ThrowIfError(uint result)
    {
        // Zero means success; any other status becomes the exception message as its decimal text.
        if (result != 0)
            throw new InvalidOperationException(result.ToString());
    }


    // Win32 API Imports
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    public struct CngParameters
    {
        public uint Magic;
        public int Size;
        public int Offset;
        public int Length;
        public int Flags;
        public int Count;
    }
    [SecurityCritical]
    public sealed class SafeKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only a zero handle counts as invalid here.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle()
        {
            // Release reports success only when NCryptFreeObject returns a zero status.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
            : base(true)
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

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
       SafeKeyHandle hKey,
       [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
       int cbInput,
       IntPtr pPaddingInfo,
       [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
       int cbOutput,
       out int pcbResult,
       int dwFlags
   );

    /// <summary>
    /// The string is marshalled as UTF-16 because of CharSet.Unicode, and the out SafeKeyHandle
    /// owns the new key so disposing it frees the key.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeProviderHandle hProvider,
        IntPtr hImportKey,
        String pszBlobType,
        IntPtr pParameterList,
        out SafeKeyHandle phKey,
        [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
        int cbData,
        uint dwFlags
    );

     [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle phProvider, String pszProviderName, uint dwFlags);
}
