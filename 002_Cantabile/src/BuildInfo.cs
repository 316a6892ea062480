/// <summary>
/// Exposes one fixed UTC date and time through a writable static field.
/// </summary>
internal static class BuildInfo
{
    public static System.DateTime BuildTime = new (2026, 11, 23, 5, 43, 14, System.DateTimeKind.Utc);
}
