/// <summary>
/// The web pages the licensing pages open.
/// </summary>
internal static class AppUrls
{
    // The sign-in page's second button; the readable copy of the page opens the contact page there
    public const string FindPurchase = "http://www.vendor.example/contact";
}
