/*
 * Declares entry points into the Windows CNG library ncrypt.dll for opening a key storage
 * provider, importing a key blob and encrypting with the resulting key. Safe-handle wrappers free
 * the provider and key objects through NCryptFreeObject. A caller opens a provider, passes its
 * handle to NCryptImportKey to get a key handle, and passes that key to NCryptEncrypt.
 * ThrowIfError turns a nonzero status from any of these calls into an exception.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Security;

#nullable disable
internal static class NCryptInterop
{
  [DllImport("ncrypt.dll")]
  public static extern uint NCryptFreeObject(IntPtr hObject);

  [DllImport("ncrypt.dll")]
  public static extern uint NCryptEncrypt(
    NCryptInterop.SafeNCryptKeyHandle hKey,
    [MarshalAs(UnmanagedType.LPArray)] byte[] input,
    int inputSize,
    IntPtr paddingInfo,
    [MarshalAs(UnmanagedType.LPArray)] byte[] output,
    int outputSize,
    out int result,
    int flags);

  [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
  public static extern uint NCryptImportKey(
    NCryptInterop.SafeNCryptProviderHandle hProvider,
    IntPtr hImportKey,
    string blobType,
    IntPtr parameterList,
    out NCryptInterop.SafeNCryptKeyHandle hKey,
    [MarshalAs(UnmanagedType.LPArray)] byte[] data,
    int dataSize,
    uint flags);

  [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
  public static extern uint NCryptOpenStorageProvider(
    out NCryptInterop.SafeNCryptProviderHandle hProvider,
    string providerName,
    uint flags);

  /// <summary>
  /// Zero is treated as success; any other status throws, with the status written in decimal as the
  /// message, so status 5 gives "5".
  /// </summary>
  public static void ThrowIfError(uint status)
  {
    if (status == 0U)
      return;
    uint num = status;
    throw new InvalidOperationException(num.ToString());
  }

  [SecurityCritical]
  public sealed class SafeNCryptKeyHandle : SafeHandleZeroOrMinusOneIsInvalid
  {
    public SafeNCryptKeyHandle()
      : base(true)
    {
    }

    /// <summary>
    /// Only a zero handle counts as invalid here, so -1 would still reach ReleaseHandle.
    /// </summary>
    public override bool IsInvalid => this.handle == IntPtr.Zero;

    /// <summary>
    /// Reports success only when NCryptFreeObject returns zero.
    /// </summary>
    protected override bool ReleaseHandle()
    {
      return NCryptInterop.NCryptFreeObject(this.handle) == 0U;
    }
  }

  [SecurityCritical]
  public sealed class SafeNCryptProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
  {
    public SafeNCryptProviderHandle()
      : base(true)
    {
    }

    public override bool IsInvalid => this.handle == IntPtr.Zero;

    protected override bool ReleaseHandle()
    {
      return NCryptInterop.NCryptFreeObject(this.handle) == 0U;
    }
  }

  public struct KeyPropertyBlock
  {
    public uint Flags;
    public int Offset;
    public int Size;
    public int Version;
    public int Reserved;
    public int Capacity;
  }
}
