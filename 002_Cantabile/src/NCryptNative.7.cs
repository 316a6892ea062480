/*
 * Binds the Windows CNG key-storage functions in ncrypt.dll: open a storage provider, import a key
 * blob into it, and encrypt with the imported key. The provider handle from
 * NCryptOpenStorageProvider must exist before NCryptImportKey can use it. Both handle types own
 * their native objects and free them through NCryptFreeObject when disposed or finalized.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative {
  private const string NcryptDLL = "ncrypt.dll";

  [DllImport(NcryptDLL, CallingConvention = CallingConvention.StdCall)]
  public static extern uint NCryptFreeObject(IntPtr hObject);

  [DllImport(NcryptDLL, CallingConvention = CallingConvention.StdCall)]
  public static extern uint NCryptEncrypt(
      SafeKeyHandle hKey,
      [MarshalAs(UnmanagedType.LPArray)]byte[] pbInput, int cbInput,
      IntPtr paddingInfo,
      [MarshalAs(UnmanagedType.LPArray)]byte[] pbOutput, int cbOutput,
      out int cbResult, int dwFlags);

  /// <summary>
  /// CharSet.Unicode marshals the provider name and blob type as UTF-16 strings, matching the
  /// wide-character CNG entry points.
  /// </summary>
  [DllImport(NcryptDLL, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
  public static extern uint NCryptImportKey(
    SafeProviderHandle hProvider,
    IntPtr hImportKey,
    string pwszBlobType,
    IntPtr pParameterList,
    out SafeKeyHandle phKey,
    [MarshalAs(UnmanagedType.LPArray)]byte[] pbData,
    int cbData,
    uint dwFlags);

  [DllImport(NcryptDLL, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
  public static extern uint NCryptOpenStorageProvider(
      out SafeProviderHandle phProvider,
      string pszProviderName,
      uint dwFlags);

  /// <summary>
  /// Zero is the CNG success status, so any nonzero value throws, with its decimal form as the
  /// message; a status of 5 gives the message "5".
  /// </summary>
  public static void ThrowOnError(uint status) {
    if (status != 0u) {
      throw new InvalidOperationException(status.ToString());
    }
  }

  [SecurityCritical]
  public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid {

    /// <summary>
    /// Passing true makes the handle own the key, so ReleaseHandle runs on dispose or finalization.
    /// </summary>
    public SafeKeyHandle() : base(true) {
    }

    /// <summary>
    /// Only zero counts as invalid here, so a value of -1 is treated as a live handle.
    /// </summary>
    public override bool IsInvalid {
      get {
        return this.handle == System.IntPtr.Zero;
      }
    }

    /// <summary>
    /// Release succeeds only when NCryptFreeObject reports zero.
    /// </summary>
    protected override bool ReleaseHandle() {
      return NCryptNative.NCryptFreeObject(handle) == 0u;
    }
  }

  [SecurityCritical]
  public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid {

    public SafeProviderHandle() : base(true) {
    }

    public override bool IsInvalid {
      get {
        return this.handle == System.IntPtr.Zero;
      }
    }

    protected override bool ReleaseHandle() {
      return NCryptNative.NCryptFreeObject(handle) == 0u;
    }
  }

  public struct KeyEncryptionParameters {
    public uint Size;
    public int InputOffset;
    public int InputLength;
    public int OutputOffset;
    public int OutputLength;
    public int Reserved;
  }
}
