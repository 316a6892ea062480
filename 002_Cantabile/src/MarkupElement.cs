/*
 * Builds an in-memory markup tree in which each element holds an ordered mix of child elements and
 * text strings, plus an attribute map. WriteTo serializes the tree recursively into tag text. It
 * puts CRLF line breaks around element content, except for elements tagged "Note". The builder
 * methods return the element they were called on, so calls can be chained.
 */
using System;
using System.Collections.Generic;
using System.Linq;

internal sealed class MarkupElement
{
    string _name;
    MarkupElement _parent;
    public Dictionary<string, string> attributes = new Dictionary<string, string>();
    /// <summary>
    /// Holds MarkupElement and string items in insertion order. It stays null until the first child
    /// or text is added.
    /// </summary>
    List<object> _children;

    public string Tag()
    {
        return _name;
    }

    public void SetTag(string value)
    {
        _name = value;
    }

    public MarkupElement GetParent()
    {
        return _parent;
    }

    public void SetParent(MarkupElement value)
    {
        _parent = value;
    }

    public MarkupElement(string name)
    {
        SetTag(name);
    }

    public void WriteTo(System.IO.TextWriter o)
    {
        o.Write("<");
        o.Write(Tag());

        foreach (var i in attributes)
        {
            o.Write(" ");
            o.Write(i.Key);
            // An attribute with a null value is written as a bare key with no "=". Values are
            // escaped but keys are written as given.
            if (i.Value != null)
            {
                o.Write("=\"");
                o.Write(Escape(i.Value));
                o.Write("\"");
            }
        }

        o.Write(">");

        if (Tag() != "Note")
            o.Write("\r\n");

        if (_children != null)
        {
            bool lastWasString = false;
            // A CRLF is inserted only between a text item and a following element. Consecutive
            // text items and consecutive elements are written with nothing between them.
            foreach (var i in _children)
            {
                if (i is MarkupElement t)
                {
                    if (lastWasString)
                        o.Write("\r\n");

                    t.WriteTo(o);
                    lastWasString = false;
                }

                if (i is string s)
                {
                    o.Write(s);
                    lastWasString = true;
                }
            }
        }

        if (Tag() != "Note")
            o.Write("\r\n");

        o.Write("</");
        o.Write(Tag());
        o.Write(">");
    }

    /// <summary>
    /// Returns this parent, not the child, so chained calls keep adding to the same element.
    /// </summary>
    public MarkupElement AddChild(MarkupElement child)
    {
        if (_children == null)
            _children = new List<object>();
        child.SetParent(this);
        _children.Add(child);
        return this;
    }

    /// <summary>
    /// The text is stored unescaped and written verbatim, so markup characters pass through.
    /// AddEscapedText is the escaping variant.
    /// </summary>
    public MarkupElement AddText(string text)
    {
        if (_children == null)
            _children = new List<object>();
        _children.Add(text);
        return this;
    }

    public MarkupElement AddEscapedText(string text)
    {
        AddText(Escape(text));
        return this;
    }

    public MarkupElement SetAttribute(string key, string value)
    {
        attributes[key] = value;
        return this;
    }

    public MarkupElement AddClass(string value)
    {
        if (attributes.ContainsKey(""))
            attributes[""] = attributes[""] + " " + value;
        else
            attributes[""] = value;
        return this;
    }

    /// <summary>
    /// Returns the first element child, in insertion order, that passes every filter given. A null
    /// argument disables that filter, and text children are never matched.
    /// </summary>
    public MarkupElement FindChild(string name, string attrName = null, string attrVal = null)
    {
        if (_children == null)
            return null;

        foreach (MarkupElement i in _children.Where(x => x is MarkupElement))
        {
            if (name != null && i.Tag() != name)
                continue;
            if (attrName != null && i.attributes[""] != attrName)
                continue;
            if (attrVal != null && i.attributes["val"] != attrVal)
                continue;
            return i;
        }

        return null;
    }

    public static string Escape(string text)
    {
        // "&" is replaced first, so the ampersands introduced by the later entities are not
        // escaped a second time.
        return text.Replace("&", "&amp;")
                   .Replace("<", "&lt;")
                   .Replace("\"", "&quot;")
                   .Replace(">", "&gt;")
                   .Replace("'", "&apos;");
    }
}
