/*
 * Declares a contract for objects with a title, description, child entries, text translation and
 * formatting, alias and handler lookup, and change subscription.
 */
using System;
using System.Collections.Generic;

public interface IAliasable
{
    string Title();
    string Description();
    IAliasable WithOptions(IPluginEditor editor, bool flag);
    void Refresh();
    IEnumerable<ResourceEntry> GetChildren();
    string Translate(string text);
    string Format(string text);
    IBindingSource FindAlias(string name);
    IBindingTarget ResolveHandler(string name);
    Action Subscribe(Action<IBindingSource> handler);

    /// <summary>
    /// Implementers that don't override this expose no aliases.
    /// </summary>
    public IEnumerable<string> Aliases
    {
        get
        {
            yield break;
        }
    }
}
