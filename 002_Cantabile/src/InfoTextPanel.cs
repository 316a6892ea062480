/*
 * Dialog page showing a plugin host's load error as read-only text filling the whole page.
 */
using Topten.GuiKit;

public sealed class InfoTextPanel : PagedDialog.DialogPage
{
	public InfoTextPanel(PluginHost host) : base(null, null)
	{
		SetName(Localizer.Translate("Error Message Title", null));
		// The error text is read once here, so later changes to the host's error are not
		// reflected.
		SetView(new Topten.GuiKit.TextArea() { ReadOnly = true, Text = host.GetLoadError(), Width = AutoSize.FillParent, Height = AutoSize.FillParent });
	}
}
