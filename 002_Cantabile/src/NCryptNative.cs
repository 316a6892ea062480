/*
 * Declares the ncrypt.dll calls needed to open a key storage provider, import a key blob into it,
 * encrypt with that key and free the native objects. The provider and key handles come back
 * wrapped in safe handle classes, so each object is freed through NCryptFreeObject when its
 * wrapper is disposed or finalized. Callers open a provider first, pass it to the import call, and
 * then pass the resulting key handle to the encrypt call. ThrowIfError turns any nonzero status
 * returned by these calls into an exception.
 */
#nullable disable
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(
      IntPtr handle);

    /// <summary>
    /// resultLength receives the number of bytes the call reports for the output.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
      NCryptNative.SafeKeyHandle key,
      [MarshalAs(UnmanagedType.LPArray)] byte[] input,
      int inputLength,
      IntPtr paddingInfo,
      [MarshalAs(UnmanagedType.LPArray)] byte[] output,
      int outputLength,
      out int resultLength,
      int flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(
      NCryptNative.SafeProviderHandle provider,
      IntPtr importKey,
      string blobType,
      IntPtr parameterList,
      out NCryptNative.SafeKeyHandle key,
      [MarshalAs(UnmanagedType.LPArray), In] byte[] data,
      int dataLength,
      uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(
      out NCryptNative.SafeProviderHandle provider,
      string providerName,
      uint flags);

    /// <summary>
    /// Zero is success for these calls; any other status becomes the exception message, written in
    /// decimal rather than hex.
    /// </summary>
    public static void ThrowIfError(uint status)
    {
        if (status != 0U)
            throw new InvalidOperationException(status.ToString());
    }

    public struct ProtectionInfo
    {
        public uint Size;
        public int Flags;
        public int Version;
        public int Offset;
        public int Length;
        public int Reserved;
    }

    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        /// <summary>
        /// Passing true makes the wrapper own the native key, so ReleaseHandle runs when it is
        /// released.
        /// </summary>
        public SafeKeyHandle()
          : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            // Returning false tells the runtime that freeing the native object failed.
            return NCryptNative.NCryptFreeObject(this.handle) == 0U;
        }

        public override bool IsInvalid
        {
            get
            {
                // Only zero counts as invalid here, so a handle of -1 would be handed to
                // NCryptFreeObject.
                return handle == IntPtr.Zero;
            }
        }
    }

    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeProviderHandle()
          : base(true)
        {
        }

        protected override bool ReleaseHandle()
        {
            return NCryptNative.NCryptFreeObject(this.handle) == 0U;
        }

        public override bool IsInvalid
        {
            get
            {
                return handle == IntPtr.Zero;
            }
        }
    }
}
