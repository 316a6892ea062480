/*
 * Wraps a native pointer-sized handle, passing it unchanged to the base class for struct types.
 */
using System;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Topten.JsonKit;

internal class NativeHandle<[Csv] T> : HandleBase<T> where T : struct {
    public NativeHandle(nint handle) : base(handle) {
    }
}
