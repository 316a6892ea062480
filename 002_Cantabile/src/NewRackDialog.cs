/*
 * Lets the user pick a rack template or a blank rack and give a new rack file its name. The
 * constructor fills the list from the templates folder. OnOK checks the name and records the
 * chosen template before it lets the dialog close. Callers then read GetSelectedItem and
 * GetFullPath. A static placement value carries the window position from one instance's close to
 * the next instance's construction.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Topten.GuiKit;

public sealed class NewRackDialog : Dialog
{
    ListBox<string> templateList;
    TextView descriptionText;
    TextField nameField;
    string m_TemplateName;
    /// <summary>
    /// Shared by every instance: OnWillClose writes it and the next constructor reads it, so a new
    /// dialog opens where the last one closed. It stays null until the first close.
    /// </summary>
    public static string PlacementKey;

    /// <summary>
    /// The rack templates in the templates folder, sorted by name, after a null entry for a blank
    /// rack, which starts selected; the new rack's name under its label; a button opening the
    /// templates folder.
    /// Texts whose ids no file holds are the string stand-in's placeholders.
    /// </summary>
    public NewRackDialog()
    {
        Title = ResourceString.Placeholder("NewRackDialog.Title");
        Resizeable = true;
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 5,
            InitSubViews = new View[]
            {
                templateList = new ListBox<string>()
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    MinHeight = 180,
                    MinWidth = 300,
                    FormatSubItem = GetBaseName,
                },
                descriptionText = new TextView(ResourceString.Placeholder("NewRackDialog.Name")),
                nameField = new TextField() { Width = AutoSize.FillParent },
                new LinearLayout(Orientation.Horizontal)
                {
                    Width = AutoSize.FillParent,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        new Button(ResourceString.Placeholder("NewRackDialog.OpenFolder")) { Click = OpenFolder },
                        new OKCancelButtons(Orientation.Horizontal) { Width = AutoSize.FillParent },
                    }
                },
            }
        };
        templateList.Items.AddRange(SafeIo.SafeEnumerateFiles(AppHost.GetInstance().GetTemplatesFolder(), "*" + AppEnvironment.RackDefExt).OrderBy(x => x, StringComparer.InvariantCultureIgnoreCase));
        // Inserted after sorting so the blank-rack entry stays at index 0; GetBaseName shows this
        // null as a translated label.
        templateList.Items.Insert(0, null);
        templateList.SelectedIndex = 0;
        if (PlacementKey != null)
            Placement = PlacementKey;
    }

    protected override void OnWillClose()
    {
        PlacementKey = Placement;
        base.OnWillClose();
    }

    public string GetSelectedItem()
    {
        return m_TemplateName;
    }

    public string GetFullPath()
    {
        // Built from the field's current text on each call, so the path follows any later edit:
        // the racks folder joined with the name plus a decoded suffix.
        return Path.Combine(AppHost.GetInstance().GetRacksFolder(), nameField.Text + StringDecoder.GetString(1409970168));
    }

    /// <summary>
    /// Each failed check returns without calling base.OnOK, which keeps the dialog open for
    /// correction; the base runs only once every check passes.
    /// </summary>
    protected override void OnOK()
    {
        if (templateList.SelectedIndex < 0)
            return;

        // Stored before the name checks run, so it is null when the blank entry is selected.
        m_TemplateName = templateList.SelectedItem;

        if (string.IsNullOrWhiteSpace(nameField.Text))
        {
            MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1409969683), null));
            return;
        }

        if (!Directory.Exists(AppHost.GetInstance().GetRacksFolder()))
            Directory.CreateDirectory(AppHost.GetInstance().GetRacksFolder());

        // Rejects names with any invalid file-name character or the directory separator, since
        // these could not form a single file name inside the racks folder.
        if (nameField.Text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || nameField.Text.Contains(Path.DirectorySeparatorChar))
        {
            MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1409969715), null));
            return;
        }

        // A rack at this path that is already open in the session is refused outright, while an
        // existing file on disk only needs confirmation below.
        if (AppHost.GetInstance().GetSession().Contains(GetFullPath()))
        {
            MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1409969791), null));
            return;
        }

        if (File.Exists(GetFullPath()))
        {
            // Answering no keeps the dialog open.
            if (!MessageBox.PromptYesNo(Localizer.Translate(StringDecoder.GetString(1409969832), null)))
                return;
        }

        base.OnOK();
    }

    /// <summary>
    /// Formats list rows: the null entry gets translated text, and template paths show their file
    /// name without the extension.
    /// </summary>
    static string GetBaseName(string item, int index)
    {
        if (item == null)
            return Localizer.Translate(StringDecoder.GetString(1410052098), null);
        return Path.GetFileNameWithoutExtension(item);
    }

    static void OpenFolder()
    {
        Platform.OpenFolderInShell(AppHost.GetInstance().GetTemplatesFolder());
    }
}
