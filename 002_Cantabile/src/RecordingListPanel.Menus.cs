using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;

public sealed partial class RecordingListPanel
{

	protected override void OnContextMenu(PointerKind kind, View view, Vector? position)
	{
		// No position given, place the menu beside the current item
		if (!position.HasValue && list.CurrentItem != -1)
		{
			Rectangle rc = list.GetItemRect(list.CurrentItem);
			// Without a position, the menu goes at x 120, level with the centre of the current row
			// in panel coordinates.
			position = new Vector(120, list.ConvertCoordsTo(this, rc.Center).Y);
		}

		var m = createFilePopupMenu();

		// Add media player racks
		var racks = AppHost.GetInstance().GetCurrentSong().GetObjects().OfType<MediaPlayerRack>().ToList();
		if (racks.Count > 0)
		{
			// Get list of selected recording files
			var files = new List<string>();
			foreach (var entry in getSelectedRecordings())
			{
				// Fallback file before primary, for each selected take; takes with no files add
				// nothing.
				if (entry.FindFallbackFile() != null)
					files.Add(entry.FindFallbackFile());
				if (entry.FindPrimaryFile() != null)
					files.Add(entry.FindPrimaryFile());
			}

			// If at least one selected recording has files, add a separator + list of racks to the menu
			if (files.Count > 0)
			{
				m.Items.Add(new MenuSeparator());

				foreach (var rack in racks)
				{
					m.Items.Add(new ExportMenuItem(files, rack));
				}
			}
		}

		// With no position and no current item, the menu falls back to 5,5 inside the panel.
		this.TrackPopupMenu(m, position ?? new Vector(5, 5), kind);
	}

