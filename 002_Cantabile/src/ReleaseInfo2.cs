/*
 * JSON model of a release series with optional stable and experimental builds. SelectBuild picks
 * one of the two builds, and the link methods build URLs from the series notes URL or a build's
 * setup URL.
 */
using System;
using Topten.JsonKit;

public sealed class ReleaseInfo2
{
    [Json("series")]
    public string Series { get; set; }

    [Json("releaseNotesUrl")]
    public string ReleaseNotesUrl { get; set; }

    [Json("stable")]
    public ReleaseInfo Stable { get; set; }

    [Json("experimental")]
    public ReleaseInfo Experimental { get; set; }

    public ReleaseInfo SelectBuild(bool allowExperimental)
    {
        // With no stable build, the experimental build is returned, which may be null.
        if (Stable == null)
            return Experimental;

        // For example, with stable build 100 and experimental build 102, the experimental build
        // wins when allowed.
        if (allowExperimental && Experimental != null && Experimental.Build > Stable.Build)
            return Experimental;

        return Stable;
    }

    public string GetReleaseNotesLink(ReleaseInfo release)
    {
        if (string.IsNullOrEmpty(ReleaseNotesUrl) || release == null)
            return ReleaseNotesUrl;

        string url = ReleaseNotesUrl;
        int hash = url.IndexOf('#');
        // Any fragment is cut off before the build suffix is appended.
        if (hash >= 0)
            url = url.Substring(0, hash);

        return url + StringDecoder.GetString(1409911093) + release.Build.ToString();
    }

    public string GetSetupLink(ReleaseInfo release)
    {
        // A build's own setup URL is preferred, and the release notes link is the fallback.
        if (!string.IsNullOrEmpty(release?.SetupUrl))
            return release.SetupUrl;

        return GetReleaseNotesLink(release);
    }
}
