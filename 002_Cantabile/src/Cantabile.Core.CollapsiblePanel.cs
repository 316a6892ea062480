/*
 * Sets up a state panel with fixed height limits and a header without a dropdown, and reloads its
 * shown states from the current song on each song change.
 */
using System;
using System.Linq;

using Topten.GuiKit;

public sealed class CollapsiblePanel : StatePanel
{
	public CollapsiblePanel()
	{
		this.Id = "LogPanelLayout";
		this.Height = 220;
		this.MinHeight = 20;
		this.MaxHeight = 400;
		// First() throws if no LinkPanel subview exists.
		AllSubViews(false).OfType<LinkPanel>().First().RemoveFromSuperview();
		// Each song change shows the states of the song now loaded.
		AppHost.GetInstance().songChangedHandler.AddHandler(OnSongChanged, 0);
		headerBar.SetDropdownVisible(false);
		headerBar.StateAlternate = true;
	}

	protected override string GetThemeClassName()
	{
		return "LogPanelLayout";
	}

	void OnSongChanged(Song song)
	{
		ShowRack(AppHost.GetInstance().GetCurrentSong());
	}
}
