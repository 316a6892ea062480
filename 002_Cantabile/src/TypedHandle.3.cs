/*
 * Constructs a TypedHandle around a factory-created zero-pointer handle, then applies the given
 * state.
 */
using System;

internal sealed partial class TypedHandle : HandleBase<TypedHandle.HandleState>
{
    public TypedHandle(HandleState state) : base(HandleFactory.Create(ResourceKind.TypedHandle, IntPtr.Zero))
    {
        Initialize(state);
    }
}
