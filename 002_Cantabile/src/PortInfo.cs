/*
 * JSON-mapped port description: name, MIDI flag and input flag.
 */
using Topten.JsonKit;

sealed class PortInfo
{
    [Json("name")]
    public string Name;

    [Json("midi")]
    public bool IsMidi;

    [Json("input")]
    public bool IsInput;
}
