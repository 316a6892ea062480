/*
 * Returns a zero handle for a null source, otherwise whatever the source's GetHandle2 returns.
 */
using System;

internal static class HandleExtensions
{
	public static IntPtr ToHandle(this IHandleSource self)
	{
		if (self==null)
			return IntPtr.Zero;

		return self.GetHandle2();
	}
}
