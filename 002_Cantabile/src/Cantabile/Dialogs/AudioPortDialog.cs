/*
 * Edits an audio port's name, aliases, flags and environment-only options in a vertical form. The
 * constructor builds the form with Gone set on controls the port cannot use: aliases, enabled and
 * default follow the port's Supports flags, and the four gain, monitor and master options appear
 * only for EnvironmentAudioPort. It then loads each shown control from the port. OnOK repeats the
 * same checks when writing back, so hidden controls never change the port.
 */
using Cantabile.Ports;
using System;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class AudioPortDialog : Topten.GuiKit.Dialog
    {
        IAudioPort _port;

        // Controls
        TextField _name;
        TextField _aliases;
        CheckBox _enabled;
        CheckBox _default;
        CheckBox _respondsToMasterGain;
        CheckBox _respondsToSongGain;
        CheckBox _showInMonitor;
        CheckBox _includeInMaster;

        public AudioPortDialog(IAudioPort port)
        {
            _port = port;
            // The direction decides the title, for example "Audio Input Port" or "Audio Output
            // Port".
            bool bInput = port.IsInput;
            Title = string.Format(Translation.T("Audio {0} Port"), bInput ? Translation.T("Input") : Translation.T("Output"));

            Content = new LinearLayout(Orientation.Vertical)
            {
                MinWidth = 320,
                Padding = 10,
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("&Name:")),
                    _name = new TextField() { Width = -1 },

                    new Label(Translation.T("&Aliases: (separate with commas)")){ Gone =  !_port.SupportsAliases },
                    _aliases = new TextField() { Width = -1, Gone = !_port.SupportsAliases },

                    _enabled = new CheckBox(Translation.T("&Enabled")) { Gone =  !_port.SupportsEnabled, MarginTop = -3 },
                    _default = new CheckBox(Translation.T("Defa&ult (automatically connect new plugins to this output)")) { Gone = !port.SupportsDefault, MarginTop = -3 },

                    _respondsToMasterGain = new CheckBox(Translation.T("Responds to Master &Gain")) { Width = -1, Gone = !(port is EnvironmentAudioPort), MarginTop = -3 },
                    _respondsToSongGain = new CheckBox(Translation.T("Res&ponds to Song Gain")) { Width = -1, Gone = !(port is EnvironmentAudioPort), MarginTop = -3 },

                    _showInMonitor = new CheckBox(Translation.T("Show in M&onitor Panel")) { Width = -1, Gone = !(port is EnvironmentAudioPort), MarginTop = -3 },
                    _includeInMaster = new CheckBox(Translation.T("&Include in Master Indicator")) { Width = -1, Gone = !(port is EnvironmentAudioPort), MarginTop = -3 },

                    new OKCancelButtons(),
                },
            };

            // Unsupported options are not read, so their controls keep their default state.
            _name.Text = _port.Name;

            if (port.SupportsEnabled)
                _enabled.Checked = _port.Enabled;

            if (port.SupportsDefault)
                _default.Checked = _port.Default;

            if (port.SupportsAliases)
                _aliases.Text = _port.Aliases;

            // The pattern match both tests the type and gives typed access to the four
            // environment-only properties.
            if (port is EnvironmentAudioPort environmentPort)
            {
                _showInMonitor.Checked = environmentPort.ShowInMonitor;
                _includeInMaster.Checked = environmentPort.IncludeInMasterIndicator;
                _respondsToMasterGain.Checked = environmentPort.RespondsToMasterGain;
                _respondsToSongGain.Checked = environmentPort.RespondsToSongGain;
            }
        }

        protected override void OnOK()
        {
            _name.Validate(!string.IsNullOrWhiteSpace(_name.Text), Translation.T("Please enter a name for the port"));
            // The name is stored trimmed, and whitespace-only names are rejected by the check
            // above.
            _port.Name = _name.Text.Trim();

            if (_port.SupportsEnabled)
                _port.Enabled = _enabled.Checked;

            if (_port.SupportsDefault)
                _port.Default = _default.Checked;

            // Alias text is stored as typed, commas included, and is not split here.
            if (_port.SupportsAliases)
                _port.Aliases = _aliases.Text;

            // These values are written only to environment ports, which matches the controls that
            // were shown.
            if (_port is EnvironmentAudioPort environmentPort)
            {
                environmentPort.ShowInMonitor = _showInMonitor.Checked;
                environmentPort.IncludeInMasterIndicator = _includeInMaster.Checked;
                environmentPort.RespondsToMasterGain = _respondsToMasterGain.Checked;
                environmentPort.RespondsToSongGain = _respondsToSongGain.Checked;
            }

            base.OnOK();
        }
    }
}
