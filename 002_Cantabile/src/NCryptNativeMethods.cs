using System;
using System.Security;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Interop definitions for NCrypt functions
/// See http://msdn.microsoft.com/en-us/library/windows/desktop/aa376210.aspx
/// </summary>
internal static class NCryptNativeMethods
{
    /// <summary>
    /// Sequential layout keeps the fields in declared order so the struct matches a native buffer
    /// descriptor when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct KeyBuffer
    {
        public uint Version;
        public int Size;
        public int Type;
        public int Offset;
        public int Length;
        public int Capacity;
    }

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(
        [In]
            System.IntPtr hObject);

    public static void ThrowOnError(uint result)
    {
        // Every nonzero value is treated as failure, so this fits only calls whose success code is
        // zero, as the NCrypt functions here return.
        if (result != 0)
        {
            // The exception message is the status code printed as a decimal number, so a caller
            // must read the message text to learn which status came back.
            var ex = result.ToString();
            throw new System.InvalidOperationException(ex);
        }
    }

    /// <summary>
    /// A key handle obtained using NCryptImportKey.
    /// </summary>
    [SecurityCritical]
    public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes the handle own the native object, so disposal or finalization frees
        /// it exactly once.
        /// </summary>
        public SafeNCryptKeyHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            // Only a zero handle counts as invalid here, so a handle of -1 would be passed to
            // NCryptFreeObject on release, unlike the base class rule.
            get { return (handle == System.IntPtr.Zero); }
        }

        protected override bool ReleaseHandle()
        {
            // A nonzero status from NCryptFreeObject makes this return false, which the runtime
            // treats as a failed release; no exception is raised from the finalizer path.
            return (NCryptFreeObject(this.handle) == 0);
        }
    }


    /// <summary>
    /// A provider handle obtained using NCryptOpenStorageProvider.
    /// </summary>
    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle() : base(true)
        {
        }

        public override bool IsInvalid
        {
            get { return (handle == System.IntPtr.Zero); }
        }

        protected override bool ReleaseHandle()
        {
            return (NCryptFreeObject(this.handle) == 0);
        }
    }

    /// <summary>
    /// NCrypt wrapper for NCryptEncrypt.
    /// </summary>
    /// <param name="hKey">key handle</param>
    /// <param name="pbInput">data to encrypt</param>
    /// <param name="cbInput">length of data to encrypt</param>
    /// <param name="pPaddingInfo">padding type</param>
    /// <param name="pbOutput">buffer to hold encrypted content</param>
    /// <param name="cbOutput">length of output buffer</param>
    /// <param name="pcbResult">[OUT] size of data written to output buffer</param>
    /// <param name="dwFlags">encryption flags</param>
    /// <returns>error code</returns>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
        SafeNCryptKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)]
            byte[] pbInput,
        int cbInput,
        System.IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)]
            byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags);

    /// <summary>
    /// NCrypt wrapper for NCryptImportKey.
    /// </summary>
    /// <param name="hProvider">provider</param>
    /// <param name="hImportKey">key used to decrypt the blob - pass null for a plain public/private key blob</param>
    /// <param name="blobType">Type of native blob BCRYPT_RSAPUBLIC_BLOB</param>
    /// <param name="parameters">not needed - just pass null</param>
    /// <param name="phKey">[out] key handle</param>
    /// <param name="pbData">data for key - use a byte[]</param>
    /// <param name="cbData">length of data</param>
    /// <param name="dwFlags">flags</param>
    /// <returns>error code</returns>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        SafeNCryptProviderHandle hProvider,
        System.IntPtr hImportKey, // hard to get instance
        string blobType,
        System.IntPtr parameters, // hard to get instance
        out SafeNCryptKeyHandle phKey,
        [MarshalAs(UnmanagedType.LPArray)]
            byte[] pbData,
        int cbData,
        uint dwFlags);

    /// <summary>
    /// Unicode char set makes the provider name marshal as a UTF-16 string, as the wide-character
    /// native entry point expects.
    /// </summary>
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeNCryptProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags);
}
