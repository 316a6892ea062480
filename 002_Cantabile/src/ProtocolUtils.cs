/// <summary>
/// The media types the program asks the web services for: JSON replies, and plain text.
/// </summary>
internal static class ProtocolUtils
{
    public const string ContentType = "application/json";
    public const string ContentTypeBlob = "text/plain";
}
