/// <summary>
/// A view that holds a selection of its own: whether it is ready (its selection is already
/// applied) and the object that is selected in it.
/// </summary>
public interface IBooleanState
{
    bool IsReady();
    object GetState();
}
