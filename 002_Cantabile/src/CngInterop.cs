/*
 * Wraps the Windows CNG library ncrypt.dll so managed code can open a key storage provider, import
 * a key from a byte blob and encrypt with that key. The provider handle from
 * NCryptOpenStorageProvider is passed to NCryptImportKey, whose key handle is then passed to
 * NCryptEncrypt. Callers check each returned status with ThrowIfNotSuccess. Both handle types free
 * their native object through NCryptFreeObject when released.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class CngInterop
    {
        [DllImport("ncrypt.dll")]
        public static extern uint NCryptFreeObject(IntPtr hObject);

        /// <summary>
        /// pcbResult receives the number of bytes written to pbOutput, which can be fewer than
        /// cbOutput.
        /// </summary>
        [DllImport("ncrypt.dll")]
        public static extern uint NCryptEncrypt(
          SafeKeyHandle hKey,
          [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
          int cbInput,
          IntPtr pPaddingInfo,
          [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
          int cbOutput,
          out int pcbResult,
          int dwFlags);

        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        public static extern uint NCryptImportKey(
          SafeProviderHandle hProvider,
          IntPtr hImportKey,
          string pszBlobType,
          IntPtr pParameterList,
          out SafeKeyHandle phKey,
          [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
          int cbData,
          uint dwFlags);

        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        public static extern uint NCryptOpenStorageProvider(
          out SafeProviderHandle phProvider,
          string pszProviderName,
          uint dwFlags);

        /// <summary>
        /// Zero is the only success value; any other status throws, with the status number as the
        /// message.
        /// </summary>
        public static void ThrowIfNotSuccess(uint status)
        {
            if (status != 0U)
                throw new InvalidOperationException(status.ToString());
        }

        [SecurityCritical]
        public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public SafeProviderHandle() : base(true)
            {
            }

            /// <summary>
            /// Only zero counts as invalid here, so a handle value of -1 is treated as valid and
            /// will be released.
            /// </summary>
            public override bool IsInvalid
            {
                get
                {
                    return this.handle == IntPtr.Zero;
                }
            }

            /// <summary>
            /// Release succeeds only when NCryptFreeObject returns zero.
            /// </summary>
            protected override bool ReleaseHandle()
            {
                return CngInterop.NCryptFreeObject(this.handle) == 0U;
            }
        }

        [SecurityCritical]
        public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public SafeKeyHandle() : base(true)
            {
            }

            public override bool IsInvalid
            {
                get
                {
                    return this.handle == IntPtr.Zero;
                }
            }

            protected override bool ReleaseHandle()
            {
                return CngInterop.NCryptFreeObject(this.handle) == 0U;
            }
        }

        /// <summary>
        /// As a C# struct, its fields keep declaration order in memory by default.
        /// </summary>
        public struct KeyBlobHeader
        {
            public uint Magic;
            public int Version;
            public int KeyLength;
            public int Flags;
            public int DataLength;
            public int Capacity;
        }
    }
