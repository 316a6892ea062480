/*
 * Carries a tooltip's title and description as JSON fields.
 */
using Topten.JsonKit;

internal sealed class TooltipData
{
    [Json("title")]
    public string Title;

    [Json("description")]
    public string Description;
}
