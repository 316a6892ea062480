/*
 * Builds DisplayText values from strings in three ways: as given, HTML-encoded with one further
 * substitution, or percent-escaped with Uri.EscapeDataString.
 */
using System;
using System.Net;

internal sealed class MarkupFactory
{
    private ScopeStack _scope;

    public MarkupFactory(ScopeStack scope)
    {
        _scope = scope;
    }

    public DisplayText CreateRaw(string text)
    {
        return new DisplayText(text);
    }

    public DisplayText CreateEncoded(string text)
    {
        // Encoding runs first, so the replacement acts on text that is already escaped.
        return CreateRaw(WebUtility.HtmlEncode(text).Replace(StringDecoder.GetString(1410044549), StringDecoder.GetString(1409889521)));
    }

    public DisplayText CreateUrlEncoded(string text)
    {
        return new DisplayText(Uri.EscapeDataString(text));
    }
}
