using System;
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;
using System.Security;

/// <summary>
/// Interop declarations to access the native NCrypt API
/// </summary>
internal static class NCryptNativeMethods {
    /// <summary>
    /// Frees an NCrypt provider or key handle.
    /// </summary>
[DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
public static extern uint NCryptFreeObject(IntPtr handle);

    /// <summary>
    /// Encrypts or formats a clear-text BLOB into an encrypted message by using the specified key.
    /// </summary>
[DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
public static extern uint NCryptEncrypt(SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)]byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)]byte[] output, int outputSize, out int result, int flags);

    /// <summary>
    /// Imports a key BLOB into CNG.
    /// </summary>
[DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode)]
public static extern uint NCryptImportKey(SafeProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out SafeKeyHandle key, [MarshalAs(UnmanagedType.LPArray)]byte[] data, int dataSize, uint flags);

    /// <summary>
    /// Open a handle to a key storage provider.
    /// </summary>
[DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode)]
public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle provider, string providerName, uint flags);

    /// <summary>
    /// Throws if the NCrypt status code indicates failure.
    /// </summary>
    public static void ThrowOnError(uint status) {
        // Every nonzero status is treated as failure, including informational codes the service
        // may return.
        if (status != 0u) {
            // The message carries only the raw status as a decimal number, with no further lookup.
            throw new InvalidOperationException(status.ToString());
        }
    }

    /// <summary>
    /// Safe handle to an NCrypt key.
    /// </summary>
    [SecurityCritical]
    public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// Passing true makes this wrapper own the handle, so it is freed when disposed or
        /// finalized.
        /// </summary>
        public SafeKeyHandle() : base(true) {
        }

        public override bool IsInvalid {
            get {
                // Only zero counts as invalid here, which narrows the base class rule that also
                // rejects -1, so a handle value of -1 would still be passed to NCryptFreeObject.
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle() {
            // A nonzero status from NCryptFreeObject makes ReleaseHandle return false, which the
            // runtime treats as a failed release; the handle is not retried.
            return NCryptFreeObject(handle) == 0u;
        }
    }

    /// <summary>
    /// Safe handle to an NCrypt key storage provider.
    /// </summary>
    [SecurityCritical]
    public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// Passing true gives ownership, so disposing the provider handle calls NCryptFreeObject on
        /// it.
        /// </summary>
        public SafeProviderHandle() : base(true) {
        }

        public override bool IsInvalid {
            get {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle() {
            return NCryptFreeObject(handle) == 0u;
        }
    }

    public struct KeyCreationParams {
        public uint Version;
        public int KeyUsage;
        public int KeyLength;
        public int KeySpec;
        public int Flags;
        public int Reserved;
    }
}
