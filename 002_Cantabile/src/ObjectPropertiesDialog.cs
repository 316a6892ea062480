/*
 * A page of a paged dialog that edits one plugin host's name, colour, process precision, editor
 * width, preset switching and two checkbox settings. Controls are filled from the plugin when the
 * page is built. Validate2 rejects a name another plugin already has. Apply renames directly, then
 * puts every other value into an ObjectPropertiesCommand run through the document's undo stack.
 * The command swaps its fields with the live values each time it runs, so one method serves as
 * both undo and redo.
 */
using System;
using Cantabile;
using Cantabile.Racks;
using Topten.GuiKit;

public sealed partial class ObjectPropertiesDialog : PagedDialog.DialogPage
{
    private PluginHost _plugin;
    private TextField _nameField;
    private ColorComboBox _colorComboBox;
    private ComboBox<MetronomeMode> _modeComboBox;
    private CheckBox _flushTailSoundsCheckBox;
    private CheckBox _midiPassthroughCheckBox;
    private ComboBox<bool> _switchPresetComboBox;
    private Label _sizeLabel;
    private IntegerField _sizeField;

    public ObjectPropertiesDialog(PluginHost plugin) : base(null, null)
    {
        _plugin = plugin;
        SetName(Localizer.Translate(StringDecoder.GetString(1410068073), null));

        var layout = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 5,
        };

        var grid = new GridLayout()
        {
            Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
            ColumnSpacing = 5,
            RowSpacing = 5,
            Height = AutoSize.WrapContent,
        };
        // Without a plugin instance the mode combo is given (MetronomeMode)(-1), a value not in
        // its list, and both it and the size field are created disabled; the size field starts at
        // 0 then, at 128 when the mode is Default, and at the editor width otherwise.
        grid.InitSubViews = new View[]
        {
            new Label(Localizer.Translate(StringDecoder.GetString(1410012568), null)),
            _nameField = new TextField()
            {
                Text = _plugin.GetName(),
                Width = 200,
            },
            new Label(Localizer.Translate(StringDecoder.GetString(1409997531), null)),
            _modeComboBox = new ComboBox<MetronomeMode>()
            {
                Width = AutoSize.FillParent,
                FormatItem = PluginInstance.GetProcessPrecisionName,
                LoadItems = new MetronomeMode[] { MetronomeMode.Default, MetronomeMode.Fixed, MetronomeMode.Custom },
                SelectedItem = _plugin.GetPluginInstance()?.GetProcessPrecision() ?? (MetronomeMode)(-1),
                Enabled = _plugin.GetPluginInstance() != null,
                SelectionChanged = OnModeChanged,
            },
            _sizeLabel = new Label(Localizer.Translate(StringDecoder.GetString(1409997551), null)),
            _sizeField = new IntegerField()
            {
                MinValue = 1,
                Width = AutoSize.FillParent,
                Value = _plugin.GetPluginInstance() == null ? 0 : _plugin.GetPluginInstance().GetProcessPrecision() == MetronomeMode.Default ? 128 : _plugin.GetPluginInstance().GetEditorWidth(),
                HideValueWhenDisabled = true,
                Enabled = _plugin.GetPluginInstance() != null,
            },
            new Label(Localizer.Translate(StringDecoder.GetString(1409998088), null)),
            _switchPresetComboBox = new ComboBox<bool>()
            {
                Width = AutoSize.FillParent,
                FormatItem = x => x ? Localizer.Translate(StringDecoder.GetString(1409997504), null) : Localizer.Translate(StringDecoder.GetString(1409997476), null),
                LoadItems = new bool[] { true, false },
                SelectedItem = _plugin.IsSwitchPresetOnProgramChange(),
            },
            new Label(Localizer.Translate(StringDecoder.GetString(1410023208), null)),
            _colorComboBox = new ColorComboBox()
            {
                SelectedItem = _plugin.Color,
                Width = AutoSize.FillParent,
            },
        };

