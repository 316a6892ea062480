/// <summary>
/// How a binding stands: running without fault, not running, or stopped by an error (its message
/// is the binding's last error).
/// </summary>
public enum ObjectStatus
{
    Ok,
    Disabled,
    Error,

    // Other names used for the same states
    NeedsSave = Disabled,
    Issue = Error,
}
