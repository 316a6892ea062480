using System.Collections.Generic;

/// <summary>
/// A node of the automation tree the program presents of its windows (WindowListing): a window's
/// entry lists these for its views (ViewWrapper).
/// </summary>
internal abstract class Declaration
{
    public abstract string GetId();
    public abstract string GetName();
    public abstract IReadOnlyList<string> GetTypeChain();
    public abstract string GetTitle();
    public abstract TooltipData GetTooltip();
    public abstract bool IsGone();
    public abstract bool IsHidden();
    public abstract bool IsEnabled();
    public abstract bool IsStateDisabled();
    public abstract bool IsStateChecked();
    public abstract IReadOnlyList<string> GetControlStates();
    public abstract FrameRect GetFrame();
    public abstract IReadOnlyList<Declaration> GetSubViews();
}
