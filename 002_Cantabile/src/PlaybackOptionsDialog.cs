/*
 * Holds two pieces: a dialog that edits a TileSize through two combo boxes, and a static table of
 * localized descriptions keyed by format name. The dialog is loaded with SetSelection and shown;
 * on OK it rebuilds its selection from the combos, which GetSelection then returns. Cancelling
 * leaves the previously set value in place. The table is built once, on first use of StringTable4,
 * and is read by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

/// <summary>
/// Beyond its views, the only state is the TileSize selection; the combos hold the pending edit
/// until OK.
/// </summary>
public sealed class PlaybackOptionsDialog : Dialog
{
    /// <summary>
    /// First combo, for Level: it offers 2 through 12, because Enumerable.Range(2, 11) starts at 2
    /// and yields eleven values.
    /// </summary>
    ComboBox<int> HoursField;
    /// <summary>
    /// Second combo, for Stride: it is limited to the powers of two from 1 to 32.
    /// </summary>
    ComboBox<int> FrameRateField;

    /// <summary>
    /// Builds the whole view tree in one object initializer. The two combo fields are assigned
    /// inside it, so they are set before the constructor returns and SetSelection can use them.
    /// </summary>
    public PlaybackOptionsDialog()
    {
        // The title and label are resource ids looked up through StringDecoder and then passed to
        // the localizer, so the text shown follows the current language.
        Title = Localizer.Localize(StringDecoder.GetString2(1409993991), null);
        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 10,
            InitSubViews = new View[]
            {
                new LinearLayout(Orientation.Horizontal)
                {
                    // One row holds the label, the Level combo, a fixed ":1.0 =>" text and the
                    // Stride combo. Both combos start at 4 until SetSelection overwrites them.
                    Spacing = 5,
                    Gravity = Gravity.TopLeft,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Localize(StringDecoder.GetString2(1409994010), null)),
                        HoursField = new ComboBox<int>() { Width = 60, LoadItems = Enumerable.Range(2, 11), SelectedItem = 4 },
                        new TextView(":1.0 =>"),
                        FrameRateField = new ComboBox<int>() { Width = 60, LoadItems = new int[] { 1, 2, 4, 8, 16, 32 }, SelectedItem = 4 },
                    }
                },
                new OKCancelButtons(Orientation.Horizontal)
            }
        };
    }

    /// <summary>
    /// Returns the value last passed to SetSelection or built by OnOK; before either happens, it is
    /// the field's default.
    /// </summary>
    public TileSize GetSelection()
    {
        return _selection;
    }

    public void SetSelection(TileSize value)
    {
        // Stores the value as given and mirrors its two parts into the combos, so the dialog opens
        // showing them.
        _selection = value;
        // Level maps to the first combo and Stride to the second; OnOK reads them back in the same
        // pairing.
        HoursField.SelectedItem = value.Level;
        FrameRateField.SelectedItem = value.Stride;
    }
    TileSize _selection;

    /// <summary>
    /// The selection is rebuilt first and the base handling runs after it, so anything that
    /// handling triggers already sees the new value. Example: Level 6 and Stride 8 give new
    /// TileSize(6, 8).
    /// </summary>
    protected override void OnOK()
    {
        _selection = new TileSize(HoursField.SelectedItem, FrameRateField.SelectedItem);
        base.OnOK();
    }
}

/// <summary>
/// Lookup table from time and format names to their localized descriptions.
/// </summary>
public static class StringTable4
{
    /// <summary>
    /// This static initializer runs once, when StringTable4 is first touched, so each description
    /// is localized in the language active at that moment. Some keys are literal names such as
    /// "smpte (df)"; others come from StringDecoder at the same moment. A duplicate key makes the
    /// collection initializer throw, which fails the type's initialization. Lookups use the default
    /// case-sensitive comparer, so "SMPTE (df)" finds nothing. The field is public and mutable, and
    /// every caller shares the one instance.
    /// </summary>
    public static Dictionary<string, string> Descriptions = new Dictionary<string, string>
    {
        { "h:mm:ss", Localizer.Localize(StringDecoder.GetString2(1410053286), null) },
        { "hh:mm:ss", Localizer.Localize(StringDecoder.GetString2(1410053319), null) },
        { "m:ss", Localizer.Localize(StringDecoder.GetString2(1410053344), null) },
        { "mm:ss", Localizer.Localize(StringDecoder.GetString2(1410053896), null) },
        { "mm.ss", Localizer.Localize(StringDecoder.GetString2(1410053955), null) },
        { "smpte (ndf)", Localizer.Localize(StringDecoder.GetString2(1410053979), null) },
        { "smpte (df)", Localizer.Localize(StringDecoder.GetString2(1410054007), null) },
        { "bars/beats (leading zeros)", Localizer.Localize(StringDecoder.GetString2(1410054035), null) },
        { "metric", Localizer.Localize(StringDecoder.GetString2(1410054056), null) },
        { "metric (any)", Localizer.Localize(StringDecoder.GetString2(1410054085), null) },
        { "feet/inches", Localizer.Localize(StringDecoder.GetString2(1410054114), null) },
        { "samples (decimal)", Localizer.Localize(StringDecoder.GetString2(1410054143), null) },
        { "samples (hex)", Localizer.Localize(StringDecoder.GetString2(1410053656), null) },
        { "midi ticks (decimal)", Localizer.Localize(StringDecoder.GetString2(1410053689), null) },
        { "midi ticks (hex)", Localizer.Localize(StringDecoder.GetString2(1410053718), null) },
        { "feet-frames (decimal)", Localizer.Localize(StringDecoder.GetString2(1410053747), null) },
        { "feet-frames (hex)", Localizer.Localize(StringDecoder.GetString2(1410053769), null) },
        { "video 1000x", Localizer.Localize(StringDecoder.GetString2(1410053799), null) },
        { "video 60000x", Localizer.Localize(StringDecoder.GetString2(1410053821), null) },
        { "video 24000x / 1001", Localizer.Localize(StringDecoder.GetString2(1410053851), null) },
        { StringDecoder.GetString2(1410041757), Localizer.Localize(StringDecoder.GetString2(1410053877), null) },
        { StringDecoder.GetString2(1410054998), Localizer.Localize(StringDecoder.GetString2(1410050327), null) },
        { StringDecoder.GetString2(1410054164), Localizer.Localize(StringDecoder.GetString2(1410050357), null) },
        { StringDecoder.GetString2(1410054200), Localizer.Localize(StringDecoder.GetString2(1410050395), null) },
        { StringDecoder.GetString2(1410055025), Localizer.Localize(StringDecoder.GetString2(1410050429), null) },
        { StringDecoder.GetString2(1410055118), Localizer.Localize(StringDecoder.GetString2(1410050471), null) },
        { StringDecoder.GetString2(1410054312), Localizer.Localize(StringDecoder.GetString2(1410050492), null) },
        { StringDecoder.GetString2(1410055146), Localizer.Localize(StringDecoder.GetString2(1410050521), null) },
        { StringDecoder.GetString2(1410054349), Localizer.Localize(StringDecoder.GetString2(1410050551), null) },
        { StringDecoder.GetString2(1410055056), Localizer.Localize(StringDecoder.GetString2(1410050061), null) },
        { StringDecoder.GetString2(1410054240), Localizer.Localize(StringDecoder.GetString2(1410050091), null) },
        { StringDecoder.GetString2(1410055085), Localizer.Localize(StringDecoder.GetString2(1410050113), null) },
        { StringDecoder.GetString2(1410054278), Localizer.Localize(StringDecoder.GetString2(1410050147), null) },
        { StringDecoder.GetString2(1410050173), Localizer.Localize(StringDecoder.GetString2(1410050206), null) },
        { StringDecoder.GetString2(1410050229), Localizer.Localize(StringDecoder.GetString2(1410050259), null) },
        { StringDecoder.GetString2(1410050272), Localizer.Localize(StringDecoder.GetString2(1410050303), null) },
        { StringDecoder.GetString2(1410050829), Localizer.Localize(StringDecoder.GetString2(1410050856), null) },
        { StringDecoder.GetString2(1410050882), Localizer.Localize(StringDecoder.GetString2(1410050905), null) },
        { StringDecoder.GetString2(1410055307), Localizer.Localize(StringDecoder.GetString2(1410050927), null) },
        { StringDecoder.GetString2(1410050953), Localizer.Localize(StringDecoder.GetString2(1410050980), null) },
        { StringDecoder.GetString2(1410051006), Localizer.Localize(StringDecoder.GetString2(1410051034), null) },
        { StringDecoder.GetString2(1410054799), Localizer.Localize(StringDecoder.GetString2(1410051053), null) },
        { StringDecoder.GetString2(1410050566), Localizer.Localize(StringDecoder.GetString2(1410050599), null) },
        { StringDecoder.GetString2(1410050622), Localizer.Localize(StringDecoder.GetString2(1410050654), null) },
        { StringDecoder.GetString2(1410054766), Localizer.Localize(StringDecoder.GetString2(1410050676), null) },
        { StringDecoder.GetString2(1410050707), Localizer.Localize(StringDecoder.GetString2(1410050729), null) },
        { StringDecoder.GetString2(1410050750), Localizer.Localize(StringDecoder.GetString2(1410050778), null) },
        { StringDecoder.GetString2(1410050797), Localizer.Localize(StringDecoder.GetString2(1410051355), null) },
        { StringDecoder.GetString2(1410051389), Localizer.Localize(StringDecoder.GetString2(1410051414), null) },
        { StringDecoder.GetString2(1410051430), Localizer.Localize(StringDecoder.GetString2(1410051453), null) },
        { StringDecoder.GetString2(1410051475), Localizer.Localize(StringDecoder.GetString2(1410051511), null) },
        { StringDecoder.GetString2(1410051536), Localizer.Localize(StringDecoder.GetString2(1410051569), null) },
        { StringDecoder.GetString2(1410055765), Localizer.Localize(StringDecoder.GetString2(1410051080), null) },
        { StringDecoder.GetString2(1410055792), Localizer.Localize(StringDecoder.GetString2(1410051115), null) },
        { StringDecoder.GetString2(1410055826), Localizer.Localize(StringDecoder.GetString2(1410051141), null) },
        { StringDecoder.GetString2(1410055858), Localizer.Localize(StringDecoder.GetString2(1410051173), null) },
        { StringDecoder.GetString2(1410055885), Localizer.Localize(StringDecoder.GetString2(1410051200), null) },
    };
}