        layout.InitSubViews = new View[]
        {
            grid,
            _flushTailSoundsCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409998123), null))
            {
                Checked = _plugin.IsFlushingTailSounds(),
            },
            _midiPassthroughCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409998159), null))
            {
                // A negative margin pulls this checkbox up closer to the one above it.
                MarginTop = -3,
                Checked = _plugin.GetMidiPassthrough(),
            },
        };

        SetView(layout);
        // Sets the size field's enabled state from the initial mode; later changes arrive through
        // SelectionChanged.
        OnModeChanged();
    }

    private void OnModeChanged()
    {
        // The size field is editable only when the mode is not Default.
        _sizeField.Enabled = _modeComboBox.SelectedItem != MetronomeMode.Default;
    }

    public override void Validate2()
    {
        var document = _plugin.GetDocument();
        // The lookup runs only when the name changed, so keeping the current name never collides
        // with the plugin itself.
        if (_nameField.Text != _plugin.GetName() && document.FindObject(RoutableObjectKind.Plugin, _nameField.Text) != null)
        {
            throw new ValidationError(string.Format(Localizer.Translate(StringDecoder.GetString(1409998195), null), _nameField.Text), _nameField);
        }
        base.Validate2();
    }

    public override void Apply()
    {
        var document = _plugin.GetDocument();
        // The rename happens here, apart from the undo command built below.
        if (_nameField.Text != _plugin.GetName())
        {
            document.RenameObject(_plugin, _nameField.Text);
        }

        var command = new ObjectPropertiesCommand(_plugin);
        command.Color = _colorComboBox.SelectedItem;
        command.Bypassed = _flushTailSoundsCheckBox.Checked;
        command.Hidden = _midiPassthroughCheckBox.Checked;
        command.Mode = _modeComboBox.SelectedItem;
        command.Amount = _sizeField.Value;
        command.State = _switchPresetComboBox.SelectedItem;
        _plugin.GetDocument().GetUndoStack().Execute(command);
    }

    private sealed partial class ObjectPropertiesCommand : UndoableAction<RackDocument>
    {
        public BasicColor Color;
        public bool Bypassed;
        public bool Hidden;
        public MetronomeMode Mode;
        public int Amount;
        public bool State;

        private PluginHost _plugin;
        private bool _hasInstance;
        private byte[] _savedState;
        private bool _firstRun;

        public ObjectPropertiesCommand(PluginHost plugin)
        {
            _plugin = plugin;
            // Captured now; the precision and width swap later runs only if an instance existed
            // here and still exists.
            _hasInstance = plugin.GetPluginInstance() != null;
            _firstRun = true;
        }

        private T SwapValue<T>(T currentValue, T newValue, Action<T> setter)
        {
            // Applies newValue only when it differs and returns the value it replaced, which the
            // caller stores back in its field; with the plugin Red and Color Blue, a run sets Blue
            // and leaves Color Red, and the next run sets Red again.
            if (!Equals(newValue, currentValue))
            {
                setter(newValue);
            }
            return currentValue;
        }

        public override void Undo(RackDocument document)
        {
            // Each run exchanges stored and live values, so running Redo again reverses the last
            // run.
            Redo(document);
        }

        /// <summary>
        /// Swaps every setting with the host's current one. A new preset model or count clears the
        /// plugin's programs, so the programs from before are kept and put back on the next swap.
        /// </summary>
        public override void Redo(RackDocument document)
        {
            Color = SwapValue(_plugin.Color, Color, SetColor);
            Bypassed = SwapValue(_plugin.IsFlushingTailSounds(), Bypassed, SetFlushTailSounds);
            Hidden = SwapValue(_plugin.GetMidiPassthrough(), Hidden, SetMidiPassthrough);
            State = SwapValue(_plugin.IsSwitchPresetOnProgramChange(), State, SetSwitchPresetOnProgramChange);

            var instance = _plugin.GetPluginInstance();
            // Skipped entirely when precision and width already match, which leaves _firstRun and
            // _savedState untouched.
            if (_hasInstance && instance != null && (instance.GetProcessPrecision() != Mode || instance.GetEditorWidth() != Amount))
            {
                // Read before the swap, so it holds the programs as they were under the settings
                // being replaced.
                var programs = instance.GetBankData();
                Mode = SwapValue(instance.GetProcessPrecision(), Mode, instance.SetProcessPrecision);
                Amount = SwapValue(instance.GetEditorWidth(), Amount, instance.SetEditorWidth);
                // After the first run saves P0, an undo saves the current programs P1 and loads
                // P0, and the next redo loads P1.
                if (!_firstRun)
                {
                    instance.LoadBankData(_savedState);
                }
                _savedState = programs;
                _firstRun = false;
            }
        }

        /// <summary>
        /// These wrappers adapt the plugin's methods to the Action&lt;T&gt; that SwapValue takes.
        /// </summary>
        private void SetColor(BasicColor color)
        {
            _plugin.Color = color;
        }

        private void SetFlushTailSounds(bool value)
        {
            _plugin.SetFlushTailSounds(value);
        }

        private void SetMidiPassthrough(bool value)
        {
            _plugin.SetMidiPassthrough(value);
        }

        private void SetSwitchPresetOnProgramChange(bool value)
        {
            _plugin.SetSwitchPresetOnProgramChange(value);
        }
    }
}
