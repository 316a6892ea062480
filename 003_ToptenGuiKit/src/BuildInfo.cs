/*
 * Holds one static UTC timestamp in an internal class.
 */
#pragma warning disable 1591

using System;

internal static class BuildInfo
{
    public static DateTime Date = new DateTime(2026, 11, 18, 4, 59, 9, DateTimeKind.Utc); 
}
