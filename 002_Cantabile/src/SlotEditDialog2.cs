/*
 * Edits the name, slot index and live-mode flag of a split layout state. The controls are filled
 * from the state on construction, and their values are copied back only when OK passes validation.
 */
using System.Linq;
using Topten.GuiKit;

internal sealed class SlotEditDialog2 : Dialog
{
  private readonly SplitRackView.SplitLayoutState _state;
  private readonly TextField _nameField;
  private readonly ComboBox<int> _slotCombo;
  private readonly CheckBox _liveModeCheck;

  public SlotEditDialog2(SplitRackView.SplitLayoutState state, bool adding)
  {
    _state = state;
    Title = adding
      ? Localizer.Translate(StringDecoder.GetString(1409995986), null)
      : Localizer.Translate(StringDecoder.GetString(1409995965), null);

    // Built once here and captured by the combo's formatter to label slots with their shortcut
    // keys.
    var shortcuts = MainWindow2.Instance.ShortcutKeys.BuildDictionary();

    var layout = new LinearLayout(Orientation.Vertical)
    {
      Padding = new EdgeInsets(10),
      Spacing = 8,
    };

    // The combo's items run from -1 to 9, because Range(-1, 11) yields eleven values.
    layout.InitSubViews = new View[]
    {
      new Label(Localizer.Translate(StringDecoder.GetString(1410012568), null)),
      _nameField = new TextField
      {
        Width = AutoSize.FillParent,
        MarginTop = -2,
        Text = state.Name,
      },
      new Label(Localizer.Translate(StringDecoder.GetString(1409996007), null)),
      _slotCombo = new ComboBox<int>
      {
        Width = AutoSize.FillParent,
        MarginTop = -2,
        FormatItem = slot =>
        {
          // -1 is the special first item; other slots are shown one-based, so slot 0 is looked up
          // and displayed as 1.
          if (slot < 0)
          {
            return Localizer.Translate(StringDecoder.GetString(1410071402), null);
          }

          // Shows the bound shortcut's display text when one exists for the slot, and a numbered
          // fallback label otherwise.
          if (shortcuts.TryGetValue(string.Format(StringDecoder.GetString(1410008664), slot + 1), out var key))
          {
            return key.DisplayKey;
          }

          return string.Format(Localizer.Translate(StringDecoder.GetString(1409995941), null), slot + 1);
        },
        LoadItems = Enumerable.Range(-1, 11),
        SelectedItem = state.Index,
      },
      _liveModeCheck = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409996026), null))
      {
        Checked = state.LiveModeSet,
      },
      new OKCancelButtons(Orientation.Horizontal),
    };

    Content = layout;
  }

  /// <summary>
  /// A blank or whitespace-only name throws a ValidationError pointing at the name field before any
  /// state changes, so a rejected OK leaves the state as it was. The trimmed name is what gets
  /// stored.
  /// </summary>
  protected override void OnOK()
  {
    string name = _nameField.Text?.Trim();
    if (string.IsNullOrEmpty(name))
    {
      throw new ValidationError(Localizer.Translate(StringDecoder.GetString(1410012813), null), _nameField);
    }

    _state.Name = name;
    _state.Index = _slotCombo.SelectedItem;
    _state.LiveModeSet = _liveModeCheck.Checked;
    base.OnOK();
  }
}
