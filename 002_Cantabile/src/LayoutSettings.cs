/*
 * Holds layout options as public fields that JsonKit reads and writes under the given keys; unless
 * loaded otherwise, sorting is None, spacing is Tight and all four flags are on.
 */
using Topten.JsonKit;

public sealed class LayoutSettings
{
    public enum SortModes
    {
        None,
        ByName,
        MidiThenAudio,
        AudioThenMidi,
    }

    public enum Spacings
    {
        Tight,
        Medium,
        Loose,
    }

    [Json("sortMode")]
    public SortModes SortMode;
    [Json("spacing")]
    public Spacings Spacing;
    [Json("groupGaps")]
    public bool GroupGaps = true;
    [Json("arrangeInputsAndOutput")]
    public bool ArrangeInputsAndOutput = true;
    [Json("arrangeSharedPorts")]
    public bool ArrangeSharedPorts = true;
    [Json("arrangeRackPorts")]
    public bool ArrangeRackPorts = true;
}
