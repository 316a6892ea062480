using System;
using System.Collections.Generic;
using Topten.GuiKit;

/// <summary>
/// A combined VirtualList and ColumnHeaders view that scrolls synchronized together
/// </summary>
public abstract class ColumnListBase : LinearLayout, ICounterSource, IColumnIndexed
{
    private ThemeData m_theme;
    private ScrollView m_scrollView;
    private VirtualList m_virtualList;
    private ColumnHeaders m_columnHeaders;
    private LinkPanel m_linkPanel;
    private int m_count;
    private VirtualListVerticalLayout m_virtualListLayout;

    public ColumnListBase(ColumnHeaders.Column[] columns) : base(Orientation.Vertical)
    {
        ThemeClass = StringDecoder.GetString(1409900494);
        Width = AutoSize.FillParent;
        Height = AutoSize.FillParent;
        // In the vertical layout the panel sits on top, then the headers, then the scrolling list.
        InitSubViews = [
            m_linkPanel = new(),
            m_columnHeaders = new(){ Id = StringDecoder.GetString(1409900510), InitColumns = columns },
            m_scrollView = new ScrollView()
            {
                ContentView = m_virtualList = new()
                {
                    Id = StringDecoder.GetString(1409900530),
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MultiSelect = true,
                    IsLocalFocusContainer = true,
                }
            },
        ];
        // This assumes the list's layout is a VirtualListVerticalLayout; otherwise the cast yields
        // null and the next line throws.
        m_virtualListLayout = m_virtualList.ListLayout as VirtualListVerticalLayout;
        m_virtualListLayout.ContentWidth = m_columnHeaders.TotalWidth;
        // Whenever the columns change, the list content width is recalculated from the header
        // total, so the horizontal scroll range follows the columns. For example, a header total
        // of 300 gives a list content width of 320.
        m_columnHeaders.ColumnLayoutChanged += () => m_virtualListLayout.ContentWidth = m_columnHeaders.TotalWidth + 20;
        m_scrollView.Scrolled = OnListScrolled;

        // Per-row highlighting is off; the combined selection drawable set in OnLoadTheme draws
        // the selection instead.
        m_virtualList.HighlightSingleSelection = false;
    }

    /// <summary>
    /// Called when the theme is loaded (or reloaded)
    /// </summary>
    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        m_theme = this.Theme.GetClass<ThemeData>(StringDecoder.GetString(1409910483));
        m_virtualList.CombinedSelectionPostDrawable = m_theme.Selection;
    }

    /// <summary>
    /// Gets the VirtualList inside the view
    /// </summary>
    /// <returns>The virtual list</returns>
    public VirtualList GetVirtualList()
    {
        return m_virtualList;
    }

    /// <summary>
    /// Gets the virtual list provider
    /// </summary>
    public IVirtualListProvider? GetProvider()
    {
        return m_virtualList.Provider;
    }

    /// <summary>
    /// Sets the virtual list provider
    /// </summary>
    public void SetProvider(IVirtualListProvider? value)
    {
        m_virtualList.Provider = value;
    }

    /// <summary>
    /// Gets the virtual list view state
    /// </summary>
    public object? GetViewState()
    {
        return m_virtualList.ViewState;
    }

    /// <summary>
    /// Sets the virtual list view state
    /// </summary>
    public void SetViewState(object? value)
    {
        m_virtualList.ViewState = value;
    }

    /// <summary>
    /// Gets the panel shown above the column headers
    /// </summary>
    /// <returns>The panel</returns>
    public LinkPanel GetSpacer()
    {
        return m_linkPanel;
    }

    /// <summary>
    /// Gets the column header view object
    /// </summary>
    /// <returns>The column header view</returns>
    public ColumnHeaders GetColumnHeaders()
    {
        return m_columnHeaders;
    }

    public IColumnIndexed GetBlock()
    {
        return this;
    }

    public virtual int GetCount()
    {
        return m_count;
    }

    public virtual void SetCount(int value)
    {
        m_count = value;
    }

    IList<ColumnHeaders.Column> IColumnIndexed.GetColumns()
    {
        return m_columnHeaders.Columns;
    }
    /// <summary>
    /// Unsubscribe with the same delegate instance, or the headers keep the callback alive.
    /// </summary>
    void IColumnIndexed.OnColumnLayoutChanged(Action callback)
    {
        m_columnHeaders.ColumnLayoutChanged += callback;
    }
    void IColumnIndexed.RemoveOnColumnLayoutChanged(Action callback)
    {
        m_columnHeaders.ColumnLayoutChanged -= callback;
    }

    /// <summary>
    /// Called when the virtual list is scrolled
    /// </summary>
    private void OnListScrolled()
    {
        if (m_columnHeaders != null)
            m_columnHeaders.ContentOffset = new(-m_scrollView.HorizontalScrollbar.Position, 0);
    }

    private class ThemeData
    {
        /// <summary>
        /// A drawable to be used as a combined selection highlight around
        /// a set of rows (ie: only round the top and bottom corner at the ends
        /// of the combined selection)
        /// </summary>
        public IDrawable? Selection;
    }
}
