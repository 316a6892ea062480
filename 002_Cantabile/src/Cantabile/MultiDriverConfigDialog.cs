/*
 * Edits a multi-driver audio configuration on a JSON clone, so the original object changes only
 * when OK copies the working copy back into it. The constructor appends an entry for each
 * discovered driver that the config does not yet have, then builds the global delay fields, a
 * checkable driver list and a per-driver settings group. On any selection change or check toggle,
 * the per-driver fields are first stored into the previously selected sub-driver and then reloaded
 * from the new selection. OnOK flushes the last pending selection, reads the global delays and
 * drops unchecked entries. Delays are shown in milliseconds and stored in seconds.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Layouts;
using static Topten.GuiKit.ColumnHeaders;
using Topten.JsonKit;
using Cantabile.Drivers;
using Cantabile.Core;

namespace Cantabile
{
	public class MultiDriverConfigDialog : Dialog
	{
		public MultiDriverConfigDialog(MultiDriverConfig config)
		{
			_originalConfig = config;

			// Take a working copy of the config
			_workingConfig = Json.Clone(config);

			// Build list of all connected drivers
			_availableDrivers = AudioDriverSpec.DiscoverAll();

			// See if any are missing from the current config
			foreach (var di in _availableDrivers)
			{
				// A discovered driver that already matches an entry is skipped, so each one is
				// added at most once; config entries with no discovered driver are kept and listed
				// as disconnected.
				if (_workingConfig.SubDrivers.Any(x => x.DoesMatch(di)))
					continue;

				var sd = new MultiDriverConfig.SubDriver(di);
				_workingConfig.SubDrivers.Add(sd);
			}

			this.Title = string.Format(T("Configure {0}"), config.Name);
			
			this.Content = new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(10),
				Spacing = 10,
				InitSubViews = 
				{
					new GroupBox(T("Additional Delay"))
					{
						Width = -1,
						Height = -2,
						ContentView = new LinearLayout(Orientation.Horizontal)
						{
							Width = -2,
							Spacing = 10,
							Gravity = Gravity.CenterVertical,
							InitSubViews = 
							{
								new LinearLayout(Orientation.Vertical)
								{
									// Delays are stored in seconds and displayed as milliseconds
									// with one decimal, so an InputDelay of 0.0025 shows as "2.5".
									Width = -2,
									Spacing = 3,
									InitSubViews = 
									{
										new Label(T("&Input: ")),
										(_inputDelay = new TextField()
										{
											Width = 80,
											Text = (config.InputDelay * 1000).ToString("N1"),
											SpinnerFunction = TextField.CreateSpinnerFunction(1, 0, 0, 1000, "N1"),
											HasSpinner = true,
										}),
									}
								},
								new LinearLayout(Orientation.Vertical)
								{
									Width = -2,
									Spacing = 3,
									InitSubViews = 
									{
										new Label(T("&Output: ")),
										(_outputDelay = new TextField()
										{
											Width = 80,
											Text = (config.OutputDelay * 1000).ToString("N1"),
											SpinnerFunction = TextField.CreateSpinnerFunction(1, 0, 0, 1000, "N1"),
											HasSpinner = true,
										}),
									}
								},
								new TextView(T("Use these settings to provide additional buffering\nfor improved stability."))
								{
									MarginLeft = 40,
									Gravity = Gravity.CenterVertical | Gravity.Right,
								}
							}
						}
					},

					(_listView = new ListBox<MultiDriverConfig.SubDriver>()
					{
						Width = 600,
						Columns = new Column[]
						{
							new Column(T("Driver"), 400),
							new Column(T("Settings"), 160),
						},
						FormatSubItem = (item, col) =>
						{
							if (col == 0)
							{
								// An entry whose driver matches none of the drivers discovered
								// when the dialog opened is labelled as disconnected.
								if (!_availableDrivers.Any(x => x.DoesMatch(item.Driver)))
								{
									return string.Format(T("Disconnected: {0}"), item.Driver.DisplayName);
								}
								return item.Driver.DisplayName;
							}
							return "<settings todo>";
						},

						GetItemCheck = item => item.Enabled,
						SetItemCheck = (item, value) =>
						{
							item.Enabled = value;
							// Re-running the selection handler stores any pending field values and
							// re-enables or disables the settings group to match the new check
							// state.
							_listView.SelectionChanged();
						},
						LoadItems = _workingConfig.SubDrivers,
						SelectionChanged = () =>
						{
							// Order matters: Apply writes into _selectedSubDriver while it still
							// refers to the previous selection, then Show replaces it; swapping
							// them would copy the old fields onto the new item.
							ApplySubDriverSettings();
							ShowSubDriverSettings();
						}
					}),

					(_subDriverGroup = new GroupBox(T("Settings"))
					{
						Width = -1,
						Height = -2,
						ContentView = new LinearLayout(Orientation.Horizontal)
						{
							Width = -2,
							Spacing = 10,
							Gravity = Gravity.CenterVertical,
							InitSubViews = 
							{
								new LinearLayout(Orientation.Vertical)
								{
									Width = -2,
									Spacing = 3,
									InitSubViews = 
									{
										new Label(T("I&nput: ")),
										(_inputDelaySub = new TextField()
										{
											Width = 80,
											Text = (config.InputDelay * 1000).ToString("N1"),
											SpinnerFunction = TextField.CreateSpinnerFunction(1, 0, 0, 1000, "N1"),
											HasSpinner = true,
										}),
									}
								},
								new LinearLayout(Orientation.Vertical)
								{
									Width = -2,
									Spacing = 3,
									InitSubViews = 
									{
										new Label(T("O&utput: ")),
										(_outputDelaySub = new TextField()
										{
											Width = 80,
											Text = (config.OutputDelay * 1000).ToString("N1"),
											SpinnerFunction = TextField.CreateSpinnerFunction(1, 0, 0, 1000, "N1"),
											HasSpinner = true,
										}),
									}
								},
								new TextView(T("Use these settings to synchronize drivers\nwith different latencies."))
								{
									MarginLeft = 40,
									Gravity = Gravity.CenterVertical | Gravity.Right,
								}
							}
						}
					}),

					new OKCancelButtons(Orientation.Horizontal),

				}
			};

			// ShowSubDriverSettings is called explicitly so the settings group reflects the
			// initial selection, or shows "No selection" when there is no selected item.
			_listView.SelectedIndex = 0;
			ShowSubDriverSettings();
		}

		List<AudioDriverSpec> _availableDrivers;
		ListBox<MultiDriverConfig.SubDriver> _listView;
		TextField _inputDelay;
		TextField _outputDelay;
		TextField _inputDelaySub;
		TextField _outputDelaySub;
		GroupBox _subDriverGroup;

		MultiDriverConfig _originalConfig;
		MultiDriverConfig _workingConfig;
		/// <summary>
		/// Sub-driver whose values are currently shown in the per-driver fields;
		/// ApplySubDriverSettings writes the fields back into it.
		/// </summary>
		MultiDriverConfig.SubDriver _selectedSubDriver;

		protected override void OnOK()
		{
			ApplySubDriverSettings();
			
			// Milliseconds are converted back to seconds, so 12.5 in the field stores 0.0125.
			_workingConfig.InputDelay = _inputDelay.GetValue<double>(T("input delay")) / 1000.0;
			_workingConfig.OutputDelay = _outputDelay.GetValue<double>(T("output delay")) / 1000.0;

			// Unchecked entries are removed only after their pending field values were applied,
			// and only from the working copy.
			_workingConfig.SubDrivers.RemoveAll(x => x.Enabled == false);

			// Copies the working values into the original object, so callers holding the original
			// reference see the changes; Cancel never reaches here and leaves it untouched.
			Json.CloneInto(_originalConfig, _workingConfig);
			base.OnOK();
		}

		void ShowSubDriverSettings()
		{
			_selectedSubDriver = _listView.SelectedItem;
			// Per-driver fields are editable only when an item is selected and that item is
			// checked.
			_subDriverGroup.AllSubViews(false).ForEach(x => x.Enabled = _selectedSubDriver != null && _selectedSubDriver.Enabled);
			if (_selectedSubDriver == null)
			{
				_subDriverGroup.Title = T("No selection");
				return;
			}

			_subDriverGroup.Title = _selectedSubDriver.Driver.DisplayName;
			// These values use default number formatting, unlike the N1 format of the initial
			// text.
			_inputDelaySub.Text = (_selectedSubDriver.InputDelay * 1000).ToString();
			_outputDelaySub.Text = (_selectedSubDriver.OutputDelay * 1000).ToString();
		}

		void ApplySubDriverSettings()
		{
			// With nothing selected yet there is no target for the field values, so nothing is
			// written.
			if (_selectedSubDriver != null)
			{
				_selectedSubDriver.InputDelay = _inputDelaySub.GetValue<double>(T("input delay")) / 1000.0;
				_selectedSubDriver.OutputDelay = _outputDelaySub.GetValue<double>(T("output delay")) / 1000.0;
			}
		}
	}
}
