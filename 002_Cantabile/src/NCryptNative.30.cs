/*
 * Declares Windows CNG (ncrypt.dll) calls and handle wrappers for opening a storage provider,
 * importing a key blob through that provider handle, and encrypting with the resulting key handle.
 * ThrowOnError turns a returned status into an exception, and both handle types free themselves
 * through NCryptFreeObject when disposed or finalized.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

internal static class NCryptNative {
  /// <summary>
  /// Sequential layout keeps the fields in declared order for native interop.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct KeyBufferDescriptor {
    public UInt32 Version;
    public Int32 Mode;
    public Int32 Type;
    public Int32 Offset;
    public Int32 Capacity;
    public Int32 Flags;
  }

  [DllImport("ncrypt.dll")]
  public static extern UInt32 NCryptFreeObject(
      IntPtr handle
  );

  [DllImport("ncrypt.dll")]
  public static extern UInt32 NCryptEncrypt(
      SafeKeyHandle key,
      [MarshalAs(UnmanagedType.LPArray)] byte[] input,
      int inputSize,
      IntPtr paddingInfo,
      [MarshalAs(UnmanagedType.LPArray)] byte[] output,
      int outputSize,
      out int resultSize,
      int flags
  );

  /// <summary>
  /// The Unicode charset passes the blob type name as a UTF-16 string.
  /// </summary>
  [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
  public static extern UInt32 NCryptImportKey(
      SafeProviderHandle provider,
      IntPtr importKey,
      string blobType,
      IntPtr parameterList,
      out SafeKeyHandle key,
      [MarshalAs(UnmanagedType.LPArray)] byte[] data,
      int dataSize,
      uint flags
  );

  [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
  public static extern UInt32 NCryptOpenStorageProvider(
      out SafeProviderHandle provider,
      string providerName,
      uint flags
  );

  /// <summary>
  /// Zero means success; any other status, such as 5, throws with its decimal text "5" as the
  /// message.
  /// </summary>
  public static void ThrowOnError(UInt32 errorCode)
  {
    if (errorCode != 0)
    {
      var err = errorCode;
      throw new InvalidOperationException(err.ToString());
    }
  }

  [SecurityCritical]
  public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
  {
    public SafeProviderHandle() : base(true) { }

    /// <summary>
    /// Only zero counts as invalid here, so a handle of -1 would still be released.
    /// </summary>
    public override bool IsInvalid => handle == IntPtr.Zero;

    /// <summary>
    /// Release succeeds only when NCryptFreeObject reports status zero.
    /// </summary>
    protected override bool ReleaseHandle()
    {
      return NCryptFreeObject(this.handle) == 0;
    }
  }

  [SecurityCritical]
  public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
  {
    public SafeKeyHandle() : base(true) { }

    public override bool IsInvalid => handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
      return NCryptFreeObject(handle) == 0;
    }
  }
}
