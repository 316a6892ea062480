/*
 * Immutable single-value wrapper with value equality: two boxes are equal when
 * EqualityComparer<T>.Default judges their values equal.
 */
using System;

internal sealed class ValueBox4<T>
{
	[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
	private readonly T value;

	[System.Diagnostics.DebuggerHidden]
	public ValueBox4(T value)
	{
		this.value = value;
	}

	public T items => value;

	[System.Diagnostics.DebuggerHidden]
	public override bool Equals(object other)
	{
		// Reference identity short-circuits, and a null value only equals another null value.
		return this == other || (other is ValueBox4<T> && System.Collections.Generic.EqualityComparer<T>.Default.Equals(value, ((ValueBox4<T>)other).value));
	}

	[System.Diagnostics.DebuggerHidden]
	public override int GetHashCode()
	{
		// A null value hashes as zero, so the result is then just the constant.
		return 1982597362 + System.Collections.Generic.EqualityComparer<T>.Default.GetHashCode(value);
	}

	[System.Diagnostics.DebuggerHidden]
	public override string ToString()
	{
		return string.Format("{{ items = {0} }}", value);
	}
}
