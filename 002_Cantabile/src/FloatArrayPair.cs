/*
 * A mutable pair of two float array references, read and written as first and second. Equality,
 * hashing, cloning and deconstruction all work on those two references plus a fixed type token.
 */
using System;

internal sealed class FloatArrayPair : IEquatable<FloatArrayPair>
{
    private float[] ChannelMask;
    private float[] NewChannel;

    public FloatArrayPair(float[] channelMask, float[] newChannel)
    {
        ChannelMask = channelMask;
        NewChannel = newChannel;
    }

    /// <summary>
    /// Clone uses this; only the two array references are copied, so a clone shares its arrays with
    /// the original.
    /// </summary>
    private FloatArrayPair(FloatArrayPair original)
    {
        ChannelMask = original.ChannelMask;
        NewChannel = original.NewChannel;
    }

    /// <summary>
    /// Equality and hashing both include this token; the class is sealed, so it is always
    /// FloatArrayPair.
    /// </summary>
    private Type EqualityContract => typeof(FloatArrayPair);

    public float[] GetFirst() => ChannelMask;
    public void SetFirst(float[] value) => ChannelMask = value;
    public float[] GetSecond() => NewChannel;
    public void SetSecond(float[] value) => NewChannel = value;

    public override string ToString()
    {
        var sb = new System.Text.StringBuilder(R.__firstBigFrogOSqueaks_);
        sb.Append(R.__youNoOutPeople);
        // The helper always returns true, so a space is always written before the closing brace.
        if (ToString(sb))
            sb.Append(' ');
        sb.Append('}');
        return sb.ToString();
    }

    private bool ToString(System.Text.StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing when the stack is
        // nearly exhausted.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(R.__fBRF26029FwKatL1b38_);
        builder.Append(GetFirst());
        builder.Append(R.__anD21677FONBhK1b38);
        builder.Append(GetSecond());
        return true;
    }

    public static bool operator !=(FloatArrayPair left, FloatArrayPair right) { return !(left == right); }

    /// <summary>
    /// Two nulls are equal, and a null left side is unequal to a non-null right side; all other
    /// cases go to Equals.
    /// </summary>
    public static bool operator ==(FloatArrayPair left, FloatArrayPair right)
    {
        return ReferenceEquals(left, right) || !ReferenceEquals(left, null) && left.Equals(right);
    }

    public override int GetHashCode()
    {
        int hashCode = global::System.Collections.Generic.EqualityComparer<System.Type>.Default.GetHashCode(EqualityContract);
        // Each field is folded in as hash * -1521134295 + fieldHash. The default comparer hashes
        // an array by reference, so pairs with equal contents in distinct arrays usually hash
        // differently.
        hashCode = hashCode * -1521134295 + global::System.Collections.Generic.EqualityComparer<float[]>.Default.GetHashCode(ChannelMask);
        hashCode = hashCode * -1521134295 + global::System.Collections.Generic.EqualityComparer<float[]>.Default.GetHashCode(NewChannel);
        return hashCode;
    }

    public override bool Equals(object other)
    {
        return Equals(other as FloatArrayPair);
    }

    public bool Equals(FloatArrayPair other)
    {
        // The arrays are compared by reference, not element by element.
        return ReferenceEquals(this, other) || !ReferenceEquals(other, null) && EqualityContract == other.EqualityContract && global::System.Collections.Generic.EqualityComparer<float[]>.Default.Equals(ChannelMask, other.ChannelMask) && global::System.Collections.Generic.EqualityComparer<float[]>.Default.Equals(NewChannel, other.NewChannel);
    }

    public FloatArrayPair Clone()
    {
        return new FloatArrayPair(this);
    }

    public void Deconstruct(out float[] channelMask, out float[] newChannel)
    {
        channelMask = GetFirst();
        newChannel = GetSecond();
    }
}
