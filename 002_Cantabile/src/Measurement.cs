/*
 * Holds a value type of four fields (beats, ticks, time-signature numerator and a looped flag),
 * with a getter and setter for each field, record-style text output and equality compared field by
 * field. Each setter changes the struct in place, so calling one on a copy leaves the original
 * unchanged. Equality, hashing and ToString all cover the same four fields in the same order, so
 * two values that compare equal also hash equal.
 */
using System;

internal struct Measurement :
	IEquatable<Measurement>
{
	public Measurement(long beats, double ticks, int timeSigNumerator, bool looped)
	{
		_beats = beats;
		_ticks = ticks;
		_timeSigNumerator = timeSigNumerator;
		_looped = looped;
	}

    public readonly long GetTimestampTicks()
    {
        return _beats;
    }

    public void SetTimestampTicks(long beats)
    {
        _beats = beats;
    }

    public readonly double GetRatio()
    {
        return _ticks;
    }

    public void SetRatio(double ticks)
    {
        _ticks = ticks;
    }

    public readonly int GetCount()
    {
        return _timeSigNumerator;
    }

    public void SetCount(int timeSigNumerator)
    {
        _timeSigNumerator = timeSigNumerator;
    }

    public readonly bool IsEnabled()
    {
        return _looped;
    }

    public void SetEnabled(bool looped)
    {
        _looped = looped;
    }

	public override readonly string ToString()
	{
		// Example: beats 8, ticks 0.5, numerator 4 and looped true give "Cantabile.BeatTimeCore {
		// Beats = 8, Ticks = 0.5, TimeSigNumerator = 4, Looped = True }", with the numbers
		// formatted for the current culture.
		var builder = new System.Text.StringBuilder("Cantabile.BeatTimeCore");
		builder.Append(" { ");
		// The helper always returns true, so a space always comes before the closing brace.
		if (BeatTimeCore_ToString(builder))
		{
			builder.Append(' ');
		}
		builder.Append('}');
		return builder.ToString();
	}

	readonly bool BeatTimeCore_ToString(System.Text.StringBuilder builder)
	{
		builder.Append("Beats = ");
		builder.Append(GetTimestampTicks().ToString());
		builder.Append(", Ticks = ");
		builder.Append(GetRatio().ToString());
		builder.Append(", TimeSigNumerator = ");
		builder.Append(GetCount().ToString());
		builder.Append(", Looped = ");
		builder.Append(IsEnabled().ToString());
		return true;
	}

	public static bool operator !=(Measurement a, Measurement b)
	{
		return !(a == b);
	}

	public static bool operator ==(Measurement a, Measurement b)
	{
		return a.Equals(b);
	}

	public override readonly int GetHashCode()
	{
		int result = 0;
		// Each step multiplies the running total by the same constant and then adds the next
		// field's hash, so swapping two field values usually changes the result.
		result = (result * -1521134295) + global::System.Collections.Generic.EqualityComparer<long>.Default.GetHashCode(_beats);
		result = (result * -1521134295) + global::System.Collections.Generic.EqualityComparer<double>.Default.GetHashCode(_ticks);
		result = (result * -1521134295) + global::System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(_timeSigNumerator);
		result = (result * -1521134295) + global::System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(_looped);
		return result;
	}

	public override readonly bool Equals(object b__obj)
	{
		return b__obj is Measurement objMeasurement && Equals(objMeasurement);
	}

	public readonly bool Equals(Measurement b__obj)
	{
		// EqualityComparer<double>.Default uses double.Equals, so two NaN tick values compare
		// equal here, unlike with the == operator on plain doubles.
		return global::System.Collections.Generic.EqualityComparer<long>.Default.Equals(_beats, b__obj._beats) &&
			global::System.Collections.Generic.EqualityComparer<double>.Default.Equals(_ticks, b__obj._ticks) &&
			global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(_timeSigNumerator, b__obj._timeSigNumerator) &&
			global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(_looped, b__obj._looped);
	}

    /// <summary>
    /// Hands back all four fields in one call through out parameters, read through the same getters
    /// that ToString uses.
    /// </summary>
    public readonly void Decompose(out long Beats, out double Ticks, out int TimeSigNumerator, out bool Looped)
    {
        Beats = GetTimestampTicks();
        Ticks = GetRatio();
        TimeSigNumerator = GetCount();
        Looped = IsEnabled();
    }

    long _beats;
    double _ticks;
    int _timeSigNumerator;
    bool _looped;
}
