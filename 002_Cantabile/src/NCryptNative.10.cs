/*
 * Declares Windows CNG calls from ncrypt.dll to open a key storage provider, import a key blob and
 * encrypt with it. Provider and key handles come back wrapped in safe handle classes that free
 * them through NCryptFreeObject, and each call returns a status that ThrowIfError turns into an
 * exception when nonzero.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;
using System.Security;

internal static class NCryptNative
{
    /// <summary>
    /// The new key handle is owned by the returned SafeKeyHandle, and cbData must equal the number
    /// of pbData bytes to read.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptImportKey(
      SafeProviderHandle hProvider,
      nint hImportKey, [MarshalAs(UnmanagedType.LPWStr)]
  string pszBlobType, nint pParameterList, out SafeKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
      int cbData, uint dwFlags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptOpenStorageProvider(
      out SafeProviderHandle phProvider, [MarshalAs(UnmanagedType.LPWStr)]
  string pszProviderName, uint dwFlags);


    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(
      SafeKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, nint padding, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);


    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a minus-one handle would still reach ReleaseHandle.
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
            // Release reports success only when the free call returns status zero.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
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
    public static extern uint NCryptFreeObject(IntPtr hObject);

    public struct KeyBlobHeader
    {
        public uint Version;

        public Int32 Magic;

        public Int32 cbPublicExp;
        public Int32 Flags;
        public Int32 Offset;
        public Int32 Size;

    }

    /// <summary>
    /// A status of 5, for example, throws with the message "5", while zero returns quietly.
    /// </summary>
    public static void ThrowIfError(uint result)
    {
        if (result != 0)
        {
            var native_code = result;
            throw new InvalidOperationException(native_code.ToString());
        }
    }
}
