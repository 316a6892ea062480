using Cantabile.Controller;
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

			Width = 220;
			MinWidth = 220;
			Height = -1;

			CenterContainer = new LinearLayout(Orientation.Horizontal)
			{
				Gravity = Gravity.StartEnd,
			};

			if (Edition.Has(Feature.Recordings))
			{
				CenterContainer.SubViews.Add(new TabBar.Button(Translation.T("Recordings"),
					new Splitter(Orientation.Vertical)
					{
						CanHideResizableView = true,
						InitSubViews = new View[]
						{
							// Recordings
							_recordingsPanel = new RecordingsPanel(),

							// Recorder Ports
							_recorderPortsPanel = new RecorderPortsPanel(),
						}
					})
				{
					// InternalId values 0 to 3 are cast directly to SidePanelTab in ActiveTab, so
					// they must match that enum's values.
					InternalId = 0,

					TooltipInfo = new CantabileTooltipInfo(Translation.T("Recordings Panel"), Translation.T("View and manage previously made recordings")),
				});
			}

			if (Edition.Has(Feature.SetList))
			{
				CenterContainer.SubViews.Add(new TabBar.Button(Translation.T("Set List"),
					new Splitter(Orientation.Vertical)
					{
						CanHideResizableView = true,
						InitSubViews = new View[]
						{
							// Set list panel
							_setListPanel = new SetListPanel(),
	
							// Song states
							_songStatesPanel = new SongStatesPanel()
							{
								Gone = !Edition.Has(Feature.States)
							}
						}
					})
				{
					InternalId = 1,

					TooltipInfo = new CantabileTooltipInfo(Translation.T("Set List Panel"), Translation.T("View, manage and switch betwen the songs in your set list")),
				});
			}

			if (Edition.Has(Feature.States))
			{
				CenterContainer.SubViews.Add(_statesButton = new TabBar.Button(Translation.T("States"),
					new Splitter(Orientation.Vertical)
					{
						CanHideResizableView = true,
						InitSubViews = new View[]
						{
							_statesPanel = new StatesPanel(),
							_stateBehaviourPanel = new StateBehaviourPanel(),
						}
					})
				{
					InternalId = 2,

					TooltipInfo = new CantabileTooltipInfo(Translation.T("State Panel"), Translation.T("View, manage and switch between the states of the current song or rack")),
				});
			}

			CenterContainer.SubViews.Add(new TabBar.Button(Translation.T("Monitor"),
				new Splitter(Orientation.Vertical)
				{
					InitSubViews = new View[]
					{
						// Ports
						_portsMonitorPanel = new PortsMonitorPanel(),

						// CPU load
						_loadMonitorPanel = new LoadMonitorPanel(),
					}
				})
			{
				InternalId = 3,

				TooltipInfo = new CantabileTooltipInfo(Translation.T("Monitor Panel"), Translation.T("Displays audio and MIDI port activity and various system performance metrics.")),
			});

			// Select the first visible tab
			if (Edition.Has(Feature.SetList))
			{
				// The Set List tab is selected by finding its panel type, because its position
				// varies with whether Recordings is present.
				TabBar.SelectedTab = TabBar.FindTabOfType<SetListPanel>();
			}
			else
			{
				// The Monitor tab is always added, so this selection always finds a tab.
				ActiveTab = SidePanelTab.Monitor;
			}

			// If no tabs, hide the whole tab bar
			if (!Edition.Has(Feature.States) && !Edition.Has(Feature.Recordings) && !Edition.Has(Feature.SetList))
			{
				// The Monitor tab is then the only tab, so the bar itself has nothing to choose
				// between.
				TabBar.Gone = true;
			}
		}

		public void SetStatesButtonCaption(string str)
		{
			// _statesButton is only assigned when the edition has Feature.States, so this throws a
			// null reference otherwise.
			_statesButton.Text = str;
		}

		public SidePanelTab ActiveTab
		{
			get
			{
				// With no selected tab, or a tab without an InternalId, the getter reports SetList
				// even when the Set List tab isn't present in this edition.
				return TabBar.SelectedTab?.InternalId == null ? SidePanelTab.SetList : (SidePanelTab)TabBar.SelectedTab.InternalId;
			}
			set
			{
				// Tabs are matched by InternalId, not by position, because tabs left out for the
				// edition shift the positions; an id with no tab leaves the selection unchanged.
				int index = TabBar.CenterContainer.SubViews.OfType<TabBar.Button>().IndexWhere(x => (int)value == x.InternalId);
				if (index >= 0)
				{
					TabBar.SelectedTabIndex = index;
				}
			}
		}

		public SetListPanel SetListPanel
		{
			get { return _setListPanel; }
		}
		public SongStatesPanel SongPartsPanel
		{
			get { return _songStatesPanel; }
		}
		public StatesPanel StatesPanel
		{
			get { return _statesPanel; }
		}
		public StateBehaviourPanel StateBehaviourPanel
		{
			get { return _stateBehaviourPanel; }
		}
		/// <summary>
		/// Same instance as SongPartsPanel; both names return _songStatesPanel.
		/// </summary>
		public SongStatesPanel SongStatesPanel => _songStatesPanel;
		public RecordingsPanel RecordingsPanel => _recordingsPanel;
		public RecorderPortsPanel RecorderPortsPanel => _recorderPortsPanel;
		public LoadMonitorPanel LoadMonitorPanel => _loadMonitorPanel;
		public PortsMonitorPanel PortsMonitorPanel => _portsMonitorPanel;

		TabBar.Button _statesButton;
		SetListPanel _setListPanel;
		StatesPanel _statesPanel;
		SongStatesPanel _songStatesPanel;
		StateBehaviourPanel _stateBehaviourPanel;
		RecordingsPanel _recordingsPanel;
		RecorderPortsPanel _recorderPortsPanel;
		PortsMonitorPanel _portsMonitorPanel;
		LoadMonitorPanel _loadMonitorPanel;

		protected override void OnPreviewKey(Key key)
		{
			// Disable tab key from switching tabs
			if (key.KeyCode == KeyCodes.Tab)
				return;

			base.OnPreviewKey(key);
		}
		bool IViewWithActiveObject.MonitorsActiveObject => true;
		/// <summary>
		/// Reports that it monitors the active object while never supplying one itself.
		/// </summary>
		object IViewWithActiveObject.ActiveObject => null;
	}
}
