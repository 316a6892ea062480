/*
 * Holds an index array, a non-negative timestamp and a count, built from loose arguments by
 * Create, and gives them record-style value equality, hashing, copying and deconstruction.
 * Equality compares the array through the default comparer, which for arrays means by reference,
 * so two requests with equal contents in different arrays are not equal. Clone shares the same
 * array with the original instead of duplicating it.
 */
using System;

sealed class CaptureRequest : IEquatable<CaptureRequest>
{
    public CaptureRequest(int[] values, long timestamp, int count)
    {
        this.values = values;
        this.timestamp = timestamp;
        this.count = count;
    }

    /// <summary>
    /// Used only by Clone; it copies field values, so the clone and the original refer to one
    /// values array.
    /// </summary>
    CaptureRequest(CaptureRequest other)
    {
        values = other.values;
        timestamp = other.timestamp;
        count = other.count;
    }

    /// <summary>
    /// Equals requires both sides to report this same type, and the hash starts from it.
    /// </summary>
    Type EqualityContract => typeof(CaptureRequest);

    int[] values;
    long timestamp;
    int count;

    public int[] GetValues()
    {
        return values;
    }

    public void SetValues(int[] values)
    {
        this.values = values;
    }

    public long GetTimestamp()
    {
        return timestamp;
    }

    public void SetTimestamp(long timestamp)
    {
        this.timestamp = timestamp;
    }

    public int GetCount()
    {
        return count;
    }

    public void SetCount(int count)
    {
        this.count = count;
    }

    /// <summary>
    /// Each raw argument is validated before construction: count must lie from 1 to 480000, the
    /// timestamp must be a non-negative long, and values go through ParseIndices; those helpers
    /// decide what happens on bad input.
    /// </summary>
    public static CaptureRequest Create(object values, object timestamp, object count)
    {
        return new CaptureRequest(
            IndexParser2.ParseIndices("CacheKey", values),
            ParameterChecks.ParseNonNegativeLong("CacheKey", timestamp),
            ParameterChecks.ParseIntInRange("CacheKey", "Count", count, 1, 480000));
    }

    public override string ToString()
    {
        System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder("Array { ");
        stringBuilder.Append("Array = ");
        // PrintMembers always returns true, so a space always comes before the closing brace.
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    bool PrintMembers(System.Text.StringBuilder builder)
    {
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append("Array = ");
        // Appending an int[] writes the array object's ToString, which is its type name, not its
        // elements.
        builder.Append(GetValues());
        builder.Append(", Length = ");
        builder.Append(GetTimestamp().ToString());
        builder.Append(", Rank = ");
        builder.Append(GetCount().ToString());
        return true;
    }

    public static bool operator !=(CaptureRequest t1, CaptureRequest t2) => !(t1 == t2);

    /// <summary>
    /// The reference check covers both-null and same-instance cases; otherwise a non-null left side
    /// defers to Equals, and a null left side against a non-null right is false.
    /// </summary>
    public static bool operator ==(CaptureRequest t1, CaptureRequest t2) => t1 == (object)t2 || (object)t1 != null && t1.Equals(t2);

    public override int GetHashCode()
    {
        int hash = System.Collections.Generic.EqualityComparer<Type>.Default.GetHashCode(EqualityContract);
        // Each field is folded in by multiplying the running hash by a fixed constant and adding
        // the field's hash; in the default unchecked context the int overflow wraps silently.
        hash = hash * -1521134295 + System.Collections.Generic.EqualityComparer<int[]>.Default.GetHashCode(values);
        hash = hash * -1521134295 + System.Collections.Generic.EqualityComparer<long>.Default.GetHashCode(timestamp);
        return hash * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(count);
    }

    public override bool Equals(object obj) => Equals(obj as CaptureRequest);

    public bool Equals(CaptureRequest other) => this == (object)other || (object)other != null && EqualityContract == other.EqualityContract && System.Collections.Generic.EqualityComparer<int[]>.Default.Equals(values, other.values) && System.Collections.Generic.EqualityComparer<long>.Default.Equals(timestamp, other.timestamp) && System.Collections.Generic.EqualityComparer<int>.Default.Equals(count, other.count);

    public CaptureRequest Clone() => new CaptureRequest(this);

    /// <summary>
    /// Lets a request be unpacked with tuple syntax, for example var (v, t, c) = request.
    /// </summary>
    public void Deconstruct(out int[] values, out long timestamp, out int count)
    {
        values = GetValues();
        timestamp = GetTimestamp();
        count = GetCount();
    }
}
