/*
 * Holds one fixed expiry moment, stored in UTC, as a public static field.
 */
using System;

#pragma warning disable 1591            // Missing XML comment for publicly visible type or member

static class ExpiryInfo
{
    public static DateTime ExpiresAt = new DateTime(2026, 11, 23, 05, 43, 14, DateTimeKind.Utc);
}
