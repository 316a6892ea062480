/*
 * An immutable record of three values that compares by value. Two records are equal when all three
 * parts match under their types' default equality comparers, and equal records give equal hashes.
 */
using System;
using System.Collections.Generic;

class ContentRecord<TWatchId, TName, TContent>
{
    public ContentRecord(TWatchId watchId, TName name, TContent content)
    {
        this.watchId = watchId;
        this.name = name;
        this.content = content;
    }

    public TWatchId watchId { get; }
    public TName name { get; }
    public TContent content { get; }

    public override bool Equals(object obj)
    {
        var other = obj as ContentRecord<TWatchId, TName, TContent>;
        // An object of another type casts to null here, so it never compares equal.
        return ReferenceEquals(this, other) || other != null && EqualityComparer<TWatchId>.Default.Equals(watchId, other.watchId) && EqualityComparer<TName>.Default.Equals(name, other.name) && EqualityComparer<TContent>.Default.Equals(content, other.content);
    }

    public override int GetHashCode()
    {
        // Each part's hash is folded in by multiply-and-add, so swapping two values usually
        // changes the result.
        return ((-879049850 + EqualityComparer<TWatchId>.Default.GetHashCode(watchId)) * -1521134295 + EqualityComparer<TName>.Default.GetHashCode(name)) * -1521134295 + EqualityComparer<TContent>.Default.GetHashCode(content);
    }

    public override string ToString()
    {
        return string.Format("{{ \"name\":\"{0}\", \"watchId\": \"{1}\", \"content\":\"{2}\" }}", watchId, name, content);
    }
}
