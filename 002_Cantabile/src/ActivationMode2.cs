/// <summary>
/// The value kind of a GainSlider: SetKind sets the slider's ticks, scale and text conversion for it.
/// </summary>
public enum ActivationMode2
{
    Volume,
    Balance,
    Tempo,
    Mix,
    Pan,
}
