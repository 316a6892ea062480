/// <summary>
/// The kind of control a NativeBindingHost drives; it is handed to native code as its number, and no
/// named kind is used on this side.
/// </summary>
internal enum ControlKind
{
}
