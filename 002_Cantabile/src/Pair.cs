/*
 * Immutable holder for two values. Equality and the hash code combine both values through their
 * types' default equality comparers, so two pairs whose parts are equal match as dictionary keys.
 * ToString joins the two parts with a colon.
 */
using System;
using System.Collections.Generic;
using Topten.JsonKit;
using Topten.RichTextKit;

internal sealed class Pair<T1, T2>
{
    public Pair(T1 items, T2 markdown)
    {
        this.items = items;
        this.markdown = markdown;
    }

    public T1 items { get; }

    public T2 markdown { get; }

    public override bool Equals(object obj)
    {
        return obj is Pair<T1, T2> other &&
               EqualityComparer<T1>.Default.Equals(items, other.items) &&
               EqualityComparer<T2>.Default.Equals(markdown, other.markdown);
    }

    public override int GetHashCode()
    {
        int hashCode = -718091467;
        // The first value's hash is mixed in and multiplied before the second is added, so
        // swapping the two values usually changes the result. In C#'s default unchecked context
        // the multiplication wraps on overflow.
        hashCode = (hashCode + EqualityComparer<T1>.Default.GetHashCode(items)) * -1521134295;
        hashCode = hashCode + EqualityComparer<T2>.Default.GetHashCode(markdown);
        return hashCode;
    }

    public override string ToString()
    {
        return $"{items}:{markdown}";
    }
}
