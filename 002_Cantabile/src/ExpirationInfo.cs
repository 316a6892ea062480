/// <summary>
/// Holds a single fixed UTC timestamp in a static, writable field.
/// </summary>
internal static class ExpirationInfo
{
    public static System.DateTime ExpirationDate = new(2026, 11, 23, 5, 43, 14, System.DateTimeKind.Utc);
}
