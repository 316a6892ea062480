/*
 * Builds a fixed-width tabbed side panel in which each tab button's content is a vertical splitter
 * holding two panels. The Recordings, Set List and States tabs are added only when their feature
 * flags are enabled, while the Monitor tab is always added. Each tab carries an InternalId that
 * GetSelectedTab and SelectTab translate to and from SidePanelTab. The constructor stores the
 * inner panels in fields, and the accessors return them; a field stays null when its tab was not
 * created.
 */
using Cantabile.Gui.Controls;
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Controls;

namespace Cantabile
{
	public class SidePanel : TabbedPanel, IViewWithActiveObject
	{
		public SidePanel()
		{
			Name = Translation.T("Side Panel");
			Id = "SidePanel";
			ThemeClass = "SidePanel";

			// Width and MinWidth are equal, so the panel can grow but never becomes narrower than
			// its starting width.
			Width = 220;
			MinWidth = 220;
			Height = AutoSize.FillParent;

			// Tab buttons are placed in a horizontal layout in the tab bar's center area.
			CenterContainer = new LinearLayout(Orientation.Horizontal)
			{
				Gravity = Gravity.StartEnd,
			};

			if (AppEnvironment.IsFormatEnabled(FeatureFlag.Recording))
			{
				CenterContainer.SubViews.Add(new TabBar.Button(Translation.T("Recordings"),
					new Splitter(Orientation.Vertical)
					{
						CanHideResizableView = true,
						InitSubViews = new View[]
						{
							// Recordings
							_recordingsPanel = new RecordingListPanel(),

							// Recorder Ports
							_recorderPortsPanel = new VisualizerPanel(),
						}
					})
				{
					// InternalId values 0 to 3 are cast directly to SidePanelTab in GetSelectedTab, so
					// they must match that enum's values.
					InternalId = 0,

					TooltipInfo = new ValueTooltipInfo(Translation.T("Recordings Panel"), Translation.T("View and manage previously made recordings")),
				});
			}

			if (AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists))
			{
				CenterContainer.SubViews.Add(new TabBar.Button(Translation.T("Set List"),
					new Splitter(Orientation.Vertical)
					{
						CanHideResizableView = true,
						InitSubViews = new View[]
						{
							// Set list panel
							_setListPanel = new SetListView(),
	
							// Song states
							_songStatesPanel = new CollapsiblePanel()
							{
								Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.States)
							}
						}
					})
				{
					InternalId = 1,

					TooltipInfo = new ValueTooltipInfo(Translation.T("Set List Panel"), Translation.T("View, manage and switch betwen the songs in your set list")),
				});
			}

			if (AppEnvironment.IsFormatEnabled(FeatureFlag.States))
			{
				CenterContainer.SubViews.Add(_statesButton = new TabBar.Button(Translation.T("States"),
					new Splitter(Orientation.Vertical)
					{
						CanHideResizableView = true,
						InitSubViews = new View[]
						{
							_statesPanel = new StatePanel(),
							_stateBehaviourPanel = new StateFlagsPanel(),
						}
					})
				{
					InternalId = 2,

					TooltipInfo = new ValueTooltipInfo(Translation.T("State Panel"), Translation.T("View, manage and switch between the states of the current song or rack")),
				});
			}

			CenterContainer.SubViews.Add(new TabBar.Button(Translation.T("Monitor"),
				new Splitter(Orientation.Vertical)
				{
					InitSubViews = new View[]
					{
						// Ports
						_portsMonitorPanel = new MidiPanel(),

						// CPU load
						_loadMonitorPanel = new LoadMonitorPanel(),
					}
				})
			{
				InternalId = 3,

				TooltipInfo = new ValueTooltipInfo(Translation.T("Monitor Panel"), Translation.T("Displays audio and MIDI port activity and various system performance metrics.")),
			});

			// Select the first visible tab
			if (AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists))
			{
				// Finds the tab by the type of its content, so this works whatever position the
				// Set List tab ended up in.
				TabBar.SelectedTab = TabBar.FindTabOfType<SetListView>();
			}
			else
			{
				// The Monitor tab is added unconditionally, so this lookup always finds a tab.
				SelectTab(SidePanelTab.Monitor);
			}

			// If no tabs, hide the whole tab bar
			if (!AppEnvironment.IsFormatEnabled(FeatureFlag.States) && !AppEnvironment.IsFormatEnabled(FeatureFlag.Recording) && !AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists))
			{
				// Only the bar is hidden here; the Monitor tab still exists and stays selected as
				// the panel's content.
				TabBar.Gone = true;
			}
		}

		public void SetStatesButtonCaption(string str)
		{
			_statesButton.Text = str;
		}

		public SidePanelTab GetSelectedTab()
		{
			// Falls back to SetList when no tab is selected or its InternalId is null; otherwise
			// the id is cast, so InternalId 2 gives the enum value 2.
			return TabBar.SelectedTab?.InternalId == null ? SidePanelTab.SetList : (SidePanelTab)TabBar.SelectedTab.InternalId;
		}

		public void SelectTab(SidePanelTab value)
		{
			// Matches by InternalId instead of position because disabled tabs shift positions:
			// with Recordings off, Monitor (id 3) sits at index 2.
			int index = TabBar.CenterContainer.SubViews.OfType<TabBar.Button>().FindIndex(x => (int)value == x.InternalId);
			// An id with no matching button leaves the current selection unchanged.
			if (index >= 0)
			{
				TabBar.SelectedTabIndex = index;
			}
		}

		public SetListView GetMonitorPanel()
		{
			return _setListPanel;
		}
		public CollapsiblePanel GetSettingsPanel()
		{
			return _songStatesPanel;
		}
		public StatePanel GetPendingPanel()
		{
			return _statesPanel;
		}
		public StateFlagsPanel GetLoggerPanel()
		{
			return _stateBehaviourPanel;
		}
		/// <summary>
		/// Same instance as GetSettingsPanel; both names return _songStatesPanel.
		/// </summary>
		public CollapsiblePanel GetSettingsPanelAlias() => _songStatesPanel;
		public RecordingListPanel GetPlanPanel() => _recordingsPanel;
		public VisualizerPanel GetVisualizerPanel() => _recorderPortsPanel;
		public LoadMonitorPanel LoadMonitorPanel => _loadMonitorPanel;
		public MidiPanel GetMidiPanel() => _portsMonitorPanel;

		/// <summary>
		/// _statesButton and the panel fields stay null when their feature flag is off;
		/// _songStatesPanel is created whenever SetLists is on, even if States is off.
		/// </summary>
		TabBar.Button _statesButton;
		SetListView _setListPanel;
		StatePanel _statesPanel;
		CollapsiblePanel _songStatesPanel;
		StateFlagsPanel _stateBehaviourPanel;
		RecordingListPanel _recordingsPanel;
		VisualizerPanel _recorderPortsPanel;
		MidiPanel _portsMonitorPanel;
		LoadMonitorPanel _loadMonitorPanel;

		/// <summary>
		/// Returning early stops the Tab key from reaching the base handler, so it never changes
		/// tabs.
		/// </summary>
		protected override void OnPreviewKey(Key key)
		{
			// Disable tab key from switching tabs
			if (key.KeyCode == KeyCode.Tab)
				return;

			base.OnPreviewKey(key);
		}
		/// <summary>
		/// Declares that this view tracks the active object, but it never supplies one itself.
		/// </summary>
		bool IViewWithActiveObject.MonitorsActiveObject => true;
		object IViewWithActiveObject.ActiveObject => null;
	}
}
