/// <summary>
/// Holds a parameter value type and a min/max range, which defaults to 0 through double.MaxValue,
/// and returns both unchanged through the IAudioHost getters.
/// </summary>
sealed class BoundedRangeSource : IAudioHost
{
    readonly ParameterValueType valueType;
    readonly Range2 range;

    public BoundedRangeSource(ParameterValueType valueType, double min = 0, double max = double.MaxValue)
    {
        this.valueType = valueType;
        range = new Range2(min, max);
    }

    public ParameterValueType GetValueType()
    {
        return valueType;
    }

    public Range2 GetRoute()
    {
        return range;
    }
}
