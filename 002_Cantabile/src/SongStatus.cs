/*
 * Holds song, state, set list and license strings, each serialized by JsonKit under its own JSON
 * key.
 */
using Topten.JsonKit;

internal sealed class SongStatus
{
    [JsonAttribute("song")]
    public string Song { get; set; }

    [JsonAttribute("state")]
    public string State { get; set; }

    [JsonAttribute("setList")]
    public string SetList { get; set; }

    [JsonAttribute("license")]
    public string License { get; set; }
}
