/*
 * Wraps a native nint handle for an unmanaged T by passing it to HandleBase.
 */
using System;

using Topten.GuiKit;
using Topten.GuiKit.Controls;
using static Topten.GuiKit.ClayDecls;

internal class PointerHandle<T>
    : HandleBase<T>
    where T : unmanaged
{
    public PointerHandle(nint handle) : base(handle) { }
}
