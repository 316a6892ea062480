/*
 * Builds an empty-labelled, 22-wide button that takes no focus and shows a translated tooltip.
 * When clicked, it toggles by this view in the GroupedVirtualList found through SuperviewOfType.
 */
using Topten.GuiKit;


sealed class ViewSelectButton : Topten.GuiKit.Button
{
    public ViewSelectButton()
        : base(string.Empty)
    {
        this.Id = "pinButton";
        Name = nameof(ViewSelectButton);
        Width = 22;
        TakesFocus = false;
        TooltipInfo = new ValueTooltipInfo(Localizer.Translate("pin-button.tooltip", null), Localizer.Translate("pin-button.tooltip.description", null));
        ThemeClass = "Tandem";
    }

    public override void OnClick()
    {
        // An attached Click handler takes precedence, and only the base click runs.
        if (Click != null)
        {
            base.OnClick();
            return;
        }

        GroupedVirtualList qb = SuperviewOfType<GroupedVirtualList>();

        if (qb != null)
        {
            qb.ToggleByView(this);
        }
    }
}
