using Topten.GuiKit;

/// <summary>
/// What the UI routes of the test host do to the windows and controls they found: click a control
/// through its automation patterns, set the text of a text editor and close a window. Each runs on
/// the UI sync context.
/// </summary>
static class WindowActions
{
    static View GetView(PathLink link)
    {
        return ((ViewWrapper)link.GetSymbol()).GetView();
    }

    /// <summary>
    /// Default invokes the control, Toggle toggles it and Momentary opens or closes its drop-down.
    /// </summary>
    public static void InvokeConnection(ConnectionInfo connection)
    {
        var peer = GetView(connection.GetSource()).AutomationPeer;
        switch (connection.GetTarget())
        {
            case OptionKind.Toggle:
                ((IAutomationPatternToggle)peer.GetPattern(typeof(IAutomationPatternToggle))).Toggle();
                break;

            case OptionKind.Momentary:
                var expander = (IAutomationPatternExpandCollapse)peer.GetPattern(typeof(IAutomationPatternExpandCollapse));
                if (expander.GetIsExpanded())
                    expander.Collapse();
                else
                    expander.Expand();
                break;

            default:
                ((IAutomationPatternInvoke)peer.GetPattern(typeof(IAutomationPatternInvoke))).Invoke();
                break;
        }
    }

    public static void InvokeItem(ItemHolder item)
    {
        ((TextEditor)GetView(item.GetLinkedItem())).Text = item.GetLabel();
    }

    public static void CloseWindow(IPluginDescriptor window)
    {
        ((WindowListing.WindowEntry)window).GetWindow().Close();
    }
}
