/*
 * Holds a license record whose fields map to the JSON keys in their attributes; both expiry fields
 * are nullable.
 */
using Topten.JsonKit;

public sealed class LicenseRecord
{
    [Json("id")]
    public long Id;
    [Json("name")]
    public string Name;
    [Json("subscriptionExpiry")]
    public long? SubscriptionExpiry;
    [Json("trialExpiry")]
    public long? TrialExpiry;
    [Json("licenseType")]
    public string LicenseType;
    [Json("activation")]
    public LicenseInfo Activation;

}
