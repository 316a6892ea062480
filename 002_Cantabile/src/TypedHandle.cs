/*
 * Struct-constrained handle type that passes its native handle unchanged to HandleBase.
 */
using System;

internal class TypedHandle<T> : HandleBase<T> where T : struct
{
    public TypedHandle(nint handle) : base(handle)
    {
    }
}
