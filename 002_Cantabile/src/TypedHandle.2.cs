/*
 * Wraps a raw native-sized integer handle in HandleBase<T>, with T restricted to value types.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using Topten.GuiKit;
using System.Runtime.Loader;

#pragma warning disable CS1591
#pragma warning disable SYSLIB1054

internal class TypedHandle<T> : HandleBase<T> where T : struct {
    /// <summary>
    /// The handle is passed to the base constructor unchanged, with no checks of its own.
    /// </summary>
    public TypedHandle(nint handle) : base(handle)
    {
    }
}
