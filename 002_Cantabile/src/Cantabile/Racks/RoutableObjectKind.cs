namespace Cantabile.Racks;

/// <summary>
/// What a routable object in a rack is; routes name their target by kind and name.
/// </summary>
public enum RoutableObjectKind
{
    None,
    Plugin,
    InputPortProvider,
    OutputPortProvider,
    MediaPlayer,
    RackHost,
}
