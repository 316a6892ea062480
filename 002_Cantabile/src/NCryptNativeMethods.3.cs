/*
 * Declares the Windows CNG key storage functions in ncrypt.dll and wraps their handles. A caller
 * opens a provider into a SafeNCryptProviderHandle, imports a key blob through it into a
 * SafeNCryptKeyHandle, and encrypts with that key. Each native call returns a status that the
 * caller passes to ThrowIfError. Both handle types free their native objects through
 * NCryptFreeObject.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

internal static class NCryptNativeMethods {

    [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject")]
    public static extern uint NCryptFreeObject(IntPtr hObject);   

    /// <summary>
    /// The output buffer holds outputSize bytes, and result receives the number of bytes the call
    /// produced.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt")]
    public static extern uint NCryptEncrypt(
        SafeNCryptKeyHandle hKey, 
        [MarshalAs(UnmanagedType.LPArray)] byte[] input, 
        int inputSize, 
        IntPtr paddingInfo, 
        [MarshalAs(UnmanagedType.LPArray)] byte[] output, 
        int outputSize, 
        out int result, 
        int flags);

    /// <summary>
    /// The blobType string tells CNG how to read the data bytes, and dataSize gives how many of
    /// them it reads.
    /// </summary>
    [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet = CharSet.Unicode, BestFitMapping = false)]
    public static extern uint NCryptImportKey(
        SafeNCryptProviderHandle hProvider, 
        IntPtr hImportKey, 
        [MarshalAs(UnmanagedType.LPWStr)] String blobType, 
        IntPtr parameterList, 
        out SafeNCryptKeyHandle hKey, 
        [MarshalAs(UnmanagedType.LPArray)] byte[] data, 
        int dataSize, 
        uint flags);

    [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet = CharSet.Unicode, BestFitMapping = false)]
    public static extern uint NCryptOpenStorageProvider(
        out SafeNCryptProviderHandle hProvider, 
        [MarshalAs(UnmanagedType.LPWStr)] String providerName, 
        uint flags);

    /// <summary>
    /// Any nonzero status becomes an InvalidOperationException whose message is the status in
    /// decimal, so status 5 gives the message "5".
    /// </summary>
    public static void ThrowIfError(uint status) {
        if (status != 0) {
            throw new InvalidOperationException(status.ToString());
        }
    }

    public struct NativeKeyInfo {
        public uint Flags;
        public int Size;
        public int Version;
        public int BufferCount;
        public int KeyType;
        public int Reserved;
    }

    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// Passing true marks the wrapper as owner, so it frees the handle when disposed or
        /// finalized.
        /// </summary>
        public SafeNCryptProviderHandle()
            : base(true) {
        }

        public override bool IsInvalid {
            // Only zero counts as invalid here, so a handle value of -1 is still treated as live
            // and freed.
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle() {
            // Returns true only when NCryptFreeObject reports status 0, and false tells the
            // runtime the release failed.
            return NCryptFreeObject(handle) == 0;
        }
         
    }

    [SecurityCritical]
    public sealed class SafeNCryptKeyHandle : Microsoft.Win32.SafeHandles.SafeHandleZeroOrMinusOneIsInvalid {
        /// <summary>
        /// Passing true marks the wrapper as owner of the key handle, so it frees the handle when
        /// disposed or finalized.
        /// </summary>
        public SafeNCryptKeyHandle()
            : base(true) {
        }

        public override bool IsInvalid {
            get { return handle == IntPtr.Zero; }
        }

        protected override bool ReleaseHandle() {
            return NCryptFreeObject(handle) == 0;
        }
    }
}
