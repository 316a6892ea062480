/// <summary>
/// What happens to a MIDI event a hook (a binding's MIDI source) has taken: it goes on along its
/// route as well (Continue), is taken out of the route (Suppress), or is taken out and blocks the
/// route while the binding handles it (Blocking).
/// </summary>
public enum MidiHookRoutingMode
{
    Continue,
    Suppress,
    Blocking,
}
