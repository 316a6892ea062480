/// <summary>
/// The context a native processor runs in: the session (the default), a canvas, or a port's input
/// or output side.
/// </summary>
public enum NativeCallback
{
    Session,
    Canvas,
    Input,
    Output,
}
