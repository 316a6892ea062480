using System;

static class BuildInfo
{
    /// <summary>
    /// Build timestamp, stored in UTC.
    /// </summary>
    public static DateTime Date = new DateTime(
        2023, // year
            1, // month
           17, // day
            0, // hour
            9, // min
           13, // sec
           DateTimeKind.Utc);
}
