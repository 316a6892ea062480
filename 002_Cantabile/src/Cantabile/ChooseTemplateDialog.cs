/*
 * A dialog listing the .cantabilerack files in the templates folder, sorted case-insensitively,
 * below a first "(Blank)" entry held as null. When only the blank entry exists, DoModal disposes
 * the dialog and returns true without showing it, so TemplateFile stays null. OK is refused when
 * nothing is selected, or when open-for-editing is ticked with the blank entry chosen.
 */
using System;
using System.Linq;
using Topten.GuiKit;
using System.IO;

namespace Cantabile
{
	public partial class ChooseTemplateDialog : Dialog
	{
		void Init()
		{
			InitComponent();

			_fileList.FormatSubItem = (item, pos) => item != null ? Path.GetFileNameWithoutExtension(item) : Translation.T("(Blank)");

			// Add templates
			foreach (string file in Directory.EnumerateFiles(CantabileApp.Instance.TemplatesFolder, "*.cantabilerack"))
			{
				_fileList.Items.Add(file);
			}
			_fileList.Items.Sort((lhs, rhs) =>
			{
				if (lhs == null)
					return -1;
				if (rhs == null)
					return 1;
				return string.Compare(lhs, rhs, StringComparison.InvariantCultureIgnoreCase);
			});
			// Inserted after sorting so that the blank option is always first.
			_fileList.Items.Insert(0, null);

			// Deal with case of only a single option
			_fileList.SelectedIndex = 0;

			// Restore placement
			if (_placement != null)
				Placement = _placement;
		}

		public bool DoModal()
		{
			// If only one entry, just skip out
			// (The empty file option)
			if (_fileList.Items.Count < 2)
			{
				// The dialog is disposed here because it is never shown and would not close
				// itself.
				Dispose();
				return true;
			}

			return base.DoModal();
		}

		protected override void OnWillClose()
		{
			_placement = Placement;
			base.OnWillClose();
		}

		public static string _placement;

		public string TemplateFile
		{
			get
			{
				return _selectedFile;
			}
		}

		protected override void OnOK()
		{
			if (_fileList.SelectedIndex < 0)
				return;

			_selectedFile = _fileList.SelectedItem;
			if (_openFileForEditing.Checked && _selectedFile == null)
				return;

			base.OnOK();
		}

		public bool OpenFileForEditing
		{
			get
			{
				return _openFileForEditing.Checked;
			}
		}

		private ListBox<string> _fileList; 
		private CheckBox _openFileForEditing; 
		private string _selectedFile; 
	}
}
