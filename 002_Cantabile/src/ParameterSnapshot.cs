/*
 * Mutable holder for a viewport state, an index array and a jagged float matrix, with record-style
 * value equality, cloning and deconstruction. Equals and GetHashCode compare the arrays by
 * reference, not by their contents. Extra getters read flags, offsets and an index straight
 * through the handle, and ToString writes all of them.
 */
using System;
using System.Collections.Generic;

internal sealed class ParameterSnapshot : IEquatable<ParameterSnapshot>
{
    private ViewportState handle;
    /// <summary>
    /// The arrays are stored as passed in, so later changes by the caller show through this
    /// snapshot.
    /// </summary>
    private int[] indices;
    private float[][] matrix;

    public ParameterSnapshot(ViewportState handle, int[] indices, float[][] matrix)
    {
        this.handle = handle;
        this.indices = indices;
        this.matrix = matrix;
    }

    /// <summary>
    /// Shallow copy used by Clone: the clone shares the same handle and the same arrays.
    /// </summary>
    private ParameterSnapshot(ParameterSnapshot original)
    {
        this.handle = original.handle;
        this.indices = original.indices;
        this.matrix = original.matrix;
    }

    /// <summary>
    /// Takes part in Equals and GetHashCode, and always yields this type because the class is
    /// sealed.
    /// </summary>
    private Type EqualityContract => typeof(ParameterSnapshot);

    public ViewportState GetHandle() => this.handle;

    public void SetHandle(ViewportState value) => this.handle = value;

    public int[] GetIndices() => this.indices;

    public void SetIndices(int[] value) => this.indices = value;

    public float[][] GetMatrix() => this.matrix;

    public void SetMatrix(float[][] value) => this.matrix = value;

    /// <summary>
    /// These getters dereference the handle, so a null handle makes them throw.
    /// </summary>
    public bool GetHandleFlagA() => GetHandle().GetFirstFlag();
    public bool GetHandleFlagB() => GetHandle().GetSecondFlag();
    public long GetHandleLongA() => GetHandle().GetFirstOffset();
    public long GetHandleLongB() => GetHandle().GetSecondOffset();
    public int GetHandleCount() => GetHandle().GetFirstIndex();

    public override string ToString()
    {
        var builder = new System.Text.StringBuilder(StringDecoder.GetString(1410030214));
        builder.Append(StringDecoder.GetString(1410030241));
        // ToString(builder) always returns true, so a space always comes before the closing brace.
        if (ToString(builder))
            builder.Append(' ');
        builder.Append('}');
        return builder.ToString();
    }

    private bool ToString(System.Text.StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException instead of letting deeply nested printing
        // overflow the stack.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringDecoder.GetString(1410030255));
        builder.Append(this.GetHandle().ToString());
        builder.Append(StringDecoder.GetString(1410030265));
        // Arrays go through Append(object), which writes the array's type name rather than its
        // elements.
        builder.Append(this.GetIndices());
        builder.Append(StringDecoder.GetString(1410030285));
        builder.Append(this.GetMatrix());
        builder.Append(StringDecoder.GetString(1410030301));
        builder.Append(this.GetHandleFlagA());
        builder.Append(StringDecoder.GetString(1410030316));
        builder.Append(this.GetHandleFlagB());
        builder.Append(StringDecoder.GetString(1410030848));
        builder.Append(this.GetHandleLongA());
        builder.Append(StringDecoder.GetString(1410030878));
        builder.Append(this.GetHandleLongB());
        builder.Append(StringDecoder.GetString(1410030903));
        builder.Append(this.GetHandleCount());
        return true;
    }

    public static bool operator !=(ParameterSnapshot a, ParameterSnapshot b) => !(a == b);

    /// <summary>
    /// ReferenceEquals covers two nulls. Otherwise a null left side gives false.
    /// </summary>
    public static bool operator ==(ParameterSnapshot a, ParameterSnapshot b) => object.ReferenceEquals(a, b) || (a is object && a.Equals(b));

    /// <summary>
    /// Array hashes are reference-based, which matches Equals.
    /// </summary>
    public override int GetHashCode() => ((EqualityComparer<Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + EqualityComparer<ViewportState>.Default.GetHashCode(this.handle)) * -1521134295 + EqualityComparer<int[]>.Default.GetHashCode(this.indices)) * -1521134295 + EqualityComparer<float[][]>.Default.GetHashCode(this.matrix);

    public override bool Equals(object obj) => Equals(obj as ParameterSnapshot);

    /// <summary>
    /// Two snapshots holding equal contents in separate arrays compare unequal.
    /// </summary>
    public bool Equals(ParameterSnapshot other) => object.ReferenceEquals(this, other) || (other is object && (this.EqualityContract == other.EqualityContract) && EqualityComparer<ViewportState>.Default.Equals(this.handle, other.handle) && EqualityComparer<int[]>.Default.Equals(this.indices, other.indices) && EqualityComparer<float[][]>.Default.Equals(this.matrix, other.matrix));

    public ParameterSnapshot Clone() => new ParameterSnapshot(this);

    /// <summary>
    /// Lets callers write `var (h, i, m) = snapshot`.
    /// </summary>
    public void Deconstruct(out ViewportState handle, out int[] indices, out float[][] matrix)
    {
        handle = this.GetHandle();
        indices = this.GetIndices();
        matrix = this.GetMatrix();
    }
}
