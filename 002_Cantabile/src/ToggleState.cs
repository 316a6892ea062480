namespace Cantabile
{
    /// <summary>
    /// The state of a binding's direction flag: the source has no such flag, or it is off or on.
    /// </summary>
    public enum ToggleState
    {
        NotAvailable,
        Disabled,
        Enabled,

        // Other names used for the same states
        None = NotAvailable,
        Off = Disabled,
        On = Enabled,
    }
}
