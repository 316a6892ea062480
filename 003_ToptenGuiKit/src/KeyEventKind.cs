namespace Topten.GuiKit
{
    /// <summary>
    /// Characters carries typed text; Cancelled aborts a key sequence.
    /// </summary>
    public enum KeyEventKind
    {
        Press,
        Release,
        Characters,
        Cancelled,

        // Other names used for the same kinds
        KeyDown = Press,
    }
}
