/// <summary>
/// The web addresses the licensing pages open.
/// </summary>
static class AppUrls
{
    /// <summary>
    /// Where someone who bought a licence but cannot find its key asks for it (the sign-in page's
    /// last button).
    /// </summary>
    public const string FindPurchase = "http://www.vendor.example/contact";
}
