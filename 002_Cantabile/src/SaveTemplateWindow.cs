/*
 * Dialog that asks for a set name and, on OK, validates it, creates the templates folder if it is
 * absent and asks before overwriting an existing file. BuildTargetPath joins that folder, the
 * typed name and the constructor's extension.
 */
using System;
using Topten.GuiKit;

public sealed class SaveTemplateWindow : Dialog
{
	TextField textField;
	/// <summary>
	/// Appended unchanged to the typed name by BuildTargetPath.
	/// </summary>
	string ext;
	
	public SaveTemplateWindow(string ext)
	{
		Title = "Create Set".Translate();

		this.ext = ext;
		
		Content = new LinearLayout(Orientation.Vertical)
		{
			Padding = new EdgeInsets(10),
			Spacing = 8,

			InitSubViews = new View[]
			{
				new Label("Name:".Translate()),
				(textField = new TextField{ Width=300, MarginTop=-3 }),
	            new OKCancelButtons(Orientation.Horizontal),
			}
		};
	}

	protected override void OnOK()
	{
		// An empty name passes this character check and is caught by the next one.
		if (textField.Text.IndexOfAny(new char[] {'/', ':', '?', '*', '<', '>', '\"', '|'})>=0)
			throw new ValidationError("Invalid set name".Translate(), textField);

		if (string.IsNullOrEmpty(textField.Text))
			throw new ValidationError("Please enter a set name".Translate(), textField);

		if (!SafeIo.DirectoryExists(AppHost.GetInstance().GetTemplatesFolder()))
		{
			try
			{
				System.IO.Directory.CreateDirectory(AppHost.GetInstance().GetTemplatesFolder());
			}
			catch (Exception x)
			{
				MessageBox.Error(string.Format("Failed to create directory:\n\n{0}".Translate(), AppHost.GetInstance().GetTemplatesFolder()), x);
				// Returning without base.OnOK keeps the dialog open.
				return;
			}
		}

		// Overwrite?
		if (SafeIo.FileExists(BuildTargetPath()) && !MessageBox.PromptYesNo(string.Format("A set with the name '{0}' already exists.  Do you want to overwrite it?".Translate(), BuildTargetPath())))
			return;

		base.OnOK();
	}

	// The set filename
	public string BuildTargetPath()
	{
		// Reads the text field each call.
		return System.IO.Path.Combine(AppHost.GetInstance().GetTemplatesFolder(), textField.Text + ext);
	}
}
