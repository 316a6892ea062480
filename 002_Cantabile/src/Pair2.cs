/*
 * Immutable pair of two values with value equality: pairs are equal when both components match
 * under the default comparers, and the hash mixes both component hashes.
 */
using System.Collections.Generic;

sealed class Pair2<TBack, TFore>
{
    readonly TBack _back;
    readonly TFore _fore;

    public TBack First { get { return _back; } }
    public TFore Second {  get { return _fore; } }

    public Pair2(TBack a, TFore b)
    {
        _back = a;
        _fore = b;
    }

    public override bool Equals(object obj)
    {
        var a = obj as Pair2<TBack, TFore>;
        // Reference equality catches the same instance; a pair with other type arguments becomes
        // null under "as" and compares unequal.
        return a == this || (a != null && EqualityComparer<TBack>.Default.Equals(_back, a._back) && EqualityComparer<TFore>.Default.Equals(_fore, a._fore));
    }

    public override int GetHashCode()
    {
        return ((1817666195 + EqualityComparer<TBack>.Default.GetHashCode(_back)) * -1521134295) + EqualityComparer<TFore>.Default.GetHashCode(_fore);
    }

    public override string ToString()
    {
        return $"{{ {_back}, {_fore} }}";
    }
}
