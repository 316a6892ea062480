/*
 * Exposes one fixed UTC build timestamp through a writable static field.
 */
using System;
using System.Runtime.CompilerServices;

internal static class BuildInfo5
{
    /// <summary>
    /// DateTimeKind.Utc marks the value as UTC; convert it before local display.
    /// </summary>
    public static DateTime BuildDate = new DateTime(2026, 11, 23, 5, 43, 14, DateTimeKind.Utc);
}
