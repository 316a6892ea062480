/*
 * Dialog that edits a MidiPortSettings object. One combo lists the mixer's track indexes and shows
 * their labels. The other starts with a null "off" entry, followed by the rack's MIDI port names.
 * The constructor builds both from the current settings. OnOK copies the two selections back into
 * the same settings object before base.OnOK runs.
 */
using System.Linq;
using Topten.GuiKit;

public sealed class RouteSettingsDialog : Topten.GuiKit.Dialog
{
    MidiPortSettings _settings;
    MediaPlayerRack _rack;
    AudioMixer _mixer;
    ComboBox<int> _comboChannel;
    ComboBox<string> _comboPort;

    public RouteSettingsDialog(MediaPlayerRack rack, AudioMixer mixer, MidiPortSettings settings)
    {
        _settings = settings;
        _rack = rack;
        _mixer = mixer;

        Title = Localizer.Translate("model.audio_send_labels.dialog_title", null);

        Content = new LinearLayout(Orientation.Vertical)
        {
            Spacing = 8,
            Padding = new EdgeInsets(10),
            InitSubViews = new View[]
            {
                new GridLayout()
                {
                    // Two wrap-content columns: labels on the left and combo boxes on the right.
                    Columns = new[]
                    {
                        new GridMetrics()
                        {
                            size = AutoSize.WrapContent,
                        },
                        new GridMetrics()
                        {
                            size = AutoSize.WrapContent,
                        },
                    },
                    ColumnSpacing = 10,
                    RowSpacing = 10,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[]
                    {
                        new Label(Localizer.Translate("main_window.audio_sends_section.field_source", null)),
                        _comboChannel = new ComboBox<int>()
                        {
                            Width = 180,
                            MinWidth = 200,
                            FormatItem = CboSourceFormatItem,
                            LoadItems = Enumerable.Range(0, _mixer.GetTracks().Count),
                            SelectedItem = settings.SourceTrack,
                        },
                        new Label(Localizer.Translate("main_window.audio_sends_section.field_port", null)),
                        _comboPort = new ComboBox<string>()
                        {
                            Width = 180,
                            FormatItem = s => s == null ? Localizer.Translate("main_window.audio_sends_section.port_off", null) : s,
                            LoadItems = Enumerable.Repeat((string)null, 1).Concat(_rack.GetMidiPorts().Select(port => port.GetName())),
                            SelectedItem = settings.PortName,
                        }
                    }
                },

                // Buttons
                new OKCancelButtons(Orientation.Horizontal)
                {
                    MarginTop = 10,
                }
            },
        };

        // Applies only when the saved track index is inside the mixer's range and that track has
        // events, while no port is set. The range checks come first, so GetTracks() is never
        // indexed out of bounds.
        if (_settings.SourceTrack >= 0 && _settings.SourceTrack < _mixer.GetTracks().Count &&
                _mixer.GetTracks()[_settings.SourceTrack].HasEvents() && _settings.PortName == null &&
                _comboPort.Items.Count > 0)
        {
            // Index 0 is the null entry placed first in LoadItems.
            _comboPort.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Writes both selections into the settings object passed to the constructor, so the caller
    /// sees them through that shared object.
    /// </summary>
    protected override void OnOK()
    {
        _settings.SourceTrack = _comboChannel.SelectedItem;
        _settings.PortName = _comboPort.SelectedItem;
        base.OnOK();
    }

    /// <summary>
    /// Shows tracks numbered from 1. Index 0 with label "Bass" formats with 1 and "Bass". An empty
    /// or null label uses the number-only format.
    /// </summary>
    string CboSourceFormatItem(int index)
    {
        var rack = _mixer.GetTracks()[index];
        string s = rack.GetLabel();
        if (string.IsNullOrEmpty(s))
        {
            return string.Format(StringDecoder.GetString(1410022116), index + 1);
        }
        else
        {
            return string.Format(StringDecoder.GetString(1410022097), index + 1, s);
        }
    }
}
