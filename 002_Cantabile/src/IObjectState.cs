/*
 * Contract for objects that save, load and merge typed state; ConvertExternalState by default
 * reparses any object into T.
 */
using Topten.JsonKit;

internal interface IObjectState<T>
{
    string GetId();

    string ObjectKindName { get; }

    T SaveState(StateFlags flags);

    void LoadState(T state, StateFlags flags);

    void MergeStates(T state, T other, StateFlags flags);

    void SetModified(bool modified);

    public T ConvertExternalState(object state)
    {
        return Json.Reparse<T>(state);
    }
}
