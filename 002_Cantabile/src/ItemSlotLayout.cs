/*
 * Vertical layout that keeps an ItemSelectorPanel as its first subview and shows the selected
 * item's content below it. The panel's selection callback swaps that content view, becoming
 * visible with no selection picks the first item, and Ctrl+Tab steps between page items.
 */
using Topten.GuiKit;

public class ItemSlotLayout : LinearLayout
{
    ItemSelectorPanel _focusContainer;

    public ItemSlotLayout()
        : base(Orientation.Vertical)
    {
        SubViews.Add(_focusContainer = new ItemSelectorPanel());
        // Called with the newly selected item and whether focus should move into it; everything
        // after the panel at index 0 is replaced by that item's content.
        _focusContainer.SelectionChanged = (item, focus) =>
        {
            // Remove current contents
            while (SubViews.Count > 1)
            {
                // Removing index 1 repeatedly detaches every view after the panel while the panel
                // itself stays in place.
                SubViews[1].RemoveFromSuperview();
            }

            // Add current contents
            SubViews.Add(item.GetContent());
            if (focus)
                item.GetContent().TakeFocus(false);
            InvalidateLayout();
        };
    }

    public ItemSelectorPanel GetPanel() => _focusContainer;

    public View GetLeftContainer() => _focusContainer.LeftContainer;
    public void SetLeftContainer(View value) => _focusContainer.LeftContainer = value;
    public View GetRightContainer() => _focusContainer.RightContainer;
    public void SetRightContainer(View value) => _focusContainer.RightContainer = value;
    public View GetCenterContainer() => _focusContainer.CenterContainer;
    public void SetCenterContainer(View value) => _focusContainer.CenterContainer = value;

    protected override void OnSuperVisibilityChanged()
    {
        // Make sure we have something focused
        if (IsSuperVisible && GetPanel().GetSelectedIndex() < 0)
        {
            // A negative selected index means nothing is selected, so index 0 is chosen to give
            // the layout some content.
            GetPanel().SelectIndex(0);
        }

        base.OnSuperVisibilityChanged();
    }

    protected override void OnKey(Key k)
    {
        // Tab to next/previous page
        if (k.IsPress && k.KeyCode == KeyCode.Tab && (k.Modifiers & KeyModifier.Control) == KeyModifier.Control)
        {
            // Shift+Ctrl+Tab searches backward (-1); plain Ctrl+Tab searches forward (+1).
            var direction = (k.Modifiers & KeyModifier.Shift) == KeyModifier.Shift ? -1 : 1;
            // Only enabled, visible PageSelectorItem views qualify; any other result becomes null
            // through the as cast.
            var next = FindNextView(GetPanel().GetSelected(), direction, x => x is ItemSelectorPanel.PageSelectorItem && !x.StateDisabled && x.Visible, true) as ItemSelectorPanel.PageSelectorItem;
            if (next != null)
            {
                GetPanel().SelectItem(next);
            }

            // Ctrl+Tab is consumed even when no next page is found, so the base handler never sees
            // it.
            return;
        }

        base.OnKey(k);
    }
}
