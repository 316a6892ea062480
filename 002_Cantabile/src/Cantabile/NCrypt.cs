/*
 * Declares Windows CNG calls to open a key storage provider, import a key blob into it, encrypt
 * with that key and free either object. The expected order is provider first, then key import
 * against that provider, then encryption with the key. Both handle types release themselves
 * through NCryptFreeObject. CheckResult turns any failing status code into an exception.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Cantabile
{
    internal static class NCrypt
    {
        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        public static extern uint NCryptOpenStorageProvider(out ProviderHandle provider, string providerName, uint flags);

        [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
        public static extern uint NCryptImportKey(ProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out KeyHandle key,
                                                         [MarshalAs(UnmanagedType.LPArray)]byte[] data, int dataSize, uint flags);

        [DllImport("ncrypt.dll")]
        public static extern uint NCryptFreeObject(IntPtr handle);

        [DllImport("ncrypt.dll")]
        public static extern uint NCryptEncrypt(KeyHandle key, [MarshalAs(UnmanagedType.LPArray)]byte[] input, int inputSize, IntPtr paddingInfo,
                                                        [MarshalAs(UnmanagedType.LPArray)]byte[] output, int outputSize, out int resultSize, int flags);

        /// <summary>
        /// Zero is the success status, so any other value throws with its decimal number as the
        /// message.
        /// </summary>
        public static void CheckResult(uint result)
        {
            if (result!=0) throw new InvalidOperationException(result.ToString());
        }

        [SecurityCritical]
        public sealed class KeyHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public KeyHandle() : base(true) { }

            /// <summary>
            /// Only zero counts as invalid here, while the base class would also reject minus one.
            /// </summary>
            public override bool IsInvalid
            {
                get { return this.handle == IntPtr.Zero; }
            }

            /// <summary>
            /// Release succeeds only when NCryptFreeObject returns a zero status.
            /// </summary>
            protected override bool ReleaseHandle()
            {
                return NCryptFreeObject(this.handle) == 0;
            }
        }

        [SecurityCritical]
        public sealed class ProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public ProviderHandle() : base(true) { }

            public override bool IsInvalid
            {
                get { return this.handle == IntPtr.Zero; }
            }

            protected override bool ReleaseHandle()
            {
                return NCryptFreeObject(this.handle) == 0;
            }
        }

        /// <summary>
        /// Sequential layout keeps the fields in declared order to mirror the fixed header of a CNG
        /// RSA key blob. The size fields give the byte lengths of the parts that follow the header.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RsaKeyBlob 
        {
            public uint Magic;
            public int BitLength;
            public int PublicExponentSize;
            public int ModulusSize;
            public int Prime1Size;
            public int Prime2Size;
        }
    }
}
