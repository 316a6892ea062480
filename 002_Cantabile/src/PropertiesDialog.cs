using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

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

/// <summary>
/// Page that turns the plugin's audio buses on and off, inputs then outputs, one check box each. It
/// edits a copy of the host's bus configuration: each change is sent to the other pages (the bus
/// mapping page rebuilds its channels from it), and Apply writes the copy back to the host.
/// </summary>
public sealed class AudioBusDialog : PagedDialog.DialogPage
{
	PluginHost _host;
	List<PluginHost.AudioBusEntry> _busConfiguration;

	public AudioBusDialog(PluginHost host) : base(null, null)
	{
		_host = host;
		_busConfiguration = Json.Clone(host.AudioBusConfiguration);
		SetName(ResourceString.Placeholder("AudioBusDialog.Name"));
		var views = new List<View>();
		views.Add(new Label(ResourceString.Placeholder("AudioBusDialog.Inputs")));
		views.AddRange(_busConfiguration.Where(x => x.isInput).Select(CreateBusCheckBox));
		views.Add(new Label(ResourceString.Placeholder("AudioBusDialog.Outputs")) { MarginTop = 10 });
		views.AddRange(_busConfiguration.Where(x => !x.isInput).Select(CreateBusCheckBox));
		SetView(new LinearLayout(Orientation.Vertical)
		{
			MinWidth = 540,
			MinHeight = 300,
			Spacing = 4,
			InitSubViews = views.ToArray(),
		});
	}

	View CreateBusCheckBox(PluginHost.AudioBusEntry bus)
	{
		CheckBox checkBox = null;
		checkBox = new CheckBox(bus.busName)
		{
			MarginLeft = 10,
			Checked = bus.isActive,
			Click = () =>
			{
				bus.isActive = checkBox.Checked;
				NotifyOwner(StringDecoder.GetString(1409997638), _busConfiguration);
			},
		};
		return checkBox;
	}

	public override void Apply()
	{
		_host.AudioBusConfiguration = _busConfiguration;
		base.Apply();
	}
}
