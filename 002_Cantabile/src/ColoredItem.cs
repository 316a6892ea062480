/*
 * Stores an item's color and owning playlist, and tags each item with a kind value in JSON so the
 * right subclass can be rebuilt on load. On writing, the subclass hook OnBeforeJsonWriting runs
 * first, then the kind is written. RegisterFactory installs the matching reader. The other
 * internal hooks are empty here and are meant for subclasses to override.
 */
using System.IO;
using Cantabile;
using Cantabile.Core;
using Topten.JsonKit;

public class ColoredItem : IJsonWriting
{
    Playlist? _owner;

    [Json("color")]
    BasicColor _color;

    public ColoredItem()
    {
    }

    public Playlist? GetOwner() => _owner;

    internal void SetOwner(Playlist? owner)
    {
        _owner = owner;
    }

    public BasicColor GetColor() => _color;

    public void SetColor(BasicColor color)
    {
        _color = color;
    }

    internal virtual void OnAttached(ValueContext context)
    {
    }

    internal virtual void OnDetached()
    {
    }

    internal virtual void OnValidate()
    {
    }

    internal virtual void OnReset()
    {
    }

    internal virtual void OnBeforeJsonWriting()
    {
    }

    void IJsonWriting.OnJsonWriting(IJsonWriter w)
    {
        OnBeforeJsonWriting();
        // This key is the same string the factory in RegisterFactory checks, so written items read
        // back as the same kind.
        w.WriteKey(Compatibility.S__N67[4]);
        // SongPerformance or any subclass of it gets the first kind. Every other item gets the
        // second.
        switch (this)
        {
            case SongPerformance: w.WriteStringLiteral(Compatibility.S__N69[0]); break;
            default: w.WriteStringLiteral(Compatibility.S__N69[1]); break;
        }
    }

    public static void RegisterFactory()
    {
        Json.RegisterTypeFactory(typeof(ColoredItem), (r, type) =>
        {
            // Two type names map straight to SongPerformance without reading a value. The kind key
            // reads a literal. Any other name returns null.
            if (type == Compatibility.S__N69[2] || type == Compatibility.S__N69[3])
                return new SongPerformance();
            else if (type == Compatibility.S__N67[4])
                return r.ReadLiteral(o =>
                {
                    string kind = (string)o;
                    if (kind == Compatibility.S__N69[0])
                        return new SongPerformance();
                    else if (kind == Compatibility.S__N69[1])
                        return new TitleModel();
                    else
                        throw new InvalidDataException(string.Format(Compatibility.S__N69[4], o));
                });
            else
                return null;
        });
    }
}
