/*
 * A toolbar strip of tab-like items that keeps at most one item selected and reports changes
 * through SelectionChanged. Each item holds a content view. Item clicks, index-based selection and
 * SelectItem all lead to SetSelected, which updates every item's selected flag and notifies
 * listeners. A double tap on the strip's empty area raises DoubleTapped. The nested button classes
 * supply the appearance of items and labels.
 */
using System;
using System.Linq;
using Topten.GuiKit;

public sealed class ItemSelectorPanel : BarLayout
{
    public Action<PageSelectorItem, bool> SelectionChanged;
    public Action DoubleTapped;
    ThemeData _themeCache;


    public ItemSelectorPanel()
    {
        ThemeClass = "toolbar";
        Width = AutoSize.FillParent;
        Height = AutoSize.WrapContent;
        Gravity = Gravity.Expand;
    }

    protected void OnSelectionChanged(PageSelectorItem entry, bool scrollIntoView)
    {
        SelectionChanged?.Invoke(entry, scrollIntoView);
    }


    public PageSelectorItem FindItem<T>()
    {
        foreach (var view in SubViews.OfType<PageSelectorItem>())
        {
            if (view.GetContent() != null && view.GetContent() is T)
            {
                return view;
            }
        }
        return null;
    }

    protected override void OnTouch(Touch t)
    {
        // Only touches that land on the panel itself or on a layout container count, so double
        // taps on items are left to the items.
        if (t.TargetView == this || t.TargetView is LayoutContainer)
        {
            if (t.IsPrimary && t.TapCount == 2)
            {
                t.Update(TouchState.Cancelled);
                DoubleTapped?.Invoke();
            }
        }
        base.OnTouch(t);
    }

    public int GetSelectedIndex()
    {
        return EnumerableExtensions.FindIndex(AllSubViews(false).OfType<PageSelectorItem>(), x => x.StateSelected);
    }

    public void SelectIndex(int index)
    {
        var entries = AllSubViews(false).OfType<PageSelectorItem>().ToList();

        // If index is out of range, wrap around
        if (index < 0 || index >= entries.Count)
        {
            index = 0;
        }

        // If the new entry is visible, switch to it
        var newEntry = entries.Count > 0 ? entries[index] : null;
        if (newEntry != null && !newEntry.Gone)
        {
            SelectItem(newEntry);
        }
        else
        {
            // Entry is not visible, fall back to the first visible entry if nothing is selected
            if (GetSelectedIndex() < 0)
            {
                SelectItem(entries.FirstOrDefault(x => !x.Gone));
            }
        }
    }

    public void SetSelected(PageSelectorItem entry, bool scrollIntoView)
    {
        // Invalid?
        if (entry != null && entry.Gone)
            return;

        // Ignore if new entry is same as current
        if (GetSelected() == entry)
            return;

        // Update selected flags
        foreach (var x in AllSubViews(false).OfType<PageSelectorItem>())
        {
            // Passing null clears every flag. Keeping only one flag set matters, because
            // GetSelected uses SingleOrDefault, which throws when more than one item is selected.
            x.StateSelected = x == entry;
        }

        // Notify
        OnSelectionChanged(entry, scrollIntoView);
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        _themeCache = GetThemeClass<ThemeData>();

        Background = _themeCache.Background;
        // Content views that have no superview get this panel's theme loaded into them directly.
        foreach (var i in AllSubViews(false).OfType<PageSelectorItem>().Select(x => x.GetContent()).Where(x => x.Superview == null))
        {
            i.LoadTheme(Theme);
        }
    }

    public PageSelectorItem GetSelected()
    {
        return AllSubViews(false).OfType<PageSelectorItem>().SingleOrDefault(x => x.StateSelected);
    }

    public void SelectItem(PageSelectorItem entry)
    {
        // The selection is scrolled into view only when the parent view has focus presence.
        SetSelected(entry, Superview.ActiveFocusPresence != Presence.Absent);
    }

    public class TabButtonBase : Button
    {
        public TabButtonBase(string text) : base(text)
        {
            DrawPadding = new EdgeInsets(1, 0, 1, 0);
            Height = AutoSize.FillParent;
            Gravity = Gravity.Expand;
            TakesFocus = false;
            MinWidth = 10;
            MaxLines = 1;
        }
    }

    public sealed class ResizableLabel : TabButtonBase
    {
        public ResizableLabel() : base(string.Empty)
        {
            ThemeClass = "toolbar_empty_entry";
            DrawPadding = default;
            Width = AutoSize.WrapContent;
        }

        protected override void OnTextChanged()
        {
            InvalidateLayout();
            base.OnTextChanged();
        }

        protected override void OnGeometryChanged(GeometryFlag changed)
        {
            // The label collapses while its content is narrower than 50 and shows again once it is
            // wider.
            if (ContentBounds.Width < 50)
            {
                ControlState |= ControlState.Collapsed;
            }
            else
            {
                ControlState &= ~ControlState.Collapsed;
            }
            base.OnGeometryChanged(changed);
        }
    }

    public sealed class PageSelectorItem : TabButtonBase
    {
        View _content;

        public PageSelectorItem(string text, View content) : base(text)
        {
            ThemeClass = "toolbar_entry";
            _content = content;
        }

        public View GetContent()
        {
            return _content;
        }

        public override void OnClick()
        {
            // Outside an ItemSelectorPanel the item acts as a plain button. Inside one, a click
            // selects it and asks for it to be scrolled into view.
            var tb = Superview.SuperviewOfType<ItemSelectorPanel>();
            if (tb == null)
            {
                base.OnClick();
                return;
            }
            tb.SetSelected(this, true);
        }
    }

    private class ThemeData
    {
        // Defaults
        public IDrawable Background;
        public Color BorderColor = Color.White;
    }
}
