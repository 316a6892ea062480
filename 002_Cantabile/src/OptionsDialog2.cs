/*
 * Shows a modal dialog with five checkboxes when a marker file is found in the app data folder,
 * and manages that marker. Start is what decides whether to go on: if the marker exists it shows
 * the dialog, and unless the dialog is cancelled it then writes the current process id into the
 * marker. DeleteCachedFile removes the marker. OK copies each checkbox state into a static field
 * that can be read after the dialog closes; Cancel leaves those fields as they were. The dump
 * command-line option skips both the check and the delete.
 */
using Topten.GuiKit;
using System;
using System.IO;
using System.Linq;

internal sealed class OptionsDialog2 : global::Topten.GuiKit.Dialog {
    /// <summary>
    /// These are set only in OnOK, so they stay false (or keep their last values) when the dialog
    /// is cancelled or never shown.
    /// </summary>
    public static global::System.Boolean FirstOptionChecked;
    public static global::System.Boolean SecondOptionChecked;
    public static global::System.Boolean FourthOptionChecked;
    public static global::System.Boolean ThirdOptionChecked;
    public static global::System.Boolean FifthOptionChecked;
    /// <summary>
    /// The checkbox fields are assigned inside the layout initializer below, so OnOK can read them.
    /// </summary>
    private global::Topten.GuiKit.CheckBox _firstOptionCheckBox;
    private global::Topten.GuiKit.CheckBox _secondOptionCheckBox;
    private global::Topten.GuiKit.CheckBox _fourthOptionCheckBox;
    private global::Topten.GuiKit.CheckBox _thirdOptionCheckBox;
    private global::Topten.GuiKit.CheckBox _fifthOptionCheckBox;

    public OptionsDialog2() {
        base.Title = Localizer.Translate(StringDecoder.GetString(1410007493), null);

        // A row holding a 48-by-48 icon, then a vertical column with two text lines, the indented
        // checkboxes and the OK/Cancel buttons.
        var layout = new global::Topten.GuiKit.LinearLayout(global::Topten.GuiKit.Orientation.Horizontal) {
            Padding = new global::Topten.GuiKit.EdgeInsets(10),
            Spacing = 10,
        };
        layout.InitSubViews = new global::Topten.GuiKit.View[] {
            new global::Topten.GuiKit.ImageView(StringDecoder.GetString(1410014654), global::Topten.GuiKit.Gravity.Top) {
                Width = 48,
                Height = 48,
                MarginTop = 5
            },
            new global::Topten.GuiKit.LinearLayout(global::Topten.GuiKit.Orientation.Vertical) {
                Spacing = 8,
                InitSubViews = new global::Topten.GuiKit.View[] {
                    new global::Topten.GuiKit.TextView(Localizer.Translate(StringDecoder.GetString(1410007526), null)),
                    new global::Topten.GuiKit.TextView(Localizer.Translate(StringDecoder.GetString(1410007076), null)) {
                        MarginTop = -5
                    },
                    new global::Topten.GuiKit.LinearLayout(global::Topten.GuiKit.Orientation.Vertical) {
                        // Indents the checkboxes 10 units under the text.
                        MarginLeft = 10,
                        InitSubViews = new global::Topten.GuiKit.View[] {
                            _firstOptionCheckBox = new global::Topten.GuiKit.CheckBox(Localizer.Translate(StringDecoder.GetString(1410007225), null)),
                            _secondOptionCheckBox = new global::Topten.GuiKit.CheckBox(Localizer.Translate(StringDecoder.GetString(1410007261), null)),
                            _thirdOptionCheckBox = new global::Topten.GuiKit.CheckBox(Localizer.Translate(StringDecoder.GetString(1410007811), null)),
                            _fourthOptionCheckBox = new global::Topten.GuiKit.CheckBox(Localizer.Translate(StringDecoder.GetString(1410007842), null)),
                            _fifthOptionCheckBox = new global::Topten.GuiKit.CheckBox(Localizer.Translate(StringDecoder.GetString(1410007912), null)),
                        }
                    },
                    new global::Topten.GuiKit.OKCancelButtons(global::Topten.GuiKit.Orientation.Horizontal),
                }
            }
        };

        Content = layout;
    }

    /// <summary>
    /// The marker file left in the data folder means the last run didn't end cleanly (a crash, or
    /// another instance running): the dialog is shown first. Returns false only when it is
    /// cancelled; the marker is then written again, holding this process's id.
    /// </summary>
    public static bool Start() {
        // When the dump option is set no check is made.
        if (CommandLineOptions.Instance.GetDump()) {
            return true;
        }

        // Short-circuit: the dialog is built and shown only when the marker exists. If DoModal
        // returns false, Start returns false and the marker is not rewritten.
        if (System.IO.File.Exists(GetCachedFilePath()) && !new OptionsDialog2().DoModal()) {
            return false;
        }

        // A failure to write never stops the start.
        try {
            // This runs even when no marker existed before, so a first run creates it.
            System.IO.File.WriteAllText(GetCachedFilePath(), System.Diagnostics.Process.GetCurrentProcess().Id.ToString());
        } catch {
        }
        return true;
    }

    public static void DeleteCachedFile() {
        // Path.Combine in GetCachedFilePath would fail if the host or its data folder were null,
        // so return early in that case.
        if (AppHost.GetInstance() == null || AppHost.GetInstance().GetAppDataFolder() == null) {
            return;
        }

        // With the dump option, Start neither reads nor writes the marker, and this method leaves
        // it in place too.
        if (CommandLineOptions.Instance.GetDump())
        {
            return;
        }

        try {
            // Errors are swallowed; File.Delete doesn't throw when the file is already gone.
            System.IO.File.Delete(GetCachedFilePath());
        } catch {
        }
    }

    static string GetCachedFilePath() {
        // Start and DeleteCachedFile rebuild this path on every call from the host's current data
        // folder.
        return System.IO.Path.Combine(AppHost.GetInstance().GetAppDataFolder(), StringDecoder.GetString(1410007572));
    }

    protected override void OnWillOpen() {
        base.OnWillOpen();
        (Content as View).AllSubViews(false).OfType<Button>().First().TakeFocus(false);
    }

    protected override void OnOK() {
        FirstOptionChecked = _firstOptionCheckBox.Checked;
        SecondOptionChecked = _secondOptionCheckBox.Checked;
        ThirdOptionChecked = _thirdOptionCheckBox.Checked;
        FourthOptionChecked = _fourthOptionCheckBox.Checked;
        FifthOptionChecked = _fifthOptionCheckBox.Checked;
        base.OnOK();
    }
}
