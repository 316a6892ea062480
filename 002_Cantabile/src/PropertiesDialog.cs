using System.Collections.Generic;
using Topten.GuiKit;

public sealed class PropertiesDialog : PagedDialog
{
	public PropertiesDialog(PluginHost host, object channelGroup)
	{
		_host = host;
		Title = Localizer.Translate(StringDecoder.GetString(1409998254), null);
		var pages = new List<PagedDialog.DialogPage>();
		pages.Add(new ObjectPropertiesDialog(host));
		// The bus pages need a plugin instance. Without one, WelcomePage2 takes their place.
		if (host.GetPluginInstance() != null)
		{
			// The audio bus page appears only when the instance has at least one bus.
			if (host.GetPluginInstance().GetChannelCount() > 0)
			{
				pages.Add(new AudioBusDialog(host));
			}
			pages.Add(new AudioBusMappingDialog(host, channelGroup as ChannelGroup));
		}
		else
		{
			pages.Add(new WelcomePage2());
		}
		pages.Add(new InfoTextPanel(host));
		AddPages(pages);
	}

	protected override void ApplyPages()
	{
		// Every page's changes are recorded while this subscription is open. They form one step
		// tagged with the dialog's title string, closed after all pages apply.
		using (ObservableExtensions.SubscribeTagged(_host.GetDocument().GetUndoStack(), Localizer.Translate(StringDecoder.GetString(1409998254), null)))
		{
			base.ApplyPages();
		}
	}

	PluginHost _host;
}
