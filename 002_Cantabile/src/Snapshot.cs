/*
 * Holds a mutable value made of an index array, an optional long and a SignalSpec, with equality
 * over all three fields plus the exact runtime type. Create builds one from four untyped arguments
 * by passing each through a parser along with the same decoded string. The getters, setters, Clone
 * and Deconstruct all read or write those same three fields. ErrorReport is a separate plain
 * record whose fields map to JSON keys through Topten.JsonKit attributes.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Collections.Generic;
using System.Collections.Concurrent;
using Topten.JsonKit;

sealed class Snapshot : IEquatable<Snapshot>
{
    private int[] indexes;
    private long? reference;
    private SignalSpec subscriber;

    public Snapshot(int[] indexes, long? reference, SignalSpec subscriber)
    {
        this.indexes = indexes;
        this.reference = reference;
        this.subscriber = subscriber;
    }

    /// <summary>
    /// Copies only field references, so a clone shares its source's indexes array. Changing an
    /// element through one is seen by the other, while SetValues on one replaces only its own
    /// field.
    /// </summary>
    private Snapshot(Snapshot source)
    {
        indexes = source.indexes;
        reference = source.reference;
        subscriber = source.subscriber;
    }

    /// <summary>
    /// Compared in Equals and mixed into the hash so that only objects of exactly this type match;
    /// the class is sealed, so this holds for every non-null operand.
    /// </summary>
    private Type EqualityContract
    {
        get
        {
            return typeof(Snapshot);
        }
    }

    public int[] GetValues()
    {
        return indexes;
    }

    public void SetValues(int[] indexes)
    {
         this.indexes = indexes;
    }

    public long? GetLimit()
    {
        return reference;
    }

    public void SetLimit(long? reference)
    {
        this.reference = reference;
    }

    public SignalSpec GetOwner()
    {
        return subscriber;
    }

    public void SetOwner(SignalSpec subscriber)
    {
        this.subscriber = subscriber;
    }

    /// <summary>
    /// arg2 and arg3 both feed the nullable long, and all three parsers receive the same decoded
    /// string as their first argument.
    /// </summary>
    public static Snapshot Create(object arg1, object arg2, object arg3, object arg4)
    {
        int[] a = IndexParser2.ParseIndices(StringDecoder.GetString(1409897165), arg1);

        long? b = ParameterChecks.ParseNullableLong(StringDecoder.GetString(1409897165), arg2, arg3);

        SignalSpec o = SignalSpec.ParseSpec(StringDecoder.GetString(1409897165), arg4);

        return new Snapshot(a, b, o);
    }

    public override string ToString()
    {
        var sb = new StringBuilder("{");
        sb.Append(" VarKey");
        // PrintMembers returns true on every path, so a space always precedes the closing brace.
        if (PrintMembers(sb))
            sb.Append(' ');
        sb.Append('}');
        return sb.ToString();
    }

    private bool PrintMembers(StringBuilder stringBuilder)
    {
        // Throws InsufficientExecutionStackException instead of overflowing the stack if printing
        // a member recurses deeply.
        RuntimeHelpers.EnsureSufficientExecutionStack();
        stringBuilder.Append("indexes = ");
        stringBuilder.Append(GetValues());
        stringBuilder.Append(", reference = ");
        stringBuilder.Append(GetLimit().ToString());
        stringBuilder.Append(", subscriber = ");
        stringBuilder.Append(GetOwner());
        return true;
    }

    public static bool operator !=(Snapshot @this, Snapshot x)
    {
        return !(@this == x);
    }

    public static bool operator ==(Snapshot @this, Snapshot x)
    {
        // The object casts make these reference tests, which avoids recursing into this operator.
        // Two nulls compare equal, and a null left side with a non-null right is false without
        // calling Equals.
        return @this == (object)x || (!((object)@this == null) && @this.Equals(x));
    }

    public override int GetHashCode()
    {
        // Folds each field's hash into the running value by multiplying by -1521134295 and adding;
        // the products may overflow and wrap unless the build enables checked arithmetic.
        return ((EqualityComparer<Type>.Default.GetHashCode(EqualityContract) * -1521134295 + EqualityComparer<int[]>.Default.GetHashCode(indexes)) * -1521134295 + EqualityComparer<long?>.Default.GetHashCode(reference)) * -1521134295 + EqualityComparer<SignalSpec>.Default.GetHashCode(subscriber);
    }

    public override bool Equals(object obj)
    {
        return Equals(obj as Snapshot);
    }

    public bool Equals(Snapshot x)
    {
        // The default int[] comparer compares by reference, so two snapshots holding separate
        // arrays with equal contents are not equal.
        return this == (object)x || (!((object)x == null) && EqualityContract == x.EqualityContract && EqualityComparer<int[]>.Default.Equals(indexes, x.indexes) && EqualityComparer<long?>.Default.Equals(reference, x.reference) && EqualityComparer<SignalSpec>.Default.Equals(subscriber, x.subscriber));
    }

    public Snapshot Clone()
    {
        return new Snapshot(this);
    }

    public void Deconstruct(out int[] values, out long? limit, out SignalSpec owner)
    {
        values = GetValues();
        limit = GetLimit();
        owner = GetOwner();
    }

}

// The kind of a recorded fault; stored with the report and read back as it was written
enum ErrorKind
{
}

sealed class ErrorReport
{
    /// <summary>
    /// Each Json attribute names the key JsonKit uses when writing or reading that field.
    /// </summary>
    [Json("kind")]
    public ErrorKind Kind;

    [Json("fatal")]
    public bool Fatal;

    [Json("message")]
    public string Message;

    [Json("details")]
    public string Details;

    [Json("thread")]
    public string Thread;

}
