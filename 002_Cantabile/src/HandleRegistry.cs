internal sealed partial class HandleRegistry
{
    /// <summary>
    /// Signature for callbacks that take one object plus an argument array and return an object.
    /// </summary>
    delegate object InvokeCallback(object p0, object[] p1);
}
