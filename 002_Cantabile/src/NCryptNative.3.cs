/*
 * Wraps Windows CNG key-storage calls from ncrypt.dll: a caller opens a storage provider, imports
 * a key blob into it, then encrypts with the returned key handle. Provider and key handles free
 * themselves through NCryptFreeObject when disposed or finalized, and ThrowIfError turns any
 * nonzero status into an exception.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

#nullable disable
internal static class NCryptNative
{
  [DllImport("ncrypt.dll", CharSet = CharSet.None, ExactSpelling = false)]
  public static extern uint NCryptFreeObject(IntPtr hObject);

  [DllImport("ncrypt.dll", CharSet = CharSet.None, ExactSpelling = false)]
  public static extern uint NCryptEncrypt(
    NCryptNative.SafeKeyHandle hKey,
    [MarshalAs(UnmanagedType.LPArray)] byte[] pbInput,
    int cbInput,
    IntPtr pPaddingInfo,
    [MarshalAs(UnmanagedType.LPArray)] byte[] pbOutput,
    int cbOutput,
    out int pcbResult,
    int dwFlags);

  /// <summary>
  /// CharSet.Unicode marshals the blob type name as a UTF-16 string.
  /// </summary>
  [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, ExactSpelling = false)]
  public static extern uint NCryptImportKey(
    NCryptNative.SafeProviderHandle hProvider,
    IntPtr hImportKey,
    string pszBlobType,
    IntPtr pParameterList,
    out NCryptNative.SafeKeyHandle hKey,
    [MarshalAs(UnmanagedType.LPArray)] byte[] pbData,
    int cbData,
    uint dwFlags);

  [DllImport("ncrypt.dll", CharSet = CharSet.Unicode, ExactSpelling = false)]
  public static extern uint NCryptOpenStorageProvider(
    out NCryptNative.SafeProviderHandle phProvider,
    string pszProviderName,
    uint dwFlags);

  public static void ThrowIfError(uint ntStatus)
  {
    // Only a zero status passes; any other value throws with its decimal code as the message, so a
    // status of 5 gives "5".
    if ((int) ntStatus == 0)
      return;
    uint error = ntStatus;
    throw new InvalidOperationException(error.ToString());
  }

  [SecurityCritical]
  public sealed class SafeKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
  {
    public SafeKeyHandle()
      : base(true)
    {
    }

    /// <summary>
    /// This override treats only zero as invalid, so a handle value of -1 would still be released.
    /// </summary>
    public override bool IsInvalid => this.handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
      // Release succeeds only when NCryptFreeObject returns zero.
      return (int) NCryptNative.NCryptFreeObject(this.handle) == 0;
    }
  }

  [SecurityCritical]
  public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
  {
    public SafeProviderHandle()
      : base(true)
    {
    }

    public override bool IsInvalid => this.handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
      return (int) NCryptNative.NCryptFreeObject(this.handle) == 0;
    }
  }

  public struct KeyBlobHeader
  {
    public uint Version;
    public int Length;
    public int KeyType;
    public int Flags;
    public int Reserved;
    public int Padding;
  }
}
