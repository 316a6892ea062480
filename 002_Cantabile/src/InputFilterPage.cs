/*
 * Edits a NoteToProgramFilter through a form. CreateView builds the controls and keeps each one in
 * a field. UpdateView copies the filter's values into those controls, and ApplyChanges copies them
 * back. Each editable control sends its edits to SafeApply, which is inherited from ViewUpdater.
 * The checkbox goes through OnCheckChanged first, so the base program editor's enabled state
 * follows it at once. CreateView must run before UpdateView or ApplyChanges, since both read the
 * fields it fills.
 */
using System;
using Cantabile.Core;
using Topten.GuiKit;

public sealed class InputFilterPage : ViewUpdater
{
    private ChannelMaskPicker _channelMaskBitsEditor;
    private IntegerSpinnerField2 _minNoteEdit;
    private IntegerSpinnerField2 _maxNoteEdit;
    private ComboBox<NoteKinds> _noteKindEdit;
    private PathEditor _baseProgramInput;
    private CheckBox _bankedPCEdit;
    private NoteToProgramFilter _view;

    public InputFilterPage(FilterItemBase filter) : base(filter)
    {
        // The cast throws InvalidCastException if the page is given any other kind of filter item.
        // Every later read and write of the settings goes through this field.
        _view = (NoteToProgramFilter)filter;
    }

    public override View CreateView()
    {
        // The channel picker sits above a two-column grid. The grid's children fill it in pairs, a
        // label and then its editor, which gives three rows: note range, note kind and banked
        // program change.
        return new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
            InitSubViews = new View[]
            {
                new Label(Localizer.Translate("Channels:", null)),

                _channelMaskBitsEditor = new ChannelMaskPicker()
                {
                    ChangedCallback = SafeApply,
                },

                new GridLayout()
                {
                    Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                    ColumnSpacing = 10,
                    RowSpacing = 5,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("Note Range:", null)),
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Width = AutoSize.WrapContent,
                            Spacing = 10,
                            InitSubViews = new View[]
                            {
                                _minNoteEdit = new IntegerSpinnerField2()
                                {
                                    TextChanged = SafeApply,
                                },

                                new TextView(Localizer.Translate("-", null)),

                                _maxNoteEdit = new IntegerSpinnerField2()
                                {
                                    TextChanged = SafeApply,
                                }
                            }
                        },


                        new Label(Localizer.Translate("Note Kind:", null)),
                        _noteKindEdit = new ComboBox<NoteKinds>()
                        {
                            Width = 120,
                            FormatItem = NoteToProgramFilter.DescribeNoteKinds,
                            LoadItems = new NoteKinds[] { NoteKinds.All, NoteKinds.White, NoteKinds.Black },
                            SelectionChanged = SafeApply,
                        },

                        new Label(Localizer.Translate("Banked Program Change:", null)),
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Width = AutoSize.WrapContent,
                            Spacing = 10,
                            InitSubViews = new View[]
                            {
                                _baseProgramInput = new PathEditor()
                                {
                                    Width = 120,
                                    SelectionChanged = SafeApply,
                                },

                                _bankedPCEdit = new CheckBox(Localizer.Translate("Enabled", null))
                                {
                                    Click = OnCheckChanged,
                                }
                            }
                        }
                    }
                }
            }
        };
    }

    /// <summary>
    /// The base program editor is enabled from the same flag that sets the checkbox, so the two
    /// agree after every refresh.
    /// </summary>
    protected override void UpdateView()
    {
        _channelMaskBitsEditor.SetChannelMask(_view.ChannelMask);
        _minNoteEdit.SetIntValue(_view.MinNote);
        _maxNoteEdit.SetIntValue(_view.MaxNote);
        _noteKindEdit.SelectedItem = _view.NoteKind;
        _baseProgramInput.Enabled = _view.BankedProgramChange;
        _baseProgramInput.WriteValue(_view.BaseProgram);
        _bankedPCEdit.Checked = _view.BankedProgramChange;
    }

    protected override void ApplyChanges()
    {
        _view.ChannelMask = _channelMaskBitsEditor.GetChannelMask();
        // The two spinners may be filled in either order. Taking the smaller value as MinNote and
        // the larger as MaxNote keeps the range ordered: typing 72 and then 60 stores MinNote 60
        // and MaxNote 72.
        _view.MinNote = Math.Min(_minNoteEdit.ParseValue(), _maxNoteEdit.ParseValue());
        _view.MaxNote = Math.Max(_minNoteEdit.ParseValue(), _maxNoteEdit.ParseValue());
        _view.NoteKind = _noteKindEdit.SelectedItem;
        _view.BaseProgram = _baseProgramInput.ReadValue();
        _view.BankedProgramChange = _bankedPCEdit.Checked;
    }

    void OnCheckChanged()
    {
        // The editor is enabled straight from the checkbox rather than waiting for UpdateView. The
        // change is then applied like any other edit.
        _baseProgramInput.Enabled = _bankedPCEdit.Checked;
        SafeApply();
    }
}
