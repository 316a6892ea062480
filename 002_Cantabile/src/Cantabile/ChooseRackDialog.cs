/*
 * A dialog for picking a rack file from a folder shown in a ChooseFileListView. The static fields
 * keep placement, column widths and sort order across dialog instances: Init restores them after
 * building the controls, and OnWillClose saves them. Changing folder clears the filter and
 * rescans. OK returns the selected row, while Browse returns a file picked in a separate prompt.
 */
using System.Collections.Generic;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;

namespace Cantabile
{
	public partial class ChooseRackDialog : Dialog
	{
		void Init()
		{
			InitComponent();

			// Restore placement
			if (_placement != null)
				Placement = _placement;

			// Restore column widths
			if (_columnLayout != null)
				_rackList.ColumnWidthsByPosition = _columnLayout;

			// Restore sort order
			_rackList.SortOrder = _sortOrder;
		}

		protected override void OnWillClose()
		{
			_placement = Placement;
			_columnLayout = _rackList.ColumnWidthsByPosition;
			_sortOrder = _rackList.SortOrder;
			base.OnWillClose();
		}


		void ScanFiles()
		{
			_folderLabel.Text = string.Format(Translation.T("F&older: {0}"), _folder);
			// Assigning Folder makes the list view rescan the disk.
			_rackList.Folder = _folder;
		}

		void LoadList()
		{
			// Load the values
			_rackList.LoadList();
			UpdateAddButton();
		}

		void Browse()
		{
			// A cancelled prompt gives null and leaves this dialog open.
			_selectedFile = RackPanel.PromptOpenRackFileName();

			if (_selectedFile == null)
				return;

			EndModal(true);
		}

		void UseRacksFolder()
		{
			// Reset folder
			_folder = CantabileApp.Instance.RacksFolder;
			// Both the filter box and the list's filter are cleared, so the new folder shows
			// unfiltered.
			_filter.Text = "";
			_rackList.Filter = "";
			ScanFiles();
			LoadList();
		}

		void ChangeFolder()
		{
			var d = new FolderDialog
			{
				Title = Translation.T("Choose Racks Folder"),
				Folder = _folder
			};

			if (!d.Prompt())
				return;

			_folder = d.Folder;

			_filter.Text = "";
			_rackList.Filter = "";
			ScanFiles();
			LoadList();
		}

		void UpdateAddButton()
		{
			_addButton.Enabled = _rackList.SelectedCount > 0;
		}

		public static string _placement;

		public static Dictionary<int, double> _columnLayout;
		public static ChooseFileListView.SortOrderModes _sortOrder;

		public string SelectedFile
		{
			get
			{
				return _selectedFile;
			}
		}

		protected override void OnOK()
		{
			// With nothing selected, OK does nothing and the dialog stays open.
			_selectedFile = _rackList.SelectedItem?.FileName;
			if (_selectedFile == null)
				return;

			base.OnOK();
		}

		void OnFilterChanged()
		{
			// Setting Filter only updates the header indicators, so the list is reloaded here.
			_rackList.Filter = _filter.Text;
			_rackList.LoadList();
		}

		private string _folder;
		private Label _folderLabel; 
		private Button _addButton; 
		private ChooseFileListView _rackList; 
		private TextField _filter; 
		private string _selectedFile; 

		private void OnUseRacksFolder(MenuItem mi)
		{
			UseRacksFolder();
		}

		private void OnChangeFolder(MenuItem mi)
		{
			ChangeFolder();
		}
	}
}
