/// <summary>
/// The states of the countdown timer, reported to bindings as 0 to 3.
/// </summary>
public enum CountdownState
{
    Stopped,
    Running,
    Paused,
    Expired,
}
