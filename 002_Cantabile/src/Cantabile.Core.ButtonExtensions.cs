/*
 * Maps transport loop modes onto button control state, and steps a clip to its next loop mode.
 */
using Topten.GuiKit;
using Cantabile.Core;

public static class ButtonExtensions
{
	public static void SetLoopModeState(this Button This, LoopMode loopMode)
	{
		ControlState cs = ControlState.Default;
		switch (loopMode)
		{
			case LoopMode.Auto:
				cs = ControlState.Auto;
				break;
			case LoopMode.Loop:
				cs = ControlState.Loop;
				break;
			case LoopMode.LoopOnce:
				cs = ControlState.LoopOnce;
				break;
			case LoopMode.Break:
				cs = ControlState.Break;
				break;
		}

		// Any mode outside the four cases sends ControlState.Default under LoopMask.
		This.SetControlStateRecursive(ControlState.LoopMask, cs);
	}

	public static void RefreshItemText(ActivatableHandle handle)
	{
		// Handles that are not a TransportClip are ignored.
		var clip = handle as TransportClip;
		if (clip != null)
		{
			clip.SetLoopMode(LoopModeExtensions.Next(clip.GetLoopMode()));
		}
	}
}
