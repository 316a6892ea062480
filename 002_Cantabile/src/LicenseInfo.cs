/*
 * Holds license details as public fields mapped to JSON keys; both expiry values are nullable, so
 * either may be absent.
 */
using System;
using Topten.JsonKit;

public sealed class LicenseInfo
{
    [Json("licenseHolder")]
    public string LicenseHolder;

    [Json("licenseType")]
    public string LicenseType;

    [Json("token")]
    public string Token;

    [Json("trialExpiry")]
    public long? TrialExpiry;

    [Json("subscriptionExpiry")]
    public long? SubscriptionExpiry;

    [Json("serial")]
    public string Serial;

    [Json("flags")]
    public int Flags;
}
