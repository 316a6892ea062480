/// <summary>
/// How a relative controller encodes its signed step: two's complement, offset from half scale, or
/// a sign bit above the size.
/// </summary>
public enum RelativeEncodingMode
{
    TwosComplement,
    Offset,
    SignBit,
}
