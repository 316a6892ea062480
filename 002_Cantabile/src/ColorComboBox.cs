using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;

class ColorComboBox : ComboBox<BasicColor>
{
    public ColorComboBox()
    {
        Items.AddRange(Enumerable.Range(0, ColorScheme.names.Length).Select(x => (BasicColor)x));
        Width = 140;
    }

    /// <summary>
    /// Auto is not an index into ColorScheme.names, so it must be handled before the array lookup.
    /// </summary>
    protected override string OnFormatItem(BasicColor item)
    {
        if (item == BasicColor.Auto)
            return _autoText;
        return ColorScheme.names[(int)item];
    }

    public string GetAutoLabel()
    {
        return _autoText;
    }

    /// <summary>
    /// Passing null removes the automatic entry; any other text adds it as the first item, so the
    /// list always matches the label state.
    /// </summary>
    public void SetAutoLabel(string autoText)
    {
        // Store auto text
        _autoText = autoText;

        // Rebuild list of items
        Items.Clear();

        // If null, don't include an auto entry
        if (_autoText == null)
        {
            Items.AddRange(Enumerable.Range(0, ColorScheme.names.Length).Select(x => (BasicColor)x));
            return;

        }

        // Add in auto text

        Items.AddRange(Enumerable.Range(-1, ColorScheme.names.Length + 1).Select(x => (BasicColor)x));
    }

    string _autoText = TextIDs.T0G_AUTO.ManagedText();
}
