/*
 * Converts between DateTime values and millisecond counts from the Unix epoch, with no time-zone
 * conversion either way.
 */
using System;

static class UnixTime
{
    public static DateTime FromUnixMilliseconds(long timestamp)
    {
        return new DateTime(1970, 1, 1).AddMilliseconds(timestamp);
    }

    public static long ToUnixMilliseconds(DateTime dt)
    {
        // DateTime subtraction ignores Kind, and the cast drops fractional milliseconds.
        return (long)(dt - new DateTime(1970, 1, 1)).TotalMilliseconds;
    }
}
