using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Versioning;
using Topten.GuiKit;

internal sealed class ChildPanel : RegisteredListItem, IHandleSource
{
	private ObservableList<IHandleSource> children = new ObservableList<IHandleSource>();

	public ChildPanel() : base(NativeInterop.Interop_Construct(NativeFunction.CreateChildPanel, 0))
	{
		// The hooks are set in the constructor, so every add and remove on the list is passed to
		// the native panel at the same index.
		children.onItemAdded = OnChildAdded;
		children.onItemRemoved = OnChildRemoved;
	}

	public ObservableList<IHandleSource> Children()
	{
		return children;
	}

	nint IHandleSource.GetHandle2()
	{
		return InvokeNative(0);
	}

	private void OnChildAdded(int index, IHandleSource child)
	{
		// The index is passed through unchanged, which keeps list order and the native slots
		// aligned.
		SetPointerValue(index, child.GetHandle2());
	}

	private void OnChildRemoved(int index, IHandleSource child)
	{
		SetPointerRef(index, child.GetHandle2());
	}
}
