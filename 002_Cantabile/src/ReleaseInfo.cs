/*
 * Release details read from JSON. ParseReleaseDate reads the date string with one exact format and
 * the invariant culture, treating it as UTC. It returns null when the date is missing or does not
 * match the format.
 */
using System;
using System.Globalization;
using Cantabile;
using Topten.JsonKit;

public sealed class ReleaseInfo
{
    [Json("build")] public int Build { get; set; }
    [Json("releaseDate")] public string? ReleaseDate { get; set; }
    [Json("setupUrl")] public string? SetupUrl { get; set; }
    [Json("zipUrl")] public string? ZipUrl { get; set; }

    public DateTime? ParseReleaseDate()
    {
        if (DateTime.TryParseExact(ReleaseDate, Compatibility.S__N70[19], CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out DateTime d))
            return d;
        else
            return null;
    }
}
