/*
 * Forwards each COM drop-target callback to a wrapped target that is held only through a
 * WeakReference, so this proxy does not keep that target reachable. Once the target has been
 * collected, every call becomes a no-op and effect passes back unchanged.
 */
using System;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;

namespace Topten.GuiKit
{
	/// <summary>
	/// A weak reference proxy so the drop target doesn't keep the dragger object alive forever
	/// </summary>
	class WeakDropTarget : Interop.WinApi.IDropTarget
	{
		public WeakDropTarget(Interop.WinApi.IDropTarget target)
		{
			// Only a weak reference is kept, so the creator must hold the target strongly for
			// drops to keep reaching it.
			_target = new WeakReference(target);
		}

		WeakReference _target;

		public void DragEnter([In] IDataObject dataObject, [In] UInt32 keyState, [In] Interop.WinApi.POINT pt, [In, Out] ref uint effect)
		{
			// Reading Target once into a local keeps the object alive between the null check and
			// the forwarded call.
			var target = (Interop.WinApi.IDropTarget)_target.Target;
			if (target != null)
				target.DragEnter(dataObject, keyState, pt, ref effect);
		}

		public void DragOver([In] UInt32 keyState, [In] Interop.WinApi.POINT pt, [In, Out] ref uint effect)
		{
			var target = (Interop.WinApi.IDropTarget)_target.Target;
			if (target != null)
				target.DragOver(keyState, pt, ref effect);
		}

		public void DragLeave()
		{
			var target = (Interop.WinApi.IDropTarget)_target.Target;
			if (target != null)
				target.DragLeave();
		}

		public void Drop([In] IDataObject dataObject, [In] UInt32 keyState, [In] Interop.WinApi.POINT pt, [In, Out] ref uint effect)
		{
			var target = (Interop.WinApi.IDropTarget)_target.Target;
			if (target != null)
				target.Drop(dataObject, keyState, pt, ref effect);
		}
	}
}
