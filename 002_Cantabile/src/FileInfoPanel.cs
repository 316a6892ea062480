/*
 * Shows a read-only table of label and value rows describing the current ItemTree, in a virtual
 * list whose row views are reused. Each row pairs a translated label with a delegate that computes
 * its value text from _file and the session each time it runs, so rows can be refreshed in place
 * without rebuilding the item list. The items are built once the panel has a host. SetFile then
 * either reloads the whole list, when a file appears or disappears, or refreshes the value text of
 * the visible rows, when one file replaces another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Topten.GuiKit;

// A panel listing information about a file
sealed class FileInfoPanel : LinearLayout, IVirtualListProvider
{
    /// <summary>
    /// Read through GetSession by the ratio and scale rows each time their values are evaluated, so
    /// it must be set before those rows are bound.
    /// </summary>
    IEventSequence _session;
    /// <summary>
    /// While this is null, GetItemCount reports zero rows, and the value delegates, which read it
    /// without a null check, are not reached through the list.
    /// </summary>
    ItemTree _file;
    VirtualList _list;
    /// <summary>
    /// Row definitions in display order; an item's index here is its index in the list.
    /// </summary>
    List<FileInfoItem> _items = new List<FileInfoItem>();

    public FileInfoPanel()
    {
        Orientation = Orientation.Vertical;
        ThemeClass = "change.mapping";

        Id = "topList";
        Background = Color.Red;
        Height = 220;
        MinHeight = 20;
        MaxHeight = 400;

        // The virtual list fills a scroll view and allows several rows to be selected at once.
        InitSubViews = new View[]
        {
            new ScrollView()
            {
                ContentView = _list = new VirtualList()
                {
                    Width = AutoSize.FillParent, Height = AutoSize.FillParent,
                    MultiSelect = true,
                },
            },
        };

        // The panel supplies the item count and row views itself, and every row gets a fixed
        // height of 22.
        _list.Provider = this;
        ((VirtualListVerticalLayout)_list.ListLayout).FixedItemHeight = 22;
    }

    /// <summary>
    /// Divides by 1048576 (2^20) and appends a translated unit suffix, so 3145728 bytes gives 3
    /// before formatting. Zero bytes returns the fallback text that most rows in this panel show
    /// when they have no value.
    /// </summary>
    string FormatMegabytes(ulong bytes)
    {
        if (bytes == 0)
            return StringDecoder.GetString(1410057326);
        return (bytes / 1048576.0).ToString(StringDecoder.GetString(1409982695)) + Localizer.Translate(StringDecoder.GetString(1409928718), null);
    }

    /// <summary>
    /// Returns early until a host is attached. Labels are translated once here, while each value
    /// delegate runs again on every bind or refresh.
    /// </summary>
    void RebuildItems()
    {
        if (!IsHostAttached)
            return;

        _items.Clear();
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1410065979), null), GetFileNameText));
        // A title that is empty or only whitespace counts as missing and shows the fallback text.
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1410044827), null), () =>
        {
            if (!string.IsNullOrWhiteSpace(_file.Title))
                return _file.Title;
            return StringDecoder.GetString(1410057326);
        }));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409979675), null), () =>
        {
            if (_file.Index2 == 0)
                return StringDecoder.GetString(1410057326);
            // The Index2 check above keeps a zero Index2 out of the divisor, and the double cast
            // makes the product floating-point. Example: MaxTime 2, start ticks 50, Level 3, end
            // ticks 100 and Index2 3 give 2*50*3/(100*3) = 1, formatted as 100.
            double ratio = _file.MaxTime * (double)GetSession().GetStartTicks() * _file.Level / (GetSession().GetEndTicks() * _file.Index2);
            return string.Format(StringDecoder.GetString(1409929071), ratio * 100);
        }));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409979700), null), GetAverageText));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409979752), null), () =>
        {
            if (_file.Index2 == 0)
                return StringDecoder.GetString(1410057326);
            return string.Format(StringDecoder.GetString(1409929071), _file.Range.GetPeak());
        }));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409979844), null), GetUsedMemoryText));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409979887), null), GetPeakMemoryText));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409979800), null), GetChecksumText));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409979416), null), GetSizeText));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409928724), null), GetRangeText));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409928759), null), GetScaleText));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409928778), null), GetIndexText));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409928792), null), () =>
        {
            // A zero Level shows the fallback text; otherwise the formatted number gets a
            // translated suffix.
            if (_file.Level != 0)
                return _file.Level.ToString(StringDecoder.GetString(1410045261)) + Localizer.Translate(StringDecoder.GetString(1409928828), null);
            return StringDecoder.GetString(1410057326);
        }));
        _items.Add(new FileInfoItem(Localizer.Translate(StringDecoder.GetString(1409928814), null), GetSequenceText));
        // Reloading makes the list ask again for the count and rebind its rows from the new items.
        _list.ReloadData();
    }

    public IEventSequence GetSession()
    {
        return _session;
    }

    public void SetSession(IEventSequence value)
    {
        _session = value;
    }

    protected override void OnHostAttached()
    {
        base.OnHostAttached();
        // Builds the items here because RebuildItems does nothing before a host is attached.
        RebuildItems();
    }

    public ItemTree GetFile()
    {
        return _file;
    }

    /// <summary>
    /// Going from no file to a file, or back, moves GetItemCount between 0 and the full count, so
    /// the whole list reloads. Replacing one file with another keeps the same rows, so only their
    /// values are recomputed. Setting null over null does nothing.
    /// </summary>
    public void SetFile(ItemTree value)
    {
        bool changed = (_file == null) != (value == null);
        _file = value;
        if (changed)
        {
            _list.ReloadData();
            return;
        }

        if (_file == null)
            return;

        // Only rows currently in view are refreshed; a reused row gets fresh values when
        // GetItemView binds it again.
        foreach (var info in _list.GetActiveViews())
        {
            ((FileInfoRow)info.View).Refresh();
        }
    }

    void IVirtualListProvider.SetList(VirtualList list)
    {
    }

    int IVirtualListProvider.GetItemCount()
    {
        if (_file == null)
            return 0;
        return _items.Count;
    }

    bool IVirtualListProvider.IsHeaderItem(int index) => false;

    /// <summary>
    /// Takes a reused row when the list offers one, otherwise creates one; Bind runs the item's
    /// value delegate right away.
    /// </summary>
    View IVirtualListProvider.GetItemView(int i)
    {
        var view = _list.GetReusableView<FileInfoRow>();
        if (view == null)
            view = new FileInfoRow();
        view.Bind(_items[i]);
        return view;
    }

    Size IVirtualListProvider.GetItemSize(int i)
    {
        throw new NotSupportedException();
    }

    string IVirtualListProvider.GetItemAutomationText(int i)
    {
        return null;
    }

    /// <summary>
    /// A non-zero Index2 counts as a loaded file. The directory and extension are stripped from
    /// Name, so "song.wav" gives "song"; a blank name shows a translated fallback instead.
    /// </summary>
    string GetFileNameText()
    {
        if (_file.Index2 != 0)
        {
            if (!string.IsNullOrWhiteSpace(_file.Name))
                return Path.GetFileNameWithoutExtension(_file.Name);
            return Localizer.Translate(StringDecoder.GetString(1410044650), null);
        }
        return StringDecoder.GetString(1410057326);
    }

    string GetAverageText()
    {
        if (_file.Index2 == 0)
            return StringDecoder.GetString(1410057326);
        return string.Format(StringDecoder.GetString(1409929071), _file.Range.GetLoad());
    }

    /// <summary>
    /// Both memory rows read the working set figures of _file.Primary and go through
    /// FormatMegabytes.
    /// </summary>
    string GetUsedMemoryText()
    {
        return FormatMegabytes(_file.Primary.WorkingSetSize);
    }

    string GetPeakMemoryText()
    {
        return FormatMegabytes(_file.Primary.PeakWorkingSetSize);
    }

    /// <summary>
    /// A zero checksum shows the fallback text instead of "0".
    /// </summary>
    string GetChecksumText()
    {
        if (_file.Checksum != 0)
            return _file.Checksum.ToString();
        return StringDecoder.GetString(1410057326);
    }

    /// <summary>
    /// Height comes first, then Width, joined by the same separator that GetRangeText uses.
    /// </summary>
    string GetSizeText()
    {
        return $"{_file.Height}{StringDecoder.GetString(1409994035)}{_file.Width}";
    }

    string GetRangeText()
    {
        return $"{_file.Minimum}{StringDecoder.GetString(1409994035)}{_file.Maximum}";
    }

    /// <summary>
    /// The session count is tested first, so the division never runs with a zero divisor. Example:
    /// Scale 5 and count 20 give 25 before formatting, and then a suffix is appended.
    /// </summary>
    string GetScaleText()
    {
        if (GetSession().GetCount() == 0 || _file.Scale == 0)
            return StringDecoder.GetString(1410057326);
        return (_file.Scale * 100.0 / GetSession().GetCount()).ToString(StringDecoder.GetString(1409982695)) + StringDecoder.GetString(1410011700);
    }

    string GetIndexText()
    {
        if (_file.Index2 != 0)
            return _file.Index2.ToString() + Localizer.Translate(StringDecoder.GetString(1410030435), null);
        return StringDecoder.GetString(1410057326);
    }

    /// <summary>
    /// With a non-zero Index2, one of two translated texts is chosen by whether Sequence is
    /// non-zero.
    /// </summary>
    string GetSequenceText()
    {
        if (_file.Index2 != 0)
        {
            if (_file.Sequence != 0)
                return Localizer.Translate(StringDecoder.GetString(1409928843), null);
            return Localizer.Translate(StringDecoder.GetString(1409928854), null);
        }
        return StringDecoder.GetString(1410057326);
    }

    // A single label/value row
    sealed class FileInfoRow : LinearLayout
    {
        /// <summary>
        /// Kept so Refresh can run the same delegate again without touching the label.
        /// </summary>
        FileInfoItem _item;
        TextView _label;
        TextView _value;

        /// <summary>
        /// The label column is 150 wide on the left, and the value fills the rest, right-aligned;
        /// both hold a single line.
        /// </summary>
        public FileInfoRow() : base(Orientation.Horizontal)
        {
            ThemeClass = StringDecoder.GetString(1409929191);
            Gravity = Gravity.Left | Gravity.CenterVertical;
            InitSubViews = new View[]
            {
                _label = new TextView()
                {
                    ThemeClass = StringDecoder.GetString(1410007798),
                    Text = string.Empty,
                    Width = 150,
                    Height = AutoSize.WrapContent,
                    MaxLines = 1,
                    MarginLeft = 5,
                },
                _value = new TextView()
                {
                    ThemeClass = StringDecoder.GetString(1409979106),
                    Width = AutoSize.FillParent,
                    Gravity = Gravity.Right | Gravity.CenterVertical,
                    MarginRight = 5,
                    MaxLines = 1,
                },
            };
        }

        public void Bind(FileInfoItem item)
        {
            _item = item;
            _label.Text = item.Label;
            _value.Text = item.ValueFunc();
        }

        /// <summary>
        /// Needs an earlier Bind, because it reuses the stored item.
        /// </summary>
        public void Refresh()
        {
            _value.Text = _item.ValueFunc();
        }
    }

    /// <summary>
    /// Pairs a label that is fixed when the items are built with a delegate that runs on every bind
    /// and refresh.
    /// </summary>
    sealed class FileInfoItem
    {
        public string Label;
        public Func<string> ValueFunc;

        public FileInfoItem(string label, Func<string> valueFunc)
        {
            Label = label;
            ValueFunc = valueFunc;
        }
    }
}
