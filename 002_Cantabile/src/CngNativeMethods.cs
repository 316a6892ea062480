/*
 * Declares P/Invoke bindings to the Windows NCrypt key-storage functions and two handle wrappers
 * that free provider and key objects. The wrappers free their objects through NCryptFreeObject
 * when disposed or finalized. Each function returns a status code instead of setting the last
 * error, and ThrowIfError turns any nonzero status into an exception.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using Microsoft.Win32.SafeHandles;

// Minimal CNG P/Invoke.
// We don't use the bcrypt.dll layer, just the NCrypt layer.

internal static class CngNativeMethods
{
   [DllImport("ncrypt.dll", EntryPoint = "NCryptOpenStorageProvider", CharSet=CharSet.Unicode, SetLastError = false)]
   public static extern uint NCryptOpenStorageProvider(out SafeProviderHandle hProvider,
      string pszProviderName,
      uint dwFlags);

   /// <summary>
   /// Both the import key and the parameter list are raw pointers, so the caller chooses them;
   /// cbData tells the native side how many bytes of pbData to read.
   /// </summary>
   [DllImport("ncrypt.dll", EntryPoint = "NCryptImportKey", CharSet=CharSet.Unicode, SetLastError = false)]
   public static extern uint NCryptImportKey(
      SafeProviderHandle hProvider,
      IntPtr hImportKey,
      string pszBlobType,
      IntPtr pParameterList,
      out SafeKeyHandle phKey,
      [MarshalAs(UnmanagedType.LPArray)]
      byte[] pbData,
      int cbData,
      uint dwFlags);

   /// <summary>
   /// cbOutput must not exceed pbOutput's length, since the native side may write up to that many
   /// bytes; pcbResult returns the count actually produced.
   /// </summary>
   [DllImport("ncrypt.dll", EntryPoint = "NCryptEncrypt", SetLastError = false)]
   public static extern uint NCryptEncrypt(
      SafeKeyHandle hKey,
      [MarshalAs(UnmanagedType.LPArray)]
      byte[] pbInput,
      int cbInput,
      IntPtr pPaddingInfo,
      [MarshalAs(UnmanagedType.LPArray)]
      byte[] pbOutput,
      int cbOutput,
      out int pcbResult,
      int dwFlags);

   [DllImport("ncrypt.dll", EntryPoint = "NCryptFreeObject", SetLastError = false)]
   public static extern uint NCryptFreeObject(
      IntPtr hObject);

   public static void ThrowIfError(uint rc)
   {
      if (rc != 0)
      {
         // The message holds only the decimal form of the status code.
         throw new InvalidOperationException($"{rc}");
      }
   }

   // Types
   public struct BufferDescriptor
   {
      public uint      Type;
      public int       Length;
      public int       Flags;
      public int       Offset;
      public int       Size;
      public int       Reserved;
   }

   [SecurityCritical]
   public sealed class SafeProviderHandle : SafeHandleZeroOrMinusOneIsInvalid
   {
      public SafeProviderHandle() : base(true)
      {
      }

      public override bool IsInvalid
      {
         get
         {
            // Only zero counts as invalid here, which narrows the base class check that also
            // rejects -1.
            return (handle==IntPtr.Zero);
         }
      }

      protected override bool ReleaseHandle()
      {
         // A nonzero status from NCryptFreeObject returns false, which reports a failed release to
         // the runtime.
         return NCryptFreeObject(handle)==0;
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
            return (handle==IntPtr.Zero);
         }
      }

      protected override bool ReleaseHandle()
      {
         // Keys are freed with the same call that frees providers.
         return NCryptFreeObject(handle)==0;
      }
   }
}
