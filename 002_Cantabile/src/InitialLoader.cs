/*
 * Wraps a native InitialLoader handle and loads the matcher's program into byte-array slot 0.
 */
using System;

internal sealed class InitialLoader : NativeHandleObject
{
	public InitialLoader(BitPatternMatcher matcher)
		: base(NativeInterop.Interop_Construct(NativeFunction.InitialLoader, IntPtr.Zero))
	{
		SetByteArray(0, matcher.GetProgram());
	}
}
