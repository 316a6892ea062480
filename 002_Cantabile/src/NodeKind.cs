/// <summary>
/// What a running object's module is asked for by name: the handle of a MIDI or audio port that
/// routes leave from (outputs) or end at (inputs), a MIDI port's root node, and the nodes bindings
/// look up.
/// </summary>
public enum NodeKind
{
    MidiOutput,
    MidiInput,
    AudioOutput,
    AudioInput,
    Midi,
    MidiRoot,
    Route,
    Application,
    Live,
}

public static class NodeKindExtensions
{
    public static bool IsAudio(this NodeKind kind) => kind == NodeKind.AudioOutput || kind == NodeKind.AudioInput;
}
