/*
 * Asks for a template name. On OK it rejects bad or empty names, creates the templates folder if
 * it is missing, and asks before overwriting an existing file. Any failure or a No answer leaves
 * the dialog open. FileName gives the target path, built from the templates folder, the typed name
 * and the extension passed to the constructor.
 */
using System;
using System.IO;
using Cantabile.Utils;

using Topten.GuiKit;

namespace Cantabile
{
    public class SaveTemplateDialog : Dialog
    {
        public SaveTemplateDialog(string extension)
        {
            Title = Translation.T("Save As Template");
            _extension = extension;

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,

                InitSubViews = new View[]
                {
                    new Label(Translation.T("Template &Name:")),
                    _filename = new TextField() { Width = 300, MarginTop = -3 },
                    new OKCancelButtons()
                }
            };
        }

        protected override void OnOK()
        {
            // Check filename
            if (_filename.Text.IndexOfAny(new char[] { '/', ':', '?', '*', '<', '>', '"', '|' }) >= 0)
            {
                // Names containing any of these path or wildcard characters are rejected, and the
                // error is tied to the name field.
                throw new ValidationError(Translation.T("Filename contains invalid characters"), _filename);
            }
            if (String.IsNullOrEmpty(_filename.Text))
            {
                throw new ValidationError(Translation.T("Please enter a name for the template"), _filename);
            }

            // Check folder exists
            if (!SafeFileSystem.DirectoryExists(CantabileApp.Instance.TemplatesFolder))
            {
                // If the folder can't be created, the error is shown and the method returns
                // without base.OnOK, so the dialog does not close with OK.
                try
                {
                    Directory.CreateDirectory(CantabileApp.Instance.TemplatesFolder);
                }
                catch (Exception x)
                {
                    MessageBox.Error(String.Format(Translation.T("The templates folder doesn't exist and couldn't be created.\n\n{0}\n\n{1}"), CantabileApp.Instance.TemplatesFolder, x.Message));
                    return;
                }
            }

            // Check file doesn't already exist
            if (SafeFileSystem.FileExists(FileName))
            {
                // Answering No returns without base.OnOK, leaving the existing file untouched and
                // the dialog open.
                if (!MessageBox.PromptYesNo(String.Format(Translation.T("Template file already exists.  Overwrite?\n\n{0}"), FileName)))
                    return;
            }

            // Done
            base.OnOK();
        }

        public string FileName
        {
            get 
            {
                // The extension is appended as given. For example, the name "Intro" with extension
                // ".tpl" gives "Intro.tpl" inside the templates folder, so the extension must
                // carry its own dot.
                return Path.Combine(CantabileApp.Instance.TemplatesFolder, _filename.Text + _extension);
            }
        }

        TextField _filename;
        string _extension;
    }
}
