/*
 * Keeps persisted update, blog and promo state and refreshes it from remote endpoints.
 * CheckForUpdatesIfDue applies the disabled flag, the optional-checks setting and a 12-hour
 * throttle before starting CheckForUpdatesAsync, which also starts unawaited blog and promo
 * fetches. ReleaseChanged fires when the release info, the experimental choice or the blog state
 * changes; PromoChanged fires when the promo state changes; both fire after JSON loading. The
 * current build comes from ReleaseInfo2.SelectBuild, chosen by the experimental flag, and is
 * compared with the running build number.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Topten.JsonKit;

public sealed class UpdateChecker : IJsonLoaded
{
    public static UpdateChecker Instance;

    /// <summary>
    /// Has no Json attribute, so it is not saved and starts false on every new instance.
    /// </summary>
    private bool m_disabled;
    private ReleaseInfo2 m_releaseInfo;
    private DateTime? m_lastUpdateCheck;
    private bool m_automaticallyCheckForUpdates;

    [Json("experimentalBuilds")]
    private bool m_experimentalBuilds;

    [Json("mostRecentBlogUrl")]
    private string m_mostRecentBlogUrl;

    [Json("acknowledgedBlogUrl")]
    private string m_acknowledgedBlogUrl;

    private CardInfo m_promoInfo;

    [Json("promoAcknowledged")]
    private bool m_promoAcknowledged;

    private event Action ReleaseChanged;
    private event Action PromoChanged;

    public UpdateChecker()
    {
        // Defaults to true, so an instance with no saved value checks automatically.
        AutomaticallyCheckForUpdates = true;
    }

    public bool IsDisabled()
    {
        return m_disabled;
    }

    public void SetDisabled(bool value)
    {
        m_disabled = value;
    }

    [Json("releaseInfo")]
    public ReleaseInfo2 ReleaseInfo
    {
        get { return m_releaseInfo; }
        set
        {
            m_releaseInfo = value;
            // Fires on every assignment, even when the new value equals the old one.
            ReleaseChanged?.Invoke();
        }
    }

    [Json("lastUpdateCheck")]
    public DateTime? LastUpdateCheck
    {
        get { return m_lastUpdateCheck; }
        set { m_lastUpdateCheck = value; }
    }

    [Json("automaticallyCheckForUpdates")]
    public bool AutomaticallyCheckForUpdates
    {
        get { return m_automaticallyCheckForUpdates; }
        set { m_automaticallyCheckForUpdates = value; }
    }

    public bool IsExperimentalBuilds()
    {
        return m_experimentalBuilds;
    }

    public void SetExperimentalBuilds(bool value)
    {
        m_experimentalBuilds = value;
        ReleaseChanged?.Invoke();
    }

    [Json("promoInfo")]
    public CardInfo PromoInfo
    {
        get { return m_promoInfo; }
        set { m_promoInfo = value; }
    }

    public bool IsPromoAcknowledged()
    {
        return m_promoAcknowledged;
    }

    public void SetPromoAcknowledged(bool value)
    {
        // Assigning the current value does nothing, so PromoChanged fires here only on a real
        // change.
        if (m_promoAcknowledged == value)
            return;

        m_promoAcknowledged = value;
        PromoChanged?.Invoke();
    }

    public string GetMostRecentBlogUrl()
    {
        return m_mostRecentBlogUrl;
    }

    public bool HasNewBlog()
    {
        // Any difference counts as a new blog, including when only one side is null; two nulls
        // count as nothing new.
        return m_mostRecentBlogUrl != m_acknowledgedBlogUrl;
    }

    public void AcknowledgeBlog()
    {
        m_acknowledgedBlogUrl = m_mostRecentBlogUrl;
        ReleaseChanged?.Invoke();
    }

    public void AddReleaseChangedHandler(Action handler)
    {
        ReleaseChanged += handler;
    }

    public void RemoveReleaseChangedHandler(Action handler)
    {
        ReleaseChanged -= handler;
    }

    public void AddPromoChangedHandler(Action handler)
    {
        PromoChanged += handler;
    }

    public void RemovePromoChangedHandler(Action handler)
    {
        PromoChanged -= handler;
    }

    public bool IsUpdateAvailable()
    {
        if (ReleaseInfo == null)
            return false;

        // GetCurrentBuild returns 0 when no build is selected, so the running build number must be
        // lower for an update to be reported.
        return GetCurrentBuild() > int.Parse(AppEnvironment.GetBuildNumber());
    }

    /// <summary>
    /// Check to see if we need to perform an update check
    /// (ie: enough time has passed since last update)
    /// </summary>
    public void CheckForUpdatesIfDue()
    {
        // Disabled?
        if (IsDisabled())
            return;

        // User wants us to check for updates?
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.OptionalUpdateChecks) && AutomaticallyCheckForUpdates == false)
            return;

        // The throttle applies only when a previous result and a check time both exist; otherwise
        // the check runs immediately. A last check 10 hours ago returns here, while one 13 hours
        // ago proceeds.
        if (ReleaseInfo != null && LastUpdateCheck.HasValue)
        {
            // Last update check was less than 12 hours ago?
            var now = DateTime.UtcNow;
            if (now.Subtract(LastUpdateCheck.Value) < TimeSpan.FromHours(12))
                return;
        }

        // Check for updates...
        _ = CheckForUpdatesAsync(true);
    }

    public async Task CheckForUpdatesAsync(bool silent)
    {
        // Both fetches are async void, so they run unawaited, swallow their own errors and may
        // finish after this method does.
        FetchBlogUrl();
        FetchPromoInfo();

        try
        {
            var uri = StringDecoder.GetString(1409901438);
            var str = await ApiClient.GetJsonAsync(uri);
            // The time is recorded only after the request returns, so a failed request leaves the
            // throttle clock unchanged and the next due check tries again.
            LastUpdateCheck = DateTime.UtcNow;
            // Assigning through the property fires ReleaseChanged.
            ReleaseInfo = Topten.JsonKit.Json.Parse<ReleaseInfo2>(str);
        }
        catch
        {
            // Ignore errors when silent
            if (!silent)
                throw;
        }
    }

    private async void FetchBlogUrl()
    {
        try
        {
            var str = await ApiClient.GetPlainTextAsync(StringDecoder.GetString(1409901357));
            // Captured before the new URL is stored, so ReleaseChanged fires only on a change from
            // nothing new to new, not on every fetch.
            bool hadNewBlog = HasNewBlog();

            var doc = new XmlDocument();
            // With no resolver, the document does not fetch external resources while loading.
            doc.XmlResolver = null;
            doc.LoadXml(str);
            var node = doc.DocumentElement.SelectSingleNode(StringDecoder.GetString(1409901411));
            // If the node is missing this throws, the empty catch swallows it, and the previous
            // URL is kept.
            m_mostRecentBlogUrl = node.InnerText;

            if (!hadNewBlog && HasNewBlog())
                ReleaseChanged?.Invoke();
        }
        catch
        {
        }
    }

    private async void FetchPromoInfo()
    {
        try
        {
            var args = new Dictionary<string, string>()
            {
                { StringDecoder.GetString(1409901496), AppEnvironment.GetCurrentDocument().Serial },
                { StringDecoder.GetString(1409901508), Environment.OSVersion.Platform.ToString() },
                { StringDecoder.GetString(1409901525), AppEnvironment.GetBuildNumber() },
                { StringDecoder.GetString(1409901537), AppEnvironment.GetEditionName() },
            };

            var str = await ApiClient.PostFormAsync(StringDecoder.GetString(1409901555), args);
            var promo = Topten.JsonKit.Json.Parse<CardInfo>(str);
            // A promo with a blank title is treated as no promo at all.
            if (string.IsNullOrWhiteSpace(promo.Title))
                promo = null;

            // An unchanged promo keeps its acknowledged flag. A different promo resets the flag,
            // and PromoChanged can fire twice: once from SetPromoAcknowledged if the flag was
            // true, and once below.
            if (CardInfo.AreEquivalent(PromoInfo, promo))
                return;

            SetPromoAcknowledged(false);
            PromoInfo = promo;
            PromoChanged?.Invoke();
        }
        catch
        {
        }
    }

    public void OnJsonLoaded(IJsonReader reader)
    {
        // Both events fire after loading, so listeners refresh from the restored state.
        ReleaseChanged?.Invoke();
        PromoChanged?.Invoke();
    }

    public ReleaseInfo GetCurrentRelease()
    {
        // Returns null when no release info has been loaded.
        return m_releaseInfo?.SelectBuild(IsExperimentalBuilds());
    }

    public int GetCurrentBuild()
    {
        var release = GetCurrentRelease();
        if (release != null)
            return release.Build;
        return 0;
    }
}
