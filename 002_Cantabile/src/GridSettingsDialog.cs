/*
 * Shows a dialog of grid layout settings: counts, sizes, gaps, span, several check boxes and a
 * layout direction. They are laid out in a three-column grid above OK and Cancel buttons. Every
 * control routes its change event into UpdateSong, which fires the handlers registered through
 * AddChangedHandler, so listeners hear about each edit while the dialog is still open. Callers
 * read and write the values through paired Get and Set methods that forward straight to the
 * controls. Three controls are hidden unless the AdvancedLayout feature is enabled, and the column
 * count field shows zero as a word.
 */
using System;
using System.Threading;
using Topten.GuiKit;

internal sealed class GridSettingsDialog : Dialog
{
    // Fields
    private Action m_UpdateListener;
    /// <summary>
    /// Created as an AutoIntegerField, so a value of zero is shown and typed as a translated word
    /// instead of a digit.
    /// </summary>
    private IntegerField m_ColumnCountField;
    private IntegerField m_ColumnWidthField;
    private CheckBox m_FitToWidthCheck;
    private IntegerField m_RowHeightField;
    private CheckBox m_ShowGridCheck;
    private CheckBox m_SnapCheck;
    private IntegerField m_GapXField;
    private CheckBox m_GapAutoCheck;
    /// <summary>
    /// This check box, the vertical gap field and the center check box are built with Gone set
    /// whenever the AdvancedLayout feature is off, though their Get and Set methods still read and
    /// write them.
    /// </summary>
    private CheckBox m_HiddenCheck;
    private IntegerField m_GapYField;
    private CheckBox m_CenterCheck;
    private IntegerField m_SpanField;
    /// <summary>
    /// Offers only DownThenAcross and AcrossThenDown, in that order, and FormatItem labels them
    /// vertical and horizontal respectively.
    /// </summary>
    private ComboBox<GridLayoutDirection> m_DirectionCombo;
    public GridSettingsDialog()
    {
        base.Title = Localizer.Translate("transportsettings", null);
        // The vertical layout stacks the settings grid above the OK and Cancel buttons, with 10
        // units of padding and 5 between children.
        base.Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10.0),
            Spacing = 5.0,
            InitSubViews = new View[]
            {
                new GridLayout
                {
                    // Children are listed three per row: a label or check box first, then a field,
                    // then a check box or an empty View that fills the third cell; the direction
                    // combo spans the last two cells of its row.
                    Columns = GridMetrics.Repeat(3, AutoSize.WrapContent),
                    ColumnSpacing = 5.0,
                    RowSpacing = 5.0,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("beatsperbar", null)),
                        m_ColumnCountField = new AutoIntegerField
                        {
                            MinValue = 0,
                            MaxValue = 12,
                            TextChanged = UpdateSong
                        },
                        new View(),
                        new Label(Localizer.Translate("beatserbar", null)),
                        m_ColumnWidthField = new IntegerField
                        {
                            MinValue = 8,
                            MaxValue = 32,
                            TextChanged = UpdateSong
                        },
                        m_FitToWidthCheck = new CheckBox("four")
                        {
                            Click = UpdateSong
                        },
                        new Label(Localizer.Translate("atemponometer", null)),
                        m_RowHeightField = new IntegerField
                        {
                            MinValue = 8,
                            MaxValue = 32,
                            TextChanged = UpdateSong
                        },
                        m_ShowGridCheck = new CheckBox("verbose")
                        {
                            Click = UpdateSong
                        },
                        m_SnapCheck = new CheckBox(Localizer.Translate("flashtimesigbeat", null))
                        {
                            Click = UpdateSong
                        },
                        m_GapXField = new IntegerField
                        {
                            MinValue = 8,
                            MaxValue = 32,
                            TextChanged = UpdateSong
                        },
                        m_GapAutoCheck = new CheckBox("short")
                        {
                            Click = UpdateSong
                        },
                        m_HiddenCheck = new CheckBox(Localizer.Translate("flashtimesigbar", null))
                        {
                            Click = UpdateSong,
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.AdvancedLayout)
                        },
                        m_GapYField = new IntegerField
                        {
                            MinValue = 8,
                            MaxValue = 32,
                            TextChanged = UpdateSong,
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.AdvancedLayout)
                        },
                        m_CenterCheck = new CheckBox("long")
                        {
                            Click = UpdateSong,
                            Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.AdvancedLayout)
                        },
                        new Label(Localizer.Translate("metronomechannel", null)),
                        m_SpanField = new IntegerField
                        {
                            MinValue = 1,
                            MaxValue = 6,
                            TextChanged = UpdateSong
                        },
                        new View(),
                        new Label(Localizer.Translate("layoutdirection", null)),
                        m_DirectionCombo = new ComboBox<GridLayoutDirection>
                        {
                            ColumnSpan = 2,
                            FormatItem = (GridLayoutDirection g) =>
                            {
                                // Any value other than across then down is labelled vertical.
                                if (g != GridLayoutDirection.AcrossThenDown)
                                {
                                    return Localizer.Translate("vertical", null);
                                }
                                return Localizer.Translate("horizontal", null);
                            },
                            LoadItems = new GridLayoutDirection[] { GridLayoutDirection.DownThenAcross, GridLayoutDirection.AcrossThenDown },
                            SelectionChanged = UpdateSong
                        },
                    }
                },
                new OKCancelButtons(Orientation.Horizontal),
            }
        };
    }
    /// <summary>
    /// Adds a handler without a lock: it builds a new combined delegate from the value it read and
    /// publishes it only if the field still holds that value.
    /// </summary>
    public void AddChangedHandler(Action a)
    {
        Action current = this.m_UpdateListener;
        Action expected;
        do
        {
            expected = current;
            // Delegate.Combine with a null first argument returns the new handler alone, so the
            // first registration needs no special case.
            Action value = (Action)Delegate.Combine(expected, a);
            // CompareExchange returns what the field held; if another thread swapped it in the
            // meantime, the loop retries with that newer value so neither change is lost.
            current = Interlocked.CompareExchange(ref this.m_UpdateListener, value, expected);
        } while (current != expected);
    }
    public void RemoveChangedHandler(Action a)
    {
        Action current = this.m_UpdateListener;
        Action expected;
        do
        {
            expected = current;
            // Delegate.Remove drops the last occurrence of the handler; removing one that is not
            // registered leaves the list as it was, and removing the only handler sets the field
            // back to null.
            Action value = (Action)Delegate.Remove(expected, a);
            current = Interlocked.CompareExchange(ref this.m_UpdateListener, value, expected);
        } while (current != expected);
    }
    /// <summary>
    /// Shared callback for every text, click and selection change in the dialog; it passes no
    /// details, so handlers read the current values back through the Get methods, and nothing runs
    /// when no handler is registered.
    /// </summary>
    private void UpdateSong()
    {
        if (m_UpdateListener != null)
        {
            m_UpdateListener();
        }
    }

    public int GetColumnCount()
    {
        return this.m_ColumnCountField.Value;
    }
    public void SetColumnCount(int value)
    {
        this.m_ColumnCountField.Value = value;
    }

    public int GetColumnWidth()
    {
        return this.m_ColumnWidthField.Value;
    }

    public void SetColumnWidth(int value)
    {
        this.m_ColumnWidthField.Value = value;
    }

    public bool GetFitToWidth()
    {
        return this.m_FitToWidthCheck.Checked;
    }

    public void SetFitToWidth(bool value)
    {
        this.m_FitToWidthCheck.Checked = value;
    }

    public int GetRowHeight()
    {
        return this.m_RowHeightField.Value;
    }

    public void SetRowHeight(int value)
    {
        this.m_RowHeightField.Value = value;
    }

    public bool GetShowGrid()
    {
        return this.m_ShowGridCheck.Checked;
    }

    public void SetShowGrid(bool value)
    {
        this.m_ShowGridCheck.Checked = value;
    }

    public bool GetSnap()
    {
        return this.m_SnapCheck.Checked;
    }

    public void SetSnap(bool value)
    {
        this.m_SnapCheck.Checked = value;
    }

    public int GetGapX()
    {
        return this.m_GapXField.Value;
    }

    public void SetGapX(int value)
    {
        this.m_GapXField.Value = value;
    }

    public bool GetGapAuto()
    {
        return this.m_GapAutoCheck.Checked;
    }

    public void SetGapAuto(bool value)
    {
        this.m_GapAutoCheck.Checked = value;
    }

    public bool GetHidden()
    {
        return this.m_HiddenCheck.Checked;
    }

    public void SetHidden(bool value)
    {
        this.m_HiddenCheck.Checked = value;
    }

    public int GetGapY()
    {
        return this.m_GapYField.Value;
    }

    public void SetGapY(int value)
    {
        this.m_GapYField.Value = value;
    }

    public bool GetCenter()
    {
        return this.m_CenterCheck.Checked;
    }

    public void SetCenter(bool value)
    {
        this.m_CenterCheck.Checked = value;
    }

    public int GetSpan()
    {
        return this.m_SpanField.Value;
    }
    public void SetSpan(int value)
    {
        this.m_SpanField.Value = value;
    }

    public GridLayoutDirection GetDirection()
    {
        return this.m_DirectionCombo.SelectedItem;
    }

    public void SetDirection(GridLayoutDirection value)
    {
        this.m_DirectionCombo.SelectedItem = value;
    }

    /// <summary>
    /// Integer field that treats zero as a named value in both directions, when formatting and when
    /// parsing.
    /// </summary>
    private sealed class AutoIntegerField : IntegerField
    {
        public AutoIntegerField()
        {
        }
        public override string OnFormat(int value)
        {
            // Any nonzero value formats as plain digits, so 12 shows as "12".
            if (value != 0)
            {
                return value.ToString();
            }
            // Zero shows as the translated text of a decoded resource string instead of "0".
            return Localizer.Translate(StringDecoder.GetString(1410027640), null);
        }
        public override bool OnParse(string text, out int value)
        {
            // Compares case-insensitively against the same translated text that OnFormat produces,
            // so the shown word parses back to 0 and a round trip keeps the value.
            if (string.Compare(text, Localizer.Translate(StringDecoder.GetString(1410027640), null), true) == 0)
            {
                value = 0;
                return true;
            }
            // Any other text falls back to the normal integer parsing of IntegerField.
            return base.OnParse(text, out value);
        }
    }
}
