/*
 * Wraps a raw IntPtr handle, typed by a struct parameter, through HandleBase.
 */
using System;

internal class NativeHandle<T0> : HandleBase<T0> where T0 : struct
{
    /// <summary>
    /// Keeps no state of its own and hands the pointer to the base constructor.
    /// </summary>
    public NativeHandle(IntPtr handle) : base(handle)
    {
    }
}
