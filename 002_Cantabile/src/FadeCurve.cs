/// <summary>
/// The gain law of a fade or pan (PanFadeFormatting): equal power, square root, straight, the
/// three powers of the remaining distance, or balance.
/// </summary>
public enum FadeCurve
{
    SinCos,
    SquareRoot,
    Linear,
    Power25,
    Power50,
    Power75,
    Balance,
}
