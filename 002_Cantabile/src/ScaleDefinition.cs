/*
 * JSON-mapped scale: a name and an array of interval values.
 */
using Topten.JsonKit;

internal sealed class ScaleDefinition
{
    [Json("name")]
    public string Name;

    [Json("intervals")]
    public int[] Intervals;
}
