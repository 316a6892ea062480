/*
 * Builds the application's main menu bar as a tree of `Menu`, `MenuItem` and `MenuSeparator`
 * objects, with labels passed through `Translation.T` and most items tied to a command string.
 * Several submenus are filled each time they open rather than at build time: the recent songs and
 * set lists, the MIDI monitor list and the external tools. After the tree is built, `Create`
 * prunes it in a fixed order: `CommandAuth.FilterMenu` runs first, then the edition check removes
 * the recent set-list submenu, and separators are tidied last. The Help menu comes from two
 * iterator methods whose output depends on `Edition.Settings`.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile
{
	/// <summary>
	/// Holds no fields, so each call to `Create` builds a new, independent menu tree.
	/// </summary>
	static class MainMenu
	{
		/// <summary>
		/// Builds the whole tree in one object initializer, prunes it, and returns the root. The
		/// caller owns the result, and a second call gives a separate tree.
		/// </summary>
		public static Menu Create()
		{
			// Captured by the Tools menu's `MenuOpening` lambda and assigned inside the Tools
			// initializer to the separator just above Options. The lambda reads the captured
			// variable when the menu opens, by which time it holds that separator. If the
			// assignment is moved or dropped, external tools are inserted relative to whatever
			// value the variable then has.
			MenuBase _toolInsertPos = null;
			// Assigned inside the File menu initializer so the recent set-list submenu can be
			// found again after the tree is built. The assignment always runs as part of the
			// initializer, so the later edition check can use this variable without a null test.
			Menu recentSetListsMenu;
			// The root `Menu` has a null title and holds the top-level menus in array order: File,
			// Edit, View, Insert, State, Control, Tools, Help. In View, the MIDI Monitor
			// `ListMenu` gets its items from `MainWindow.Instance.GetSelection()` and passes the
			// chosen item to `ApplicationView.ShowForSource`. In Tools, each opening calls
			// `ToolMenuEntry.InsertIntoMenu` with the tools whose `ShowInToolsMenu` is true and
			// the saved insert position.
			var menu = new Menu(null)
			{
				InitItems = new MenuBase[]
				{
					new Menu(Translation.T("&File"))
					{
						// Both recent-file submenus build their items in `MenuOpening`, so their
						// lists reflect `MainWindow.Instance` at the moment they open. Both pass
						// each chosen filename to `OpenFile(filename, null)`. The recent songs
						// submenu sets `KeepEvenIfEmpty` to true. The recent set lists submenu
						// keeps itself only when `Edition.Has(Feature.SetLists)` is true.
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("&New Song"), "file.newSong"),
							new MenuItem(Translation.T("&Open Song...") ,"file.open"),
							new Menu(Translation.T("Open &Recent Song"))
							{
								MenuOpening = (m)=>MenuExtensions.AddRecentFileItems(MainWindow.Instance.GetRecentSongs(), (Menu)m, null, (filename) => MainWindow.Instance.OpenFile(filename, null)),
								KeepEvenIfEmpty = true,
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("New Set List"), "file.newSetList"),
							new MenuItem(Translation.T("Open Set List..."), "file.openSetList"),
							recentSetListsMenu = new Menu(Translation.T("Open &Recent Set List"))
							{
								MenuOpening = (m)=>MenuExtensions.AddRecentFileItems(MainWindow.Instance.GetRecentSetLists(), (Menu)m, null, (filename) => MainWindow.Instance.OpenFile(filename, null)),
								KeepEvenIfEmpty = Edition.Has(Feature.SetLists),
							},
							new Menu(Translation.T("Se&t List"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("&Pre-load"), "tools.preloadSetList"),
									new MenuSeparator(),

									new MenuItem(Translation.T("Add C&urrent Song"), "file.addCurrentSongToSetList"),
									new MenuItem(Translation.T("Add Son&gs..."), "file.addSongsToSetList"),
									new MenuItem(Translation.T("Add &Break..."), "file.addBreakToSetList"),
									new MenuItem(Translation.T("Add Songs from Another Set &List..."), "file.importSongsFromSetList"),
									new MenuSeparator(),
									new MenuItem(Translation.T("&Verify"), "tools.verifySetList"),
									new MenuItem(Translation.T("Pr&intable Set List"), "tools.printableSetList"),
								},
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("Re&vert...") ,"file.revert"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Save"),"file.save"),
							new MenuItem(Translation.T("Save &As..."),"file.saveAs"),
							new MenuItem(Translation.T("Save &Copy As..."),"file.saveCopyAs"),
							new MenuItem(Translation.T("Save As Template..."),"file.saveAsTemplate"),
							new MenuItem(Translation.T("Save A&ll"),"file.saveAll"),
							new MenuSeparator(),
							new MenuItem(Translation.T("O&ptions..."),"file.options"),
							new MenuSeparator(),
							new MenuItem(Translation.T("E&xit"),"file.exit"),
						},
					},
					new Menu(Translation.T("&Edit"))
					{
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("&Find..."), "edit.globalFind"),
							new MenuItem(Translation.T("Find Song"), "edit.find"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Can't &Undo"), "edit.undo"),
							new MenuItem(Translation.T("Can't &Redo"), "edit.redo"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Cu&t"), "edit.cut"),
							new MenuItem(Translation.T("&Copy"), "edit.copy"),
							new MenuItem(Translation.T("&Paste"), "edit.paste"),
							new MenuItem(Translation.T("&Delete"), "edit.delete"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Renam&e..."), "edit.rename"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Mo&ve Up"), "edit.moveUp"),
							new MenuItem(Translation.T("Move Do&wn"), "edit.moveDown"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Increment"), "edit.incrementFine"),
							new MenuItem(Translation.T("Decrement"), "edit.decrementFine"),
							new MenuSeparator(),
							new Menu(Translation.T("All Rac&ks"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("Set Reset"), "state.allRacksSetReset"),
									new MenuItem(Translation.T("Clear Reset"), "state.allRacksClearReset"),
								},
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("Ed&itor..."), "edit.showEditor"),
							new MenuItem(Translation.T("Plu&gin Parameters..."), "edit.parameters"),
							new MenuItem(Translation.T("&Audio Ports..."), "edit.audioPorts"),
							new MenuItem(Translation.T("MIDI P&orts..."), "edit.midiPorts"),
							new Menu(Translation.T("Trim &Unused Audio Ports"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("From Selected Plugin"), "edit.trimPluginOfUnusedPorts"),
									new MenuItem(Translation.T("From All Plugins in this Song/Rack..."), "edit.trimRackOfUnusedPluginPorts"),
								},
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("&MIDI Filters..."), "edit.midiFilters"),
							new MenuItem(Translation.T("MIDI Route Settings..."), "edit.midiRouteSettings"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Auto Arra&nge Routing Diagram"), "diagram|edit.autoArrange"),
						},
					},
					new Menu(Translation.T("&View"))
					{
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("&Live Mode"), "view.toggleLiveMode"),
							new MenuItem(Translation.T("Pointer Lock"), "view.togglePointerLock"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Routing Table"), "view.routingViewTable"),
							new MenuItem(Translation.T("Routing &Diagram"), "view.routingViewWiring"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Full Screen Mode"), "view.fullScreen"),
							new MenuItem(Translation.T("Men&u Bar"), "view.toggleMenuBar"),
							new MenuItem(Translation.T("Tab &Bar"), "view.toggleTabBar"),
							new MenuItem(Translation.T("Toolb&ar"), "view.toggleToolbar"),
							new MenuItem(Translation.T("&Controller Bar"), "view.toggleControllerBar"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Metronome"), "view.metronome"),
							new MenuItem(Translation.T("&Ticker Bar"), "view.tickerBar"),
							new MenuItem(Translation.T("Tim&eline"), "view.timeline"),
							new MenuItem(Translation.T("Onscreen &Keyboard"), "view.onscreenKeyboard"),
							new MenuSeparator(),
							new Menu(Translation.T("&Side Panel"))
							{
								InitItems = new MenuItem[]
								{
									new MenuItem(Translation.T("Set &List"), "view.setList"),
									new MenuItem(Translation.T("Son&g Parts"), "view.songParts"),
									new MenuItem(Translation.T("S&tates"), "view.states"),
									new MenuItem(Translation.T("States &Behavior"), "view.stateBehaviours"),
									new MenuItem(Translation.T("&Recordings"), "view.recordings"),
									new MenuItem(Translation.T("Recorder &Ports"), "view.recorderPorts"),
									new MenuItem(Translation.T("M&onitor"), "view.monitorPanel"),
								},
							},
							new Menu(Translation.T("Main &Panel"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("Set List &Grid"), "view.toggleSetListGrid"),
									new MenuSeparator(),
									new MenuItem(Translation.T("Sho&w Notes"), "view.showNotes"),
									new MenuItem(Translation.T("Rout&ing"), "view.Main"),
									new MenuItem(Translation.T("Bin&dings"), "view.Bindings"),
								},
							},
							new Menu(Translation.T("&Zoom"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("&100%"), "view.zoom100Percent"),
									new MenuSeparator(),
									new MenuItem(Translation.T("&In"), "view.zoomIn"),
									new MenuItem(Translation.T("&Out"), "view.zoomOut"),
								},
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("&Quick Controller\t0-9"), "view.quickController"),
							new MenuItem(Translation.T("Back&ground Rack"), "view.backgroundRack"),
							new MenuSeparator(),
							new MenuItem(Translation.T("P&rofiler"), "view.profiler"),
							new ListMenu<ISearchable>(
								Translation.T("MIDI Mo&nitor"),
								Translation.T("No suitable object selected"), null)
							{
								ArgumentProvider = () => MainWindow.Instance.GetSelection(),
								ItemSelected = (item) => ApplicationView.ShowForSource(item),
								KeepEvenIfEmpty = true,
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("&Hide Active Panel/Bar"), "view.hideActivePanel"),
							new MenuItem(Translation.T("H&ide/Show All Popup Windows"), "view.togglePopups"),
							new MenuItem(Translation.T("Close All Popup &Windows"), "view.closePopups"),
						},
					},
					new Menu(Translation.T("&Insert"))
					{
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("Show &Note..."), "insert.showNote"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Plugin...") , "insert.plugin"),
							new MenuItem(Translation.T("&Embedded Rack"), "insert.embeddedRack"),
							new MenuItem(Translation.T("Embedded Rack (from &file)..."), "insert.embeddedRackFromFile"),
							new MenuItem(Translation.T("New Linked &Rack..."), "insert.newRack"),
							new MenuItem(Translation.T("E&xisting Linked Rack..."), "insert.existingRack"),
							new MenuItem(Translation.T("Media Pla&yer"), "insert.mediaPlayer"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Binding"), "insert.Binding"),
							new MenuItem(Translation.T("&Learn Binding..."), "insert.LearnBinding"),
						},
					},
					new Menu(Translation.T("&State"))
					{
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("&New..."), "state.new"),
							new MenuItem(Translation.T("New Linked &Clone..."), "state.newLinkedClone"),
							new MenuItem(Translation.T("Unl&ink Clone..."), "state.unlinkClone"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Edit..."), "state.edit"),
							new MenuItem(Translation.T("&Update"), "state.update"),
							new MenuItem(Translation.T("&Delete"), "state.delete"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Locked"), "state.locked"),
							new MenuItem(Translation.T("L&ock All"), "state.lockAll"),
							new MenuItem(Translation.T("Unloc&k All"), "state.unlockAll"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Reset"), "state.reset"),
						},
					},
					new Menu(Translation.T("&Control"))
					{
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("Pla&y"), "control.play"),
							new MenuItem(Translation.T("P&ause"), "control.pause"),
							new MenuItem(Translation.T("&Stop"), "control.stop"),
							new MenuItem(Translation.T("Play/St&op"), "control.togglePlayStop"),
							new MenuItem(Translation.T("Play/Pa&use"), "control.togglePlayPause"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Auto Recor&d"), "control.toggleAutoRecord"),
							new MenuItem(Translation.T("&Record"), "control.toggleRecord"),
							new MenuSeparator(),
							new Menu(Translation.T("&First"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("&Song"), "control.firstSong"),
									new MenuItem(Translation.T("&Part in Song"), "control.firstSongPart"),
									new MenuItem(Translation.T("S&tate"), "control.firstState"),
									new MenuItem(Translation.T("Pr&eset"), "control.firstPreset")
								},
							},
							new Menu(Translation.T("&Next"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("&Song"), "control.nextSong"),
									new MenuItem(Translation.T("&Part"), "control.nextSongPart"),
									new MenuItem(Translation.T("Part &or Song"), "control.nextSongOrPart"),
									new MenuItem(Translation.T("S&tate"), "control.nextState"),
									new MenuItem(Translation.T("Pr&eset"), "control.nextPreset")
								},
							},
							new Menu(Translation.T("&Previous"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("&Song"), "control.previousSong"),
									new MenuItem(Translation.T("&Part"), "control.previousSongPart"),
									new MenuItem(Translation.T("Part &or Song"), "control.previousSongOrPart"),
									new MenuItem(Translation.T("S&tate"), "control.previousState"),
									new MenuItem(Translation.T("Pr&eset"), "control.previousPreset")
								},
							},
							new Menu(Translation.T("&Last"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("&Song"), "control.lastSong"),
									new MenuItem(Translation.T("Pa&rt in Song"), "control.lastSongPart"),
									new MenuItem(Translation.T("S&tate"), "control.lastState"),
									new MenuItem(Translation.T("Pr&eset"), "control.lastPreset")
								},
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("Select &Master Transport"), "control.selectMasterTransport"),
							new MenuItem(Translation.T("Global Tra&nspose..."), "edit.setTranspose"),
							new Menu(Translation.T("Countdown Timer"))
							{
								InitItems = new MenuBase[]
								{
									new MenuItem(Translation.T("S&how"), "control.countdown.show"),
									new MenuSeparator(),
									new MenuItem(Translation.T("&Start"), "control.countdown.start"),
									new MenuItem(Translation.T("&Restart"), "control.countdown.restart"),
									new MenuItem(Translation.T("&Pause"), "control.countdown.pause"),
									new MenuItem(Translation.T("S&top"), "control.countdown.stop"),
								},
							},
							new MenuSeparator(),
							new MenuItem(Translation.T("Flash &Tempo"), "control.flashTempo"),
							new MenuItem(Translation.T("Flash Tempo &When Stopped"), "control.flashTempoWhenStopped"),
						},
					},
					new Menu(Translation.T("&Tools"))
					{
						InitItems = new MenuBase[]
						{
							new MenuItem(Translation.T("&Run Audio Engine"), "tools.startStopEngine"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&All Sounds Off"), "tools.allSoundsOff"),
							new MenuItem(Translation.T("Reset A&ll"), "tools.resetAll"),
							new MenuItem(Translation.T("Show E&xternally Held Notes"), "tools.showHeldNotes"),
							new MenuSeparator(),
							new MenuItem(Translation.T("&Capture Keyboard"), "tools.keyboardCapture"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Scan Plugin Folders (&Quick)"), "tools.scanPluginsQuick"),
							new MenuItem(Translation.T("Scan Plugin Folders (&Full)"), "tools.scanPluginsFull"),
							new MenuSeparator(),
							new MenuItem(Translation.T("Open &Settings Folder"), "tools.openSettingsFolder"),
							_toolInsertPos = new MenuSeparator(),
							new MenuItem(Translation.T("&Options..."), "tools.options"),
						},
						MenuOpening = (m) => ToolMenuEntry.InsertIntoMenu((Menu)m, _toolInsertPos, MainWindow.Instance.ExternalTools.Where(x => x.ShowInToolsMenu))
					},
					new Menu(Translation.T("&Help"))
					{
						InitItems = CreateHelpMenu(),
					}
				}
			};

			// Remove features that're not enabled
			CommandAuth.FilterMenu(menu);
			// When the edition lacks set lists, this submenu is removed by direct reference rather
			// than by any command lookup. The Set List submenu and the New/Open Set List items
			// next to it are not touched by this check.
			if (!Edition.Has(Feature.SetLists))
			{
				// Removes the submenu from the `Items` of its `Owner`, the File menu that holds
				// it. This needs the tree to be fully built, which is why it runs here and not
				// inside the initializer.
				recentSetListsMenu.Owner.Items.Remove(recentSetListsMenu);
			}
			// Runs after both pruning passes, so it sees the menu after `CommandAuth.FilterMenu`
			// and the edition check have taken their items out.
			menu.RemoveUnnecessarySeparators();

			// Done
			return menu;
		}

		/// <summary>
		/// An iterator, so the Help entries are created only when the sequence assigned to
		/// `InitItems` is enumerated. The result depends on `Edition.Settings`. When Settings is
		/// null, it yields 13 entries: Tool Tips, Show Tip Panels, a separator, the five online
		/// links, a separator, Change License, User Portal, a separator and About. When Settings
		/// has two help links, it yields 7: Tool Tips, Show Tip Panels, a separator, the custom
		/// links submenu, the Cantabile submenu, a separator and About.
		/// </summary>
		static IEnumerable<MenuBase> CreateHelpMenu()
		{
			// The three tooltip modes sit in their own submenu, each bound to a separate help
			// command.
			yield return new Menu(Translation.T("&Tool Tips"))
			{
				InitItems = new MenuBase[]
					{
						new MenuItem(Translation.T("Description and Value"), "help.tooltipsFull"),
						new MenuItem(Translation.T("Values Only"), "help.tooltipsValues"),
						new MenuItem(Translation.T("None"), "help.tooltipsNone"),
					}
			};

			// Placed directly after the tooltip submenu and followed by a separator, which splits
			// the tip settings from the link section below.
			yield return new MenuItem(Translation.T("Show Tip &Panels"), "help.inAppTips");
			yield return new MenuSeparator();

			// The null check is evaluated first, so `HelpLinks` is only read when Settings exists.
			// Either no settings or an empty link list falls back to the built-in online links,
			// listed directly in Help.
			if (Edition.Settings == null || Edition.Settings.HelpLinks.Length==0)
			{ 
				// Yields the five online links one by one, so they appear flat in the Help menu
				// rather than inside a submenu.
				foreach (var x in OnlineLinks())
					yield return x;
			}
			else
			{
				// Each configured help link becomes one item titled by its `Title`, or "-" when
				// the title is null. `Select` is deferred, so these `MenuItem` objects are made
				// whenever `InitItems` is enumerated. Each lambda captures its own link `x`.
				yield return new Menu(Edition.Settings.HelpLinksTitle)
				{
					InitItems = Edition.Settings.HelpLinks.Select(x => new MenuItem(x.Title ?? "-") 
					{ 
						Clicked = (mi) => 
						{
							// Opens the link's `Target` through `Platform.OpenURL`, passing "-"
							// when the target is null.
							Platform.OpenURL(x.Target ?? "-"); 
						} 
					})
				};

				// When custom links are present, the built-in online links move into this submenu
				// instead of sitting directly in Help, so both sets remain reachable.
				yield return new Menu(Translation.T("Cantabile"))
				{
					InitItems = OnlineLinks()
				};
			}
			// Closes the link section in every branch, so About (and the license items when shown)
			// always sit below a separator.
			yield return new MenuSeparator();


			// Only editions with no `Edition.Settings` get the license and user portal entries.
			// Any settings object, even one with an empty link list, leaves them out.
			if (Edition.Settings == null)
			{
				yield return new MenuItem(Translation.T("Change &License..."), "help.changeLicense");
				yield return new MenuItem(Translation.T("Cantabile &User Portal"), "help.userPortal");
				// Ends the license group so it stays apart from About. This separator is yielded
				// only together with the two items above it.
				yield return new MenuSeparator();
			}
			// Yielded in every case, so About is always the last Help entry.
			yield return new MenuItem(Translation.T("&About..."), "help.about");
		}

		/// <summary>
		/// Yields the same five fixed help commands every time. Each enumeration creates new
		/// `MenuItem` instances, so the flat list and the Cantabile submenu never share item
		/// objects.
		/// </summary>
		static IEnumerable<MenuBase> OnlineLinks()
		{
			yield return new MenuItem(Translation.T("&Guides"), "help.guides");
			yield return new MenuItem(Translation.T("&Videos"), "help.videos");
			yield return new MenuItem(Translation.T("&Support"), "help.support");
			yield return new MenuItem(Translation.T("&Community"), "help.community");
			yield return new MenuItem(Translation.T("&Blog"), "help.blog");
		}
	}
}
