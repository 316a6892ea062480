/*
 * Lets the user pick a rack template from a list and enter a rack name, which resolves to a file
 * in the application's racks folder. OnOK records the template and validates the name and target
 * path; only when every check passes does the base OK close the dialog, leaving TemplateFile and
 * FileName for the caller. On close the window placement is kept in a static field so it outlives
 * the instance.
 */
using System;
using System.IO;
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile.Racks;

namespace Cantabile
{
	public class NewLinkedRackDialog2 : Dialog
	{
		protected override void OnWillClose()
		{
			_placement = Placement;
			base.OnWillClose();
		}

		public string TemplateFile
		{
			get { return _selectedFile; }
		}

		public string FileName
		{
			// For the name "Piano" this yields Piano.cantabileRack inside RacksFolder.
			get { return Path.Combine(CantabileApp.Instance.RacksFolder, _filename.Text + ".cantabileRack"); }
		}

		protected override void OnOK()
		{
			// With no template selected, OK does nothing and shows no message.
			if (_fileList.SelectedIndex < 0)
				return;

			// The template is recorded before validation, so TemplateFile reflects the selection
			// even if a later check keeps the dialog open.
			_selectedFile = _fileList.SelectedItem;

			// Validate file name
			if (string.IsNullOrWhiteSpace(_filename.Text))
			{
				MessageBox.Information(T("Please enter a rack name."));
				return;
			}

			// Create folder
			if (!Directory.Exists(CantabileApp.Instance.RacksFolder))
				Directory.CreateDirectory(CantabileApp.Instance.RacksFolder);

			// Validate filename
			if (_filename.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || _filename.Text.Contains(Path.DirectorySeparatorChar))
			{
				MessageBox.Information(T("The rack name contains invalid filename characters and can't be used."));
				return;
			}

			// Check for loaded filename
			if (CantabileApp.Instance.RackManager.IsLoaded(FileName))
			{
				MessageBox.Information(T("A rack with this name is already loaded."));
				return;
			}

			if (File.Exists(FileName))
			{
				// Answering no keeps the dialog open so the user can pick another name.
				if (!MessageBox.PromptYesNo(T("A file with this name already exists.  Overwrite?")))
					return;
			}

			base.OnOK();
		}

		Topten.GuiKit.ListBox<string> _fileList;
		Topten.GuiKit.TextView _filenameLabel;
		Topten.GuiKit.TextField _filename;
		string _selectedFile;

		public static string _placement;
	}
}
