/*
 * Holds two flags, two long offsets and two int indices as a value type, with field-wise equality,
 * hashing, deconstruction and a text form. Because it is a struct, calling a setter on a copy
 * leaves the original unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

struct ViewportState : IEquatable<ViewportState>
{
	private bool _firstFlag;
	private bool _secondFlag;
	private long _firstOffset;
	private long _secondOffset;
	private int _firstIndex;
	private int _secondIndex;

	/// <summary>
	/// The parameter order matches Deconstruct, so a constructed value deconstructs back into the
	/// same six values.
	/// </summary>
	public ViewportState(bool firstFlag, bool secondFlag, long firstOffset, long secondOffset, int firstIndex, int secondIndex)
	{
		_firstFlag = firstFlag;
		_secondFlag = secondFlag;
		_firstOffset = firstOffset;
		_secondOffset = secondOffset;
		_firstIndex = firstIndex;
		_secondIndex = secondIndex;
	}

	public bool GetFirstFlag() { return _firstFlag; }
	public void SetFirstFlag(bool value) { _firstFlag = value; }

	public bool GetSecondFlag() { return _secondFlag; }
	public void SetSecondFlag(bool value) { _secondFlag = value; }

	public long GetFirstOffset() { return _firstOffset; }
	public void SetFirstOffset(long value) { _firstOffset = value; }

	public long GetSecondOffset() { return _secondOffset; }
	public void SetSecondOffset(long value) { _secondOffset = value; }

	public int GetFirstIndex() { return _firstIndex; }
	public void SetFirstIndex(int value) { _firstIndex = value; }

	public int GetSecondIndex() { return _secondIndex; }
	public void SetSecondIndex(int value) { _secondIndex = value; }

	/// <summary>
	/// The text form starts with two decoded strings, then the member list, then a space and a
	/// closing brace.
	/// </summary>
	public override string ToString()
	{
		StringBuilder builder = new StringBuilder(StringDecoder.GetString(1410030917));

		builder.Append(StringDecoder.GetString(1410030241));
		// PrintMembers always returns true, so the space before '}' is always added.
		if (this.PrintMembers(builder))
			builder.Append(' ');
		builder.Append('}');
		return builder.ToString();
	}

	private bool PrintMembers(StringBuilder builder)
	{
		// Writes each field in declaration order after its label. The labels are fixed text and
		// differ from the field names.
		builder.Append("IsPlaying = ");
		builder.Append(this.GetFirstFlag().ToString());
		builder.Append(", IsRecording = ");
		builder.Append(this.GetSecondFlag().ToString());
		builder.Append(", PositionSamples = ");
		builder.Append(this.GetFirstOffset().ToString());
		builder.Append(", LatencySamples = ");
		builder.Append(this.GetSecondOffset().ToString());
		builder.Append(", TempoDenominator = ");
		builder.Append(this.GetFirstIndex().ToString());
		builder.Append(", TempoNumerator = ");
		builder.Append(this.GetSecondIndex().ToString());
		return true;
	}

	public static bool operator !=(ViewportState left, ViewportState right) => !(left == right);

	/// <summary>
	/// Both operators route to Equals, so all equality checks compare the same six fields.
	/// </summary>
	public static bool operator ==(ViewportState left, ViewportState right) => left.Equals(right);

	public override int GetHashCode()
	{
		// Combines the field hashes in declaration order with a fixed multiplier, wrapping on
		// overflow unless checking is on. An all-default state hashes to 0 because false, 0L and 0
		// each hash to 0.
		return ((((EqualityComparer<bool>.Default.GetHashCode(_firstFlag) * -1521134295 + EqualityComparer<bool>.Default.GetHashCode(_secondFlag)) * -1521134295 + EqualityComparer<long>.Default.GetHashCode(_firstOffset)) * -1521134295 + EqualityComparer<long>.Default.GetHashCode(_secondOffset)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(_firstIndex)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(_secondIndex);
	}

	public override bool Equals(object obj) => obj is ViewportState other && this.Equals(other);

	public bool Equals(ViewportState other)
	{
		// All six fields must match; the comparison stops at the first difference.
		return EqualityComparer<bool>.Default.Equals(_firstFlag, other._firstFlag)
			&& EqualityComparer<bool>.Default.Equals(_secondFlag, other._secondFlag) && EqualityComparer<long>.Default.Equals(_firstOffset, other._firstOffset)
			&& EqualityComparer<long>.Default.Equals(_secondOffset, other._secondOffset) && EqualityComparer<int>.Default.Equals(_firstIndex, other._firstIndex)
			&& EqualityComparer<int>.Default.Equals(_secondIndex, other._secondIndex);
	}

	/// <summary>
	/// Supports tuple-style deconstruction in the same order as the constructor.
	/// </summary>
	public void Deconstruct(out bool firstFlag, out bool secondFlag, out long firstOffset, out long secondOffset, out int firstIndex, out int secondIndex)
	{
		firstFlag = GetFirstFlag();
		secondFlag = GetSecondFlag();
		firstOffset = GetFirstOffset();
		secondOffset = GetSecondOffset();
		firstIndex = GetFirstIndex();
		secondIndex = GetSecondIndex();
	}
}
