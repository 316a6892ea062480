/*
 * Edits a single channel route in a dialog. The constructor builds a grid of combo boxes and a
 * spinner text field, each seeded from the route. The port list depends on the device list:
 * OnDeviceChanged rebuilds it from the selected device's channels and tries to reselect a given
 * channel name. Changes are written back to the route only when OK is pressed. Mix level is shown
 * as a percentage and stored as a fraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Cantabile;

public sealed class AudioPortDialog : Dialog
{
	/// <summary>
	/// The route being edited; it is changed in place by OnOK.
	/// </summary>
	ChannelRoute _item;
	/// <summary>
	/// Supplies the audio ports. It is queried again each time the port list is rebuilt, so names
	/// are matched against the current set.
	/// </summary>
	MediaPlayerRack _devices;
	/// <summary>
	/// Only used here to get the number of source channels.
	/// </summary>
	NativeWrapper _routingService;
	ComboBox<int> cbChannel;
	ComboBox<string> cbDevices;
	ComboBox<string> cbPorts;
	TextField tbMixLevel;
	ComboBox<PanPlacement> cbPanPlacement;
	ComboBox<FadePlacement> cbFadePlacement;
	public AudioPortDialog(MediaPlayerRack devices, NativeWrapper routingService, ChannelRoute route)
	{
		_item = route;
		_devices = devices;
		_routingService = routingService;

		Title = Strings.DialogTitleAmpResponseEditor;
		Content = new LinearLayout()
		{
			Spacing = 8,
			Padding = new EdgeInsets(10),
			InitSubViews = new View[]
			{
				new GridLayout
				{
					// Four auto-sized columns: each label takes the first one and its control
					// spans the other three.
					Columns = GridMetrics.Repeat(4, GridMetrics.Auto),
					RowSpacing = 10,
					ColumnSpacing = 10,
					Height = AutoSize.WrapContent,
					InitSubViews = new View[]
					{
						new Label(){Text=Strings.AmpResponseSourceChannel},
						cbChannel = new ComboBox<int>(){
							Width=180,
							ColumnSpan=3, 
							FormatItem = (a) => string.Format(Strings.ChannelNumFormat, a+1), 
							LoadItems = Enumerable.Range(0, _routingService.GetChannelCount()),
							SelectedItem = route.SourceChannel,
						},

						new Label(){Text=Strings.AmpResponsePortDevice},
						cbDevices = new ComboBox<string>(){Width=180, ColumnSpan=3, FormatItem=(a)=>a,
							LoadItems = _devices.GetAudioPorts().Select(x=>x.GetName()),
							SelectedItem = route.PortName,
							SelectionChanged = () => OnDeviceChanged(cbPorts.SelectedItem),
						},

						new Label(){Text=Strings.AmpResponsePortChannel},
						cbPorts = new ComboBox<string>(){Width=180, ColumnSpan=3,FormatItem=(a)=>a},

						new Label(){Text=Strings.AmpResponseMixLevel},
						tbMixLevel = new TextField()
						{
							HasSpinner = true,
							ColumnSpan = 3,
							Width = 80,
							SpinnerFunction = TextField.CreateSpinnerFunction(1,100),
							Text = (route.MixLevel * 100).ToString("0"),
						},

						new Label(){Text=Strings.AmpResponseMixLevelPanPlacement},
						cbPanPlacement = new ComboBox<PanPlacement>
						{
							Width=120,
							FormatItem=(a)=>PanFadeFormatting.PanPlacementName(a),
							LoadItems = new PanPlacement[]
							{
								PanPlacement.None,
								PanPlacement.LeftBalance,
								PanPlacement.RightBalance,
								PanPlacement.LeftPan,
								PanPlacement.RightPan
							},
							SelectedItem = route.PanPlacement,
						},

						new Label(){Text=Strings.AmpResponseMixLevelFadePlacement},
						cbFadePlacement = new ComboBox<FadePlacement>
						{
							Width=120,
							FormatItem = (a)=>PanFadeFormatting.FadePlacementName(a),
							LoadItems = new FadePlacement[]
							{
								FadePlacement.None,
								FadePlacement.FrontBalance,
								FadePlacement.RearBalance,
								FadePlacement.FrontPan,
								FadePlacement.RearPan
							},
							SelectedItem = route.FadePlacement,
						},
					},
				},
				new OKCancelButtons()
			},
		};

		// Runs after Content is built because the combo fields are assigned inside the
		// initializer. It fills the port list for the route's device and selects the saved
		// channel.
		OnDeviceChanged(route.PortChannel);
		// A route with no device gets the first listed device as a default, if any exist.
		if (_item.PortName == null)
		{
			if (cbDevices.Items.Count>0)
			{
				cbDevices.SelectedIndex = 0;
				OnDeviceChanged(cbDevices.SelectedItem);

				if (_item.PortChannel == null && cbPorts.Items.Count > 0)
				{
					// Select a default port
					cbPorts.SelectedIndex = 0;
				}
			}
		}
	}

	/// <summary>
	/// Finds the device whose name equals the device combo's selection. With no selection or no
	/// match, the port list is left empty.
	/// </summary>
	private void OnDeviceChanged(string portChannel)
	{
		var device = _devices.GetAudioPorts().FirstOrDefault(x => x.GetName() == cbDevices.SelectedItem);
		if (device == null)
		{
			cbPorts.Items.Clear();
			return;
		}

		cbPorts.Items.Clear();
		cbPorts.Items.AddRange(device.GetChannels().Select(x => x.Name));
		cbPorts.SelectedItem = portChannel;
	}


	protected override void OnOK()
	{
		float mixLevel;
		// Empty or non-numeric text falls back to 100, which is stored as 1.0. For example, "75"
		// is stored as 0.75.
		if (!float.TryParse(tbMixLevel.Text, out mixLevel))
			mixLevel = 100;

		// Every field is written together here, so cancelling leaves the route unchanged.
		_item.SourceChannel = cbChannel.SelectedItem;
		_item.PortName = cbDevices.SelectedItem;
		_item.PortChannel = cbPorts.SelectedItem;
		_item.MixLevel = mixLevel / 100;
		_item.PanPlacement = cbPanPlacement.SelectedItem;
		_item.FadePlacement = cbFadePlacement.SelectedItem;
		base.OnOK();
	}

	/// <summary>
	/// Rebuilds the port list for the current device while keeping the current port selection.
	/// </summary>
	private void Reenter()
	{
		OnDeviceChanged(cbPorts.SelectedItem);
	}
}
