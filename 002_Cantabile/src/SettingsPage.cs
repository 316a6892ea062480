/// <summary>
/// Panel bound to the host's rack recording entry, which rebinds to the current entry each time the
/// host's change event fires.
/// </summary>
internal sealed class SettingsPage : BindingPanelBase
{
	private AppHost host;

	public SettingsPage(AppHost appHost) : base(StringDecoder.GetString(1410066024), StringDecoder.GetString(1410066051))
	{
		host = appHost;
		host.rackRecordingEntryChanged.AddAction(OnSettingsChanged, 0);
		SetHost(host.GetRackRecordingEntry());
	}

	private void OnSettingsChanged()
	{
		SetHost(host.GetRackRecordingEntry());
	}
}
