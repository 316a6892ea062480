/*
 * Thin generic wrappers over Marshal that copy a struct out of, or into, unmanaged memory at a
 * given pointer.
 */
using System;
using System.Runtime.InteropServices;

namespace Topten.GuiKit
{
	static class MarshalStruct
	{
        public static T FromPointer<T>(IntPtr ptr) where T : struct
        {
            return (T)Marshal.PtrToStructure(ptr, typeof(T));
        }

        public static void ToPointer<T>(T t, IntPtr ptr, bool deleteOld) where T : struct
        {
            Marshal.StructureToPtr(t, ptr, deleteOld);
        }
    }
}
