internal sealed partial class CallbackHost
{
	private delegate void ActionHandler(CallbackHost p0, av p1);
	/// <summary>
	/// Takes a target object and an argument array, returning an object.
	/// </summary>
	private delegate object InvokeHandler(object p0, object[] p1);
	private struct Toggle
	{
		public bool Value;
	}
}
