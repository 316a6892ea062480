using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

/// <summary>
/// Holds the P/Invoke signatures and the safe handle types that own the provider and key handles
/// the imports return.
/// </summary>
internal static class CngNativeMethods
{
    /// <summary>
    /// C# wrapper for the native NCryptFreeObject method.
    /// </summary>
    /// <param name="hObject">Handle of the object to free.</param>
    /// <returns>Returns 0 if successful, or an error code otherwise.</returns>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(
        IntPtr hObject);


    /// <summary>
    /// C# wrapper for the native NCryptEncrypt method.
    /// </summary>
    /// <param name="hKey">Handle of the key to use to encrypt the data.</param>
    /// <param name="pbInput">Data to encrypt.</param>
    /// <param name="cbInput">Length, in bytes of the data to encrypt.</param>
    /// <param name="pPaddingInfo">Padding scheme to use. Can be NULL if no padding is used.</param>
    /// <param name="pbOutput">Buffer that receives the encrypted data.</param>
    /// <param name="cbOutput">Length in bytes of buffer pointed to by pbOutput.</param>
    /// <param name="pcbResult">Number of bytes copied into pbOutput buffer.</param>
    /// <param name="dwFlags">Flags that affect the method.</param>
    /// <returns>Returns 0 if successful, or an error code otherwise.</returns>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        CngNativeMethods.SafeKeyHandle hKey,
        [MarshalAs(UnmanagedType.LPArray)]
        byte[] pbInput,
        int cbInput,
        IntPtr pPaddingInfo,
        [MarshalAs(UnmanagedType.LPArray)]
        byte[] pbOutput,
        int cbOutput,
        out int pcbResult,
        int dwFlags);

    /// <summary>
    /// C# wrapper for the native NCryptImportKey method.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
        CngNativeMethods.SafeProviderHandle hProvider,
        IntPtr hImportKey,
        string pszBlobType,
        IntPtr pParameterList,
        out CngNativeMethods.SafeKeyHandle phKey,
        [MarshalAs(UnmanagedType.LPArray)]
        byte[] pbData,
        int cbData,
        uint dwFlags);

    /// <summary>
    /// C# wrapper for the native NCryptOpenStorageProvider method.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
        out CngNativeMethods.SafeProviderHandle phProvider,
        string pszProviderName,
        uint dwFlags);

    /// <summary>
    /// Turns any nonzero status into an exception whose message is the status as a decimal number,
    /// so callers can check every call the same way.
    /// </summary>
    public static void ThrowIfError(uint status)
    {
        if (status != 0)
            throw new InvalidOperationException(status.ToString());
    }
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes this wrapper own the native handle, so the handle is freed when the
        /// wrapper is disposed or finalized.
        /// </summary>
        public SafeProviderHandle()
            : base(true)
        {
        }

        /// <summary>
        /// Narrows the base rule: only zero counts as invalid, so a handle of -1 is passed to
        /// ReleaseHandle and freed like any other value.
        /// </summary>
        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Same freeing path as the key handle; the runtime calls this at most once, after the last
        /// use of the handle ends.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0u;
        }
    }
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeKeyHandle()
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

        /// <summary>
        /// Frees the key handle through NCryptFreeObject; any nonzero status returns false, which
        /// the runtime reports as a failed release.
        /// </summary>
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0u;
        }
    }
    /// <summary>
    /// Fields stay in declaration order with sequential layout: a uint followed by five ints, 24
    /// bytes in total.
    /// </summary>
    public struct BufferHeader
    {
        public uint Version;
        public int Length;
        public int Offset;
        public int Flags;
        public int Reserved;
        public int Capacity;
    }
}
