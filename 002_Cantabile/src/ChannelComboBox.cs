/*
 * A channel picker listing channels 0 to 15, shown one-based, optionally preceded by a -1 entry
 * labelled as either an "any" or a "none" choice. The two include flags exclude each other, and
 * each setter rebuilds the item list at once.
 */
using System.Linq;
using Topten.GuiKit;

internal sealed class ChannelComboBox : ComboBox<int>
{
    private bool _includeNone;
    private bool _includeAny = true;

    public ChannelComboBox()
    {
        SetIncludeAny(true);
        Width = 60;
    }

    public bool GetIncludeAny()
    {
        return _includeAny;
    }

    public void SetIncludeAny(bool value)
    {
        _includeAny = value;
        // Turning this on clears _includeNone, but turning it off leaves _includeNone alone, so
        // both flags can end up false and then no -1 entry is listed.
        if (_includeAny)
        {
            _includeNone = false;
        }
        RebuildItems();
    }

    public bool GetIncludeNone()
    {
        return _includeNone;
    }

    public void SetIncludeNone(bool value)
    {
        _includeNone = value;
        if (_includeNone)
        {
            _includeAny = false;
        }
        RebuildItems();
    }

    private void RebuildItems()
    {
        Items.Clear();
        if (HasSpecialItem())
        {
            // -1 through 15 gives seventeen items, with the special entry first.
            Items.AddRange(Enumerable.Range(-1, 17));
            return;
        }
        Items.AddRange(Enumerable.Range(0, 16));
    }

    protected override string OnFormatItem(int channel)
    {
        if (channel >= 0)
        {
            // The shown number is channel + 1, so 0 appears as 1 and 15 as 16.
            return string.Format(StringDecoder.GetString(1410056976), channel + 1);
        }
        // With the special entry present and _includeAny off, the list is in "none" mode.
        if (!_includeAny)
        {
            return Localizer.Translate(StringDecoder.GetString(1410046533), null);
        }
        return Localizer.Translate(StringDecoder.GetString(1410044615), null);
    }

    private bool HasSpecialItem()
    {
        return _includeAny || _includeNone;
    }
}
