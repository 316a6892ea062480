/*
 * Declares Windows CNG (ncrypt.dll) entry points for opening a key storage provider, importing a
 * key blob into it and encrypting with the resulting key, plus safe handle types that free their
 * handle through NCryptFreeObject. A caller opens a provider first, imports a key through that
 * provider handle, then encrypts with the key handle, passing each uint status to ThrowIfError.
 */
using System;
using System.Net.Sockets;
using System.Net.Http;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Collections.Concurrent;
using System.Web;
using System.Runtime.InteropServices;
using System.Diagnostics.CodeAnalysis;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;
using Topten.RichTextKit;
using Topten.JsonKit;
using System.Security;
using System.Net.NetworkInformation;
using SkiaSharp;
using Microsoft.Win32.SafeHandles;

internal static class NCryptInterop {
    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptOpenStorageProvider(out NCryptProviderHandle provider, string providerName, uint flags);

    [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
    public static extern uint NCryptImportKey(NCryptProviderHandle provider, IntPtr importKey, string blobType, IntPtr parameterList, out NCryptKeyHandle key, [MarshalAs(UnmanagedType.LPArray)]
byte[] data, int dataSize, uint flags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptEncrypt(NCryptKeyHandle key, [MarshalAs(UnmanagedType.LPArray)]
byte[] input, int inputSize, IntPtr paddingInfo, [MarshalAs(UnmanagedType.LPArray)]
byte[] output, int outputSize, out int resultSize, int flags);

    [DllImport("ncrypt.dll")]
    public static extern uint NCryptFreeObject(IntPtr handle);

    /// <summary>
    /// Any non-zero status counts as failure, and the message is only the decimal status, so a
    /// result of 5 throws with message "5".
    /// </summary>
    public static void ThrowIfError(uint result) {
        if (result != 0) {
            var error = result;
            throw new InvalidOperationException(error.ToString());
        }
    }

    [SecurityCritical]
    public sealed class NCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public NCryptProviderHandle()
            : base(true) {
        }

        /// <summary>
        /// Only zero counts as invalid here, so a handle value of -1 is treated as live and will
        /// still be released.
        /// </summary>
        public override bool IsInvalid {
            get {
                return handle == IntPtr.Zero;
            }
        }

        /// <summary>
        /// Reports success only when NCryptFreeObject returns status 0.
        /// </summary>
        protected override bool ReleaseHandle() {
            return NCryptFreeObject(handle) == 0;
        }
    }
    [SecurityCritical]
    public sealed class NCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public NCryptKeyHandle()
            : base(true) {
        }

        public override bool IsInvalid {
            get {
                return handle == IntPtr.Zero;
            }
        }

        protected override bool ReleaseHandle() {
            return NCryptFreeObject(handle) == 0;
        }
    }
    public struct KeyProperties
    {
        public UInt32 Flags;
        public Int32 Version;
        public Int32 Size;
        public Int32 Offset;
        public Int32 Count;
        public Int32 Reserved;
    }
}
