/// <summary>
/// How the engine's threads are tied to processor cores. The two options pages name the
/// forced mode Force and Forced.
/// </summary>
public enum ThreadAffinityMode
{
    Disabled,
    Preferred,
    Force,
    Forced = Force,
}