	static Menu createFilePopupMenu()
	{
		var m = new Menu();
		m.InitItems = [
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409976503), null), StringDecoder.GetString(1409991012)),
				new MenuSeparator(),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1410057384), null), StringDecoder.GetString(1410057402)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409913875), null), StringDecoder.GetString(1409913905)),
				new MenuItem(Localizer.Translate(StringDecoder.GetString(1409913940), null), StringDecoder.GetString(1409913962)),
				new MenuSeparator(),
				new MenuItem(Platform.IsWindows ? Localizer.Translate("COMMAND_SHOWINEXPLORER", null) : Localizer.Translate("COMMAND_SHOWINFINDER", null), "view.openInShell"),
			];
		return m;
	}

	/// <summary>
	/// Command state for creating or opening a recording set file
	/// </summary>
	[CommandState("file.newRecordingSet")]
	[CommandState("file.openRecordingSet")]
	CommandState commandState_CreateDefaultSetup()
	{
		// Not available while recording settings are busy
		if (AppHost.GetInstance().GetRecordingSettings().IsBusy())
			return CommandState.IsDisabled;

		return CommandState.Enabled;
	}

	[CommandText("file.saveAs")]
	string commandText_SaveSetupAs()
	{
		return Localizer.Translate("COMMAND_SAVERECORDSETAS", null);
	}

	[CommandState("file.save")]
	[CommandState("file.saveAsTemplate")]
	[CommandState("file.saveCopyAs")]
	CommandState commandState_ReadOnly()
	{
		// These file commands are reported read-only for recording sets, whatever state the set is
		// in.
		return CommandState.ReadOnly;
	}

	[CommandState("file.saveAs")]
	[CommandState("file.options")]
	CommandState commandState_NotLocked()
	{
		// Not available while recording settings are busy
		if (AppHost.GetInstance().GetRecordingSettings().IsBusy())
			return CommandState.IsDisabled;

		// Not available when no recording set is loaded
		if (recordingSet == null)
			return CommandState.IsDisabled;

		return CommandState.Enabled;
	}

	/// <summary>
	/// Command to create a new recording set
	/// </summary>
	[Command("file.newRecordingSet")]
	void command_NewRecordingSet()
	{
		try
		{
			// Create new recording settings dialog
			var settings = Json.Clone(AppHost.GetInstance().DefaultRecordingSet);
			var dlg = new RecordingSettingsDialog(settings);
			if (!dlg.DoModal())
				return;

			// Prompt for filename
			var fd = new FileDialog()
			{
				LoadFileTypes = [Localizer.Translate("Cantabile Recording Files", null), "*.cantabilerec", Localizer.Translate("All files (*.*)", null), "*.*"]
			};

			if (!DialogHelpers.PromptForFileWithOption(fd))
				return;

			// Set filename on recording set
			settings.Save(fd.FileName);

			// Switch to this recording set
			AppHost.GetInstance().SetActiveRecordingSet(settings);
		}
		catch (Exception x)
		{
			MessageBox.Error(Localizer.Translate("Failed to create a new recording set", null), x);
		}
	}

	/// <summary>
	/// Command to open an existing recording set file
	/// </summary>
	[Command("file.openRecordingSet")]
	void command_OpenRecordingSet()
	{
		var fd = new FileDialog
		{
			LoadFileTypes = [Localizer.Translate("Cantabile Recording Files", null), StringDecoder.GetString(1409914707), Localizer.Translate("All files (*.*)", null), "*.*"]
		};
		if (!DialogHelpers.PromptForFile(fd))
			return;
		try
		{
			AppHost.GetInstance().CreateRecordingSet(fd.FileName, false);
		}
		catch (Exception x)
		{
			MessageBox.Error(string.Format(Localizer.Translate("Failed to load recording set file '{0}'", null), fd.FileName), x);
		}
	}

	/// <summary>
	/// Save the recording set under a new name
	/// </summary>
	[Command("file.saveAs")]
	[Command("file.saveRecordingSetAs")]
	void command_SaveAs()
	{
		// Prompt for filename
		var fd = new FileDialog()
		{
			LoadFileTypes = [Localizer.Translate("Cantabile Recording Files", null), "*.cantabilerec", Localizer.Translate("All files (*.*)", null), "*.*"]
		};

		if (!DialogHelpers.PromptForFileWithOption(fd))
			return;

		// Save it
		try
		{
			// Relies on the file.saveAs state keeping this disabled while no set is loaded;
			// file.saveRecordingSetAs has no state check here.
			recordingSet.Save(fd.FileName);
		}
		catch (Exception x)
		{
			MessageBox.Error(string.Format(Localizer.Translate("Failed to save recording set file '{0}'", null), fd.FileName), x);
		}
	}

	[CommandText("file.options")]
	string commandText_ShowRecordingSettings()
	{
		return Localizer.Translate("COMMAND_RECORDSETSET", null);
	}

	/// <summary>
	/// Command to show the recording set options dialog
	/// </summary>
	[Command("file.options")]
	void command_RecordingSettings()
	{
		if (recordingSet == null)
			return;

		var dlg = new RecordingSettingsDialog(recordingSet);
		dlg.DoModal();
	}

	/// <summary>
	/// Check if recording is allowed
	/// </summary>
	/// <returns>True if recording is allowed</returns>
	public static bool CheckRecordingAllowed()
	{
		// With no set, the user is told why and the add-current-song command runs, so the host can
		// create a set for that song.
		if (AppHost.GetInstance().GetActiveRecordingSet() == null)
		{
			if (AppHost.GetInstance().IsAutoRecordSongs())
			{
				MessageBox.Information(Localizer.Translate("AUTOADDINFORMATION_RECORDINGSET", null));
			}
			else
			{
				MessageBox.Information(Localizer.Translate("RECORDINGSETNOTFOUND_Q", null));
			}
			MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand("file.addCurrentSong", null);
			return false;
		}

		// A set with no track items blocks recording too; the user is sent on to add the mini-show
		// songs.
		if (!AppHost.GetInstance().GetRecordingSettings().HasTrackItems())
		{
			MessageBox.Information(Localizer.Translate("FILEREADONLY_NOTCHANGE_INMINISHOW", null));
			MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand("file.addMiniShowSongs", null);
			return false;
		}

		return true;
	}

	sealed class ExportMenuItem : MenuItem
	{
		MediaPlayerRack rack;
		/// <summary>
		/// The file list is built once when the menu is created and shared by every rack item in
		/// that menu.
		/// </summary>
		List<string> files;

		public ExportMenuItem(List<string> files, MediaPlayerRack rack) : base(string.Format(Localizer.Translate(StringDecoder.GetString(1409913807), null), rack.GetName()), null)
		{
			this.rack = rack;
			this.files = files;
		}

		protected override void OnClicked()
		{
			// Files are imported against the rack's existing list, and the tracks this returns are
			// added afterwards.
			var tracks = MediaPlayerRack.ImportFiles(rack, rack.GetFiles(), files);
			rack.AddFiles(tracks);
		}
	}
}
