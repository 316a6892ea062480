/*
 * Edits compatibility flags for a group of plugins at once, with the no-upscaling bit shown as a
 * tri-state checkbox. The constructor merges each plugin's flags into common values plus a mask of
 * bits on which the plugins disagree. OnOK writes back only the bits the user settled and leaves
 * every other bit of each plugin unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using Cantabile.Plugins;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
	using static Translation;

	public class PluginCompatibilityDialog : Dialog
	{
		/// <summary>
		/// When this bit is set, up-scaling is disabled, so the checkbox shows the inverse of the
		/// bit.
		/// </summary>
		const uint NoUpscalingFlag = 1;

		PluginDatabase _db;
		List<PluginInfo> _plugins;
		CheckBox _disableUpscale;

		uint _flags;
		uint _interdeterminateFlags;

		public PluginCompatibilityDialog(PluginDatabase db, List<PluginInfo> plugins)
		{
			_db = db;
			_plugins = plugins;

			// Get state of all available flags
			HashSet<uint> allUniqueFlags = new HashSet<uint>();
			for (int i=0; i<plugins.Count; i++)
			{
				allUniqueFlags.Add(_db.GetFlags(plugins[i]));
			}

			// Calculate what flags are set/unset and which are indeterminate
			for (int i=0; i<31; i++)
			{
				// Bits 0 to 30 are compared, and a bit is indeterminate when the plugins disagree;
				// for example, flags {1, 0} mark bit 0 indeterminate. First needs plugins to hold
				// at least one entry.
				var f = (uint)(1 << i);
				var val = allUniqueFlags.First() & f;
				_flags |= val;
				if (!allUniqueFlags.All(x => (x & f) == val))
				{
					_interdeterminateFlags |= f;
				}
			}

			// Init dialog
			Title = T("Plugin Compatibility");
			Content = new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(10),
				Spacing = 5,
				InitSubViews = new View[]
				{
					_disableUpscale = new CheckBox(T("Enable Plugin GUI Up-scaling"))
					{
						HasIndeterminate = (_interdeterminateFlags & NoUpscalingFlag) != 0,
						Value = (_interdeterminateFlags & NoUpscalingFlag) != 0 ? null : new bool?((_flags & NoUpscalingFlag) == 0),
					},
					new TextView(T("Note: plugin up-scaling also needs to be enabled in Options → General → User-Interface."))
					{
						Gone = SystemMetrics.DpiMode == DpiMode.None,
					},
					new OKCancelButtons(Orientation.Horizontal),
				},
			};
		}

		protected override void OnOK()
		{
			// Build flag values and interdeterminate modify flags
			uint flags = 0;
			uint modifyFlags = 0;
			// A null value means the user left mixed states as they were, so that bit is not
			// modified.
			if (_disableUpscale.Value != null)
			{
				flags |= _disableUpscale.Value == true ? 0 : NoUpscalingFlag;
				modifyFlags |= NoUpscalingFlag;
			}

			// Update plugins
			bool requestRestart = false;
			if (modifyFlags != 0)
			{
				foreach (var p in _plugins)
				{
					// For example, flags 6 with the box unchecked give (6 & ~1) | 1 = 7. The
					// results of SetFlags are OR-ed together to decide whether to show the restart
					// prompt.
					requestRestart |= _db.SetFlags(p, (_db.GetFlags(p) & ~modifyFlags) | flags);
				}
				_db.SetUserDataDirty();
			}

			if (requestRestart)
				MessageBox.Information(T("Please restart Cantabile for these changes to take effect."));

			base.OnOK();
		}
	}
}
