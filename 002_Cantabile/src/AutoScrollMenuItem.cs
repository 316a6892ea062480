/*
 * A checkable menu item for one auto-scroll behaviour. The constructor picks a translated title
 * for it and checks the item when the settings already hold that behaviour. Clicking stores the
 * behaviour back into the settings.
 */
using Cantabile;
using Topten.GuiKit;

public sealed class AutoScrollMenuItem : MenuItem
{
	IAutoScrollSettings _settings;
	AutoScrollBehaviour _behaviour;

	public AutoScrollMenuItem(IAutoScrollSettings settings, AutoScrollBehaviour behaviour) : base(string.Empty)
	{
		switch (behaviour)
		{
			case AutoScrollBehaviour.NearMiddle:
				Title = Localizer.Translate(StringDecoder.GetString2(1410056272), null);
				break;
			case AutoScrollBehaviour.NearTop:
				Title = Localizer.Translate(StringDecoder.GetString2(1410056313), null);
				break;
			case AutoScrollBehaviour.AwayFromEdges:
				Title = Localizer.Translate(StringDecoder.GetString2(1410056349), null);
				break;
			case AutoScrollBehaviour.Visible:
				Title = Localizer.Translate(StringDecoder.GetString2(1410056393), null);
				break;
		}
		// The checked state is read once here. A behaviour outside the four cases keeps the empty
		// title given to the base.
		Checked = settings.GetBehaviour() == behaviour;
		_settings = settings;
		_behaviour = behaviour;
	}

	protected override void OnClicked()
	{
		_settings.SetBehaviour(_behaviour);
	}
}
