/*
 * Sets up a fixed-size states panel for the current song. It removes the inherited tip panel and
 * then reloads its content from the app's current song each time SongChanged fires.
 */
using Cantabile.Controller;
using Cantabile.Environment.Controls;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Controls;

namespace Cantabile
{
	public class SongStatesPanel : StatesPanel
	{
		public SongStatesPanel()
		{
			Id = "SongStatesPanel";
			Height = 220;
			MinHeight = 20;
			MaxHeight = 400;

			// Remove tip view
			this.AllSubViews(false).OfType<TipPanel>().First().RemoveFromSuperview();

			// Subscribe to changed songs
			CantabileApp.Instance.SongChanged += (oldSong) =>
			{
				// Set list of states
				SetContent(CantabileApp.Instance.Song);
			};

			// Hides the title's menu button and turns on its alternate state display.
			_title.HasMenuButton = false;
			_title.StateAlternate = true;
		}

		protected override string InstanceName
		{
			get { return "SongStatesPanel"; }
		}
	}
}
