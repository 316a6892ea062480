/*
 * Declares bindings to Windows CNG key storage functions in ncrypt.dll, plus handle classes that
 * free native provider and key objects through NCryptFreeObject once released. A provider handle
 * from NCryptOpenStorageProvider is passed to NCryptImportKey, whose key handle is then used by
 * NCryptEncrypt. Each function returns a status code that ThrowIfFailed can check.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative
{
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr hObject);

    /// <summary>
    /// pcbResult receives the number of bytes produced.
    /// </summary>
    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(SafeNCryptKeyHandle hKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput, int cbInput, IntPtr pPaddingInfo, [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput, int cbOutput, out int pcbResult, int dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(SafeNCryptProviderHandle hProvider, IntPtr hImportKey, string pszBlobType, IntPtr pParameterList, out SafeNCryptKeyHandle phKey, [MarshalAs(UnmanagedType.LPArray)] byte[] pbData, int cbData, uint dwFlags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out SafeNCryptProviderHandle phProvider, string pszProviderName, uint dwFlags);

    public static void ThrowIfFailed(uint returnCode)
    {
        // Any nonzero status is an error; the message carries only the code as a decimal number.
        if (returnCode != 0) throw new InvalidOperationException($"{returnCode}");
    }

    [SecurityCritical]
    public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptProviderHandle() : base(true)
        {
        }
        /// <summary>
        /// Only zero counts as invalid, so a handle of -1 would still be released.
        /// </summary>
        public override bool IsInvalid => handle == IntPtr.Zero;
        protected override bool ReleaseHandle()
        {
            // Release succeeds only when NCryptFreeObject reports status zero.
            return NCryptFreeObject(handle) == 0;
        }
    }

    [SecurityCritical]
    public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
    {
        public SafeNCryptKeyHandle() : base(true)
        {
        }
        public override bool IsInvalid => handle == IntPtr.Zero;
        protected override bool ReleaseHandle()
        {
            return NCryptFreeObject(handle) == 0;
        }
    }

    /// <summary>
    /// Sequential layout keeps the declared field order when marshaled.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct NCryptBufferDescBlock
    {
        public uint ulVersion;
        public int cBuffers;
        public int pBuffers;
        public int cbBuffer;
        public int BufferType;
        public int pvBuffer;
    }
}
