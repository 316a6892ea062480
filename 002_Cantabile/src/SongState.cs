/*
 * Pairs two strings that JsonKit maps to the JSON keys song and state.
 */
using Topten.JsonKit;

internal sealed class SongState
{
    [Json("song")]
    public string Song;

    [Json("state")]
    public string State;
}
