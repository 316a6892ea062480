/*
 * Edits a plugin's audio ports through an AudioPortsEditor, with this dialog serving as the
 * editor's site. The editor receives a JSON clone of the plugin's ports, so edits reach the plugin
 * only when OK casts the edited list to PluginAudioPort and assigns it. GetAssignableChannels
 * tells the editor which plugin channels, and which channels of the editor's current input ports,
 * each port may map to.
 */
using Cantabile.Racks;
using Cantabile.Ports;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

namespace Cantabile.Dialogs
{
	using static Translation;

	public class PluginPortsDialog : Dialog, AudioPortsEditor.ISite
	{
		Plugin _plugin;
		AudioPortsEditor _editor;

		public PluginPortsDialog(Plugin plugin)
		{
			_plugin = plugin;

			_editor = new AudioPortsEditor();

			Resizeable = true;
			Title = string.Format(T("Edit Ports - {0}"), plugin.Name);
			MinimumSize = new Size(540, 300);
			Content = new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(10),
				Spacing = 10,
				InitSubViews = new View[]
				{
					_editor.CreateLayout(this),
					new OKCancelButtons(Orientation.Horizontal),
				},
			};

			_editor.InitLayout(null);
		}

		protected override void OnOK()
		{
			// The cast throws if the editor holds a port of any other type; CreatePort supplies
			// PluginAudioPort instances.
			_plugin.AudioPorts = _editor.GetPorts().Cast<PluginAudioPort>().ToList();
			base.OnOK();
		}

		// ===================== Editor Callback Interface ==========================
		public bool HasInputs => true;

		public bool HasOutputs => true;

		public bool HasAssignments => true;

		public IEnumerable<IAudioPort> GetPorts()
		{
			if (_plugin.AudioPorts==null)
				return Enumerable.Empty<IAudioPort>();
			// The clone keeps editor changes off the plugin until OK, and null ports become an
			// empty sequence.
			return Json.Clone(_plugin.AudioPorts);
		}

		public IAudioPort CreatePort(bool input)
		{
			return new PluginAudioPort(input);
		}

		/// <summary>
		/// The keys name the source. A plugin with two outputs yields pluginOutput\#0 and
		/// pluginOutput\#1, and an input port Main with channel Left yields Main\Left. The iterator
		/// runs lazily, so the input ports it lists are those in the editor at the moment it is
		/// enumerated.
		/// </summary>
		public IEnumerable<AssignableChannel> GetAssignableChannels(bool forInputPort)
		{
			if (forInputPort)
			{
				// For input ports, just plugin inputs...
				for (int i = 0; i < _plugin.PluginHost.InputChannelCount; i++)
				{
					yield return new AssignableChannel(string.Format("#{0}", i), _plugin.PluginHost.GetInputChannelName(i));
				}
			}
			else
			{
				// First do plugin's own outputs
				for (int i = 0; i < _plugin.PluginHost.OutputChannelCount; i++)
				{
					yield return new AssignableChannel(string.Format("pluginOutput\\#{0}", i), string.Format(T("Plugin Output - {0}"), _plugin.PluginHost.GetOutputChannelName(i)));
				}

				// Also can pass plugin inputs through to outputs
				for (int i = 0; i < _plugin.PluginHost.InputChannelCount; i++)
				{
					yield return new AssignableChannel(string.Format("pluginInput\\#{0}", i), string.Format(T("Plugin Input - {0}"), _plugin.PluginHost.GetInputChannelName(i)));
				}


				// Also can pass another input port back out to an output port
				foreach (var port in _editor.GetPorts().Where(x => x.IsInput))
				{
					// Don't generate for sidechain etc...
					if (port.Name.Contains('\\'))
						continue;

					// List all channels
					foreach (var ch in port.AllChannels)
					{
						yield return new AssignableChannel(string.Format("{0}\\{1}", port.Name, ch.Name), string.Format(T("{0} - {1}"), port.Name, ch.Name));
					}
				}
			}
		}

		public bool DynamicAssignableChannels
		{
			get
			{
				return true;	// To list current layout of ports
			}
		}

		public bool ShouldCreateAutomaticAssignments
		{
			get
			{
				return false;
			}
		}

		public string ClipboardFormatName
		{
			get
			{
				return "PluginAudioPort";
			}
		}

		public System.Type PortType
		{
			get { return typeof(Cantabile.Racks.PluginAudioPort); }
		}

		public System.Type ChannelType 
		{
			get { return typeof(Cantabile.Racks.PluginAudioPortChannel); }
		}
	}
}
