using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// A wrapper around any object that compares and hashes by the wrapped value
/// </summary>
/// <remarks>
/// Useful as a dictionary key where you want equality based on the wrapped value
/// </remarks>
[method: DebuggerHidden]
internal sealed class QueryResult<T>(T value)
{
	/// <summary>
	/// Returns the wrapped value
	/// </summary>
	public T value { get; } = value;

    [DebuggerHidden]
    public override bool Equals(object? obj)
	{
        // A wrapper of a different T never matches; values compare with T's default equality.
        return ReferenceEquals(this, obj) || (obj is QueryResult<T> o) && EqualityComparer<T>.Default.Equals(value, o.value);
	}

    [DebuggerHidden]
    public override int GetHashCode()
    {
        // Uses the same comparer as Equals, so equal values always hash alike.
        return -1676546487 + EqualityComparer<T>.Default.GetHashCode(value!);
    }

    [DebuggerHidden]
    public override string ToString()
    {
        return $"{value}";
    }
}
