/*
 * Id and name pair, serialised under the JSON keys id and name.
 */
using Topten.JsonKit;

internal sealed class NamedEntry
{
    [JsonAttribute("id")]
    public string Id;

    [JsonAttribute("name")]
    public string Name;
}
