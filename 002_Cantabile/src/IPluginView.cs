/*
 * Views must supply a button and content; other members have empty defaults.
 */
using Topten.GuiKit;

public interface IPluginView
{
	Button GetActionButton();
	View GetContentView();
	void Refresh();

	void OnActivated()
	{
	}

	void OnMessage(SelectionPanel panel)
	{
	}

	View GetHeaderView()
	{
		return null;
	}
}
