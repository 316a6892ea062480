/*
 * Wraps a raw pointer as a handle typed by a struct, passing it straight to the base constructor.
 */
using System;

internal class NativeHandle<[TypeArgumentMarker] AwesomeStruct> : NativeHandleBase<AwesomeStruct> where AwesomeStruct : struct
{
    public NativeHandle(IntPtr x) : base(x)
    {
    }
}
