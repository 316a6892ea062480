/// <summary>
/// Gives the base factory new sessions of type T through its parameterless constructor.
/// </summary>
internal sealed class ObjectFactory<T> : ObjectFactoryBase where T : WebSocketSession, new()
{
    protected override WebSocketSession CreateConnection()
    {
        return new T();
    }
}
