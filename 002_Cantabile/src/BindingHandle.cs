/// <summary>
/// The base of the binding points the binding factories ([Action] methods) create and return.
/// </summary>
abstract class BindingHandle
{
}
