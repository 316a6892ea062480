/*
 * Holds a fixed UTC timestamp in a static BuildTime field.
 */
using System;

static class BuildInfo4
{
    public static DateTime BuildTime = new DateTime(2026, 11, 23, 5, 43, 14, DateTimeKind.Utc);
}
