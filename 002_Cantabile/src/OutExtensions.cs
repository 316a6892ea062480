/// <summary>
/// Lets an object built inside an initializer be kept in a field as well: new View { ... }.Out(out _view).
/// </summary>
internal static class OutExtensions
{
    public static T Out<T>(this T value, out T variable)
    {
        variable = value;
        return value;
    }
}
