/// <summary>
/// How a plugin instance maps MIDI to its parameters, handed to the engine as its integer value
/// (PluginInstance.SetMidiMapping); no value is named anywhere, the default is 0.
/// </summary>
public enum MidiMapping2
{
}
