/*
 * JSON record of two strings, Title and Target, under lowercase keys.
 */
using Topten.JsonKit;

internal sealed class LinkItem
{
    [Json("title")]
    public string Title;

    [Json("target")]
    public string Target;
}
