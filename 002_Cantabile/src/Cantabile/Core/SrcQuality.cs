namespace Cantabile.Core
{
    /// <summary>
    /// The quality of the engine's sample rate conversion; the options pages set it from the
    /// index of the chosen entry, and the clock hands it to the native side.
    /// </summary>
    public enum SrcQuality
    {
    }
}
