/*
 * Lets the user edit the environment's audio input and output ports by hosting an AudioPortsEditor
 * and acting as its site. The editor pulls ports through GetPorts, where each environment port
 * passes through Json.Clone. It pulls channel choices from the driver that the AudioEnginePage
 * reports. The environment lists are only rewritten in ApplyChanges. The assignments shown belong
 * to the selected driver's key, which goes to the editor on load and again whenever
 * OnAudioDriverChanged is called. The driver is disposed through the AudioEnginePage when this
 * page unloads.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Topten.GuiKit;
using Cantabile.Tools;
using Cantabile.Ports;
using Cantabile.Core;
using Cantabile.Dialogs;
using Topten.JsonKit;

namespace Cantabile.Options
{
    class AudioPortsPage : OptionsPage, AudioPortsEditor.ISite
    {
        public AudioPortsPage() : base(Translation.T("Audio Ports"))
        {
            _editor = new AudioPortsEditor();
        }

        public bool HasInputs => true;
        public bool HasOutputs => true;
        public bool HasAssignments => true;

        /// <summary>
        /// Inputs come first, then outputs, both typed as EnvironmentAudioPort so the two sequences
        /// can be joined with Concat.
        /// </summary>
        public IEnumerable<IAudioPort> GetPorts()
        {
            return CantabileApp.Instance.Environment.AudioInputPorts
                .Select<EnvironmentAudioInputPort, EnvironmentAudioPort>(x => Json.Clone(x))
                .Concat(CantabileApp.Instance.Environment.AudioOutputPorts
                    .Select<EnvironmentAudioOutputPort, EnvironmentAudioPort>(x => Json.Clone(x))
                    );
        }

        public IAudioPort CreatePort(bool input)
        {
            if (input)
                return new EnvironmentAudioInputPort();
            else
                return new EnvironmentAudioOutputPort();
        }

        /// <summary>
        /// Runs lazily as an iterator, so the driver is fetched only when the caller enumerates.
        /// With no driver the sequence is empty; otherwise each channel gets an id of "#" plus its
        /// index, so a driver with three input channels yields "#0", "#1" and "#2" paired with the
        /// driver's channel names.
        /// </summary>
        public IEnumerable<AssignableChannel> GetAssignableChannels(bool forInputPort)
        {
            var audioDriver = AudioEnginePage.GetAudioDriver();
            if (audioDriver == null)
                yield break;

            var channels = forInputPort ? audioDriver.InputChannels : audioDriver.OutputChannels;

            for (int j = 0; j < channels.Length; j++)
            {
                yield return new AssignableChannel(string.Format("#{0}", j), channels[j].Name);
            }
        }

        public bool DynamicAssignableChannels => false;
        public bool ShouldCreateAutomaticAssignments => true;
        public string ClipboardFormatName => "EnvironmentAudioPort";
        public Type PortType => typeof(EnvironmentAudioPort);
        public Type ChannelType => typeof(EnvironmentAudioPortChannel);

        public override void OnDidLoad()
        {
            base.OnDidLoad();
            // The layout is set up for the selected driver's key, which is null when no driver is
            // selected.
            _editor.InitLayout(DriverKey);
            _editor.ConfigLabel.Gone = false;
            ShowSelectedDriver();
        }

        public override void OnWillUnload()
        {
            // Release the audio engine if we created one
            AudioEnginePage.DisposeDriver();

            // Base
            base.OnWillUnload();
        }

        /// <summary>
        /// Reloads the editor's assignments for the new driver key and refreshes the label to
        /// match.
        /// </summary>
        public void OnAudioDriverChanged()
        {
            _editor.SetConfig(DriverKey);
            ShowSelectedDriver();
        }

        /// <summary>
        /// Single throws unless the dialog holds exactly one AudioEnginePage.
        /// </summary>
        AudioEnginePage AudioEnginePage => OptionsDialog.Pages.OfType<AudioEnginePage>().Single();

        /// <summary>
        /// Can be called while the page is not on screen; loading it first gives the editor its
        /// layout before the default assignment is worked out.
        /// </summary>
        public void CreateDefaultAssignments()
        {
            // Ensure this page is loaded
            OptionsDialog.EnsurePageLoaded(this);

            // Recalculate
            _editor.CreateDefaultAssignment();
        }

        void ShowSelectedDriver()
        {
            if (_editor.ConfigLabel != null)
            {
                var spec = AudioEnginePage.SelectedAudioDriver;
                // Adds a failure note when the AudioEnginePage reports a failed driver spec, so
                // the user still sees which driver the assignments belong to even when it did not
                // load.
                if (spec != null)
                    _editor.ConfigLabel.Text = string.Format(Translation.T("Showing assignments for {0}{1}"), 
                        spec.DisplayName, 
                        AudioEnginePage.FailedAudioDriverSpec != null ? Translation.T(" (Failed to load)") : "");
                else
                    _editor.ConfigLabel.Text = Translation.T("NO AUDIO DRIVER SELECTED");
            }
        }

        string DriverKey => AudioEnginePage.SelectedAudioDriver?.Key;

        public override View CreateLayout()
        {
            var panel = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                Spacing = 5,

                InitSubViews =
                {
                    new OutsetTitleLabel(Translation.T("Audio Ports")),

                    _editor.CreateLayout(this),

                    new WizardTipLabel(Translation.T("Here you can create audio ports that will available to your songs\nand map them to the physical channels of your sound card.\n\n(Tip: you can quickly create simple assignments by right clicking in the list above)")) { Gone = !OptionsDialog.WizardMode },
                }
            };
            return panel;
        }

        public override void ApplyChanges()
        {
            // Ports are split back into the two environment lists by their concrete type. Both
            // lists are cleared first so deleted ports disappear, and listeners are notified only
            // after both lists are rebuilt.
            var ports = _editor.GetPorts();

            CantabileApp.Instance.Environment.AudioInputPorts.Clear();
            CantabileApp.Instance.Environment.AudioInputPorts.AddRange(ports.OfType<EnvironmentAudioInputPort>());

            CantabileApp.Instance.Environment.AudioOutputPorts.Clear();
            CantabileApp.Instance.Environment.AudioOutputPorts.AddRange(ports.OfType<EnvironmentAudioOutputPort>());

            CantabileApp.Instance.FirePortsChanged();
        }

        const float ColumnWidth = 140;
        /// <summary>
        /// Works out to 140 * 2 + 5 = 285.
        /// </summary>
        const float DoubleColumnWidth = ColumnWidth * 2 + 5;

        AudioPortsEditor _editor;
    }
}
