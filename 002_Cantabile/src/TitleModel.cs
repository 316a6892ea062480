/*
 * A colored item that adds a title stored under JSON key "title".
 */
using Topten.JsonKit;

public sealed class TitleModel : ColoredItem
{
    [Json("title")]
    public string Title { get; set; }
}
