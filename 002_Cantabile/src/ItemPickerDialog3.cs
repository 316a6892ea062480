/*
 * A non-modal dialog that lists files of the default extension from a folder and adds the selected
 * ones to the current set list. The constructor builds the layout, wires the list's filter and key
 * forwarding, and then loads the folder. When the show-all box is clear, FilterFiles hides files
 * the current rack already holds, and OnOk removes added rows locally rather than reloading.
 * Static fields keep one live instance and carry placement, column widths and sort mode from one
 * instance's OnClose to the next Show. Refresh and processingCommand stop outside refresh requests
 * from reloading the list while this dialog runs a command.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

public sealed class ItemPickerDialog3 : Dialog
{
	/// <summary>
	/// Written by OnClose and read by Show when it builds a new instance, so layout survives
	/// closing and reopening.
	/// </summary>
	public static string SavedPlacement;
	public static Dictionary<int, double> SavedColumnWidths;
	public static FileListBox.SortMode SavedSortMode;
	/// <summary>
	/// Null when no dialog is open; Show reuses a non-null instance instead of creating a second
	/// one.
	/// </summary>
	public static ItemPickerDialog3 CurrentInstance;
	
	/// <summary>
	/// True only around commands this dialog runs, so any RefreshIfOpen call made meanwhile skips
	/// the reload.
	/// </summary>
	bool processingCommand;
	
	/// <summary>
	/// Starts as the host's songs folder and changes only through ResetFolder or BrowseFolder.
	/// </summary>
	string folder;
	
	Label headerLabel;
	
	Button okButton;
	
	Button refreshButton;
	
	FileListBox fileList;
	
	TextField filterField;
	
	CheckBox showAllCheckBox;
	
	public ItemPickerDialog3()
	{
		HasCloseButton = true;
		
		// Initial folder name
		folder = AppHost.GetInstance().GetSongsFolder();
		
		// Configure dialog
		Title = Localizer.Translate(StringDecoder.GetString(1410003492), null);
		Resizeable = true;
		
		// Build content
		Content = new LinearLayout(Orientation.Vertical)
		{
			// Width
			MinWidth = 615,
			
			// Margins
			Padding = new EdgeInsets(10),
			
			// Layout
			Spacing = 5,
			InitSubViews = new View[]
			{
				// Header label
				headerLabel = new Label(string.Format(StringDecoder.GetString(1410052408)))
				{
					Width = AutoSize.FillParent,
				},
				
				// Buttons
				new LinearLayout(Orientation.Horizontal)
				{
					// Layout
					Spacing = 5,
					InitSubViews = new View[]
					{
						// Left column
						new LinearLayout(Orientation.Vertical)
						{
							// Layout
							Spacing = 5,
							InitSubViews = new View[]
							{
								// Filter
								filterField = new TextField
								{
									PlaceholderText = Localizer.Translate(StringDecoder.GetString(1410052416), null),
									TextChanged = OnFilterChanged,
									Width = AutoSize.FillParent,
								},
								
								// Lists
								fileList = new FileListBox
								{
									// Layout
									Width = AutoSize.FillParent,
									Height = AutoSize.FillParent,
									MinHeight = 220,
									MultiSelect = true,
									DoubleClick = OnOk,
									SelectionChanged = UpdateOkButton,
								},
								
								// Check box
								showAllCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1409912403), null))
								{
									Click = OnShowAllClicked,
								}
							}
						},
						
						// Right column
						new LinearLayout(Orientation.Vertical)
						{
							Width = AutoSize.WrapContent,
							
							// Layout
							Spacing = 5,
							InitSubViews = new View[]
							{
								// Ok
								okButton = new Button(Localizer.Translate(StringDecoder.GetString(1410012182), null))
								{
									Width = AutoSize.FillParent,
									Click = OnOk,
									IsDefault = true,
								},
								
								// Cancel
								new Button(Localizer.Translate(StringDecoder.GetString(1409912437), null)){Click = OnCancel},
								
								// Edit
								new Button(Localizer.Translate(StringDecoder.GetString(1410049848), null))
								{
									Width = AutoSize.FillParent,
									Click = OnEdit,
								},
								
								// Refresh
								refreshButton = new Button(Localizer.Translate(StringDecoder.GetString(1409957910), null))
								{
									Width = AutoSize.FillParent,
									MarginTop = 10,
									Click = OnRefresh,
								},
								
								// Help
								new Button(Localizer.Translate(StringDecoder.GetString(1410052484), null))
								{
									Width = AutoSize.FillParent,
									MarginTop = 10,
									Click = OnHelp,
								},
								
								// Select folder
								new Button(Localizer.Translate(StringDecoder.GetString(1410052507), null))
								{
									Width = AutoSize.FillParent,
									HasDropArrow = true,
									PopupMenu = new Menu
									{
										InitItems = new MenuItem[]
										{
											new MenuItem(Localizer.Translate(StringDecoder.GetString(1409912457), null)){Clicked = OnResetFolderClicked},
											new MenuItem(Localizer.Translate(StringDecoder.GetString(1410052542), null)){Clicked = (a) => BrowseFolder()},
										}
									}
								}
							}
						}
					}
				},
			},
		};
		
		// Configure the file list
		fileList.SetSearchPattern(StringDecoder.GetString(1410021846) + AppEnvironment.GetDefaultExtension());
		// The filter must be installed before the first ReloadFiles below, so the initial list
		// already hides songs that are in the rack.
		fileList.SetFilter(FilterFiles);
		
		// Intercept cursor keystrokes in the text editor and send
		// to the list control
		ViewHost host = (Client as ViewHost);
		// Arrow and page keys typed in the filter box are passed to the list and cancelled. The
		// user can then move the selection without leaving the text field, and the text field
		// never sees those keys.
		host.RegisterKeyboardFilter(key =>
		{
			if (key.IsPress && key.TargetView.IsSubviewOf(filterField))
			{
				switch (key.KeyCode)
				{
					case KeyCode.PageUp:
					case KeyCode.PageDown:
					case KeyCode.Up:
					case KeyCode.Down:
						fileList.SendKey(key);
						key.Cancel();
						break;
				}
			}
		}, false, 0);
		
		// Reload files from Folder
		UpdateFolder();
		// UpdateFolder must run first, because it sets the list's folder path that UpdateItems
		// reads.
		ReloadFiles();
		
		// Update ok/refresh buttons
		UpdateRefreshButton();
		UpdateOkButton();
	}
	
	void OnKeyboardFilter(Key a)
	{
		// Inject events into the file list from the editor box
		if (a.IsPress && a.TargetView.IsSubviewOf(filterField))
		{
			switch (a.KeyCode)
			{
				case KeyCode.PageUp:
				case KeyCode.PageDown:
				case KeyCode.Up:
				case KeyCode.Down:
					fileList.SendKey(a);
					a.Cancel();
					break;
			}
		}
	}
	
	/// <summary>
	/// Saves the layout into the static fields and clears CurrentInstance, so the next Show builds
	/// a fresh dialog and restores this state onto it.
	/// </summary>
	public override void OnClose()
	{
		CurrentInstance = null;
		SavedPlacement = Placement;
		SavedColumnWidths = fileList.ColumnWidthsByPosition;
		SavedSortMode = fileList.GetSortMode();
		base.OnClose();
	}
	
	void UpdateFolder()
	{
		headerLabel.Text = string.Format(Localizer.Translate(StringDecoder.GetString(1410052567), null), folder);
		fileList.SetFolderPath(folder);
	}
	
	void ReloadFiles()
	{
		// Reload the file list
		fileList.UpdateItems();
		UpdateOkButton();
	}
	
	/// <summary>
	/// Returns the input unchanged when show-all is checked or there is no rack. Otherwise it
	/// removes any file whose path exactly equals a song file path in the rack. For example, if the
	/// rack holds A.song and the folder lists A.song and B.song, only B.song remains. The
	/// comparison is an exact, case-sensitive string match.
	/// </summary>
	IEnumerable<FileListBox.FileItem> FilterFiles(IEnumerable<FileListBox.FileItem> a)
	{
		// Hide files already in the current playlist
		if (showAllCheckBox.Checked)
			return a;
		
		var b = AppHost.GetInstance().GetCurrentRack();
		if (b == null)
			return a;
		
		HashSet<string> c = new HashSet<string>(b.GetSongs().OfType<SongPerformance>().Select(x => x.GetSongFilePath()));
		return a.Where(x => !c.Contains(x.GetPath()));
	}
	
	/// <summary>
	/// The refresh button state is updated even when the reload is skipped. The reload is also
	/// skipped while show-all is checked, because that list does not depend on the rack.
	/// </summary>
	void Refresh()
	{
		// If not processing a command
		if (!processingCommand && !showAllCheckBox.Checked)
		{
			// Reload files from folder
			ReloadFiles();
		}
		
		// Update refresh button
		UpdateRefreshButton();
	}
	
	/// <summary>
	/// The flag is set during the add, so any refresh triggered by it will not rebuild the list in
	/// the middle of this method.
	/// </summary>
	void OnOk()
	{
		processingCommand = true;
		
		// Add the selected files
		MainWindow2.Instance.GetSidePanelView().GetMonitorPanel().GetSelectionState().AddSongsToSetList(fileList.SelectedItems.Select(a => a.GetPath()));
		
		processingCommand = false;
		
		// Clear the text box?
		if (filterField.Text.Length > 0)
		{
			// With a filter active, the simpler path is to clear it and reload everything. The
			// rack filter then hides the newly added files.
			filterField.Text = string.Empty;
			fileList.SetSearchText(string.Empty);
			ReloadFiles();
			return;
		}
		
		// Update list
		if (!showAllCheckBox.Checked)
		{
			using (fileList.Items.UpdateBatch())
			{
				// Keep track of the index to select after deleting
				int b = -1;
				
				// Remove the files - starting from the end 
				// of the list (as we're deleting)
				foreach (int x in fileList.SelectedIndices.OrderByDescending(a => a))
				{
					fileList.Items.RemoveAt(x);
					b = x;
				}

				// Select index
				fileList.SelectedIndex = b;
			}

			// Update ok button
			UpdateOkButton();
		}
	}
	
	void OnCancel()
	{
		// Cancel
		processingCommand = true;
		MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410041306), null);
		processingCommand = false;
	}
	
	void OnEdit()
	{
		// Edit
		MainWindow2.Instance.GetMainCommandTarget().ExecuteCommand(StringDecoder.GetString(1410041336), null);
	}
	
	void OnRefresh()
	{
		// Refresh
		var b = MainWindow2.Instance.GetSidePanelView().GetMonitorPanel().GetCommandTarget(StringDecoder.GetString(1409994460));
		// The command runs only when its target reports it as Supported, which is the same test
		// UpdateRefreshButton uses to enable the button.
		if (b.GetCommandState(StringDecoder.GetString(1409994460)) == CommandState.Supported)
			b.ExecuteCommand(StringDecoder.GetString(1409994460), null);
	}
	
	void OnHelp()
	{
		// Help
		MainWindow2.Instance.GetSidePanelView().GetMonitorPanel().GetCommandTarget(StringDecoder.GetString(1410041242)).ExecuteCommand(StringDecoder.GetString(1410041242), null);
	}
	
	void ResetFolder()
	{
		// The filter text is cleared before reloading, so the new folder is not shown through the
		// old search.
		folder = AppHost.GetInstance().GetSongsFolder();
		filterField.Text = string.Empty;
		UpdateFolder();
		ReloadFiles();
	}
	
	void BrowseFolder()
	{
		var dlg = new FileDialog()
		{
			Title = Localizer.Translate(StringDecoder.GetString(1409912482), null),
			Folder = folder,
		};
		
		// If the user cancels the prompt, folder, filter and list all stay as they were.
		if (!DialogHelpers.PromptFolderDialog(dlg))
			return;
		
		folder = dlg.Folder;
		filterField.Text = string.Empty;
		UpdateFolder();
		ReloadFiles();
	}
	
	void UpdateOkButton()
	{
		// Called after every change to the selection or the list, because an empty selection would
		// make OnOk add nothing.
		okButton.Enabled = fileList.SelectedCount > 0;
	}
	
	void UpdateRefreshButton()
	{
		var b = MainWindow2.Instance.GetSidePanelView().GetMonitorPanel().GetCommandTarget(StringDecoder.GetString(1409994460));
		refreshButton.Enabled = b.GetCommandState(StringDecoder.GetString(1409994460)) == CommandState.Supported;
	}
	
	// Open the dialog
	public static void Show()
	{
		// Open the dialog
		if (CurrentInstance == null)
		{
			CurrentInstance = new ItemPickerDialog3();

			// Restore placement
			CurrentInstance.Placement = SavedPlacement;
			
			// Restore column widths
			if (SavedColumnWidths != null)
				CurrentInstance.fileList.ColumnWidthsByPosition = SavedColumnWidths;
			
			// Restore column layout and sort order
			CurrentInstance.fileList.ApplySortMode(SavedSortMode);
		}

		CurrentInstance.Owner = MainWindow2.Instance;
		CurrentInstance.Open();
		CurrentInstance.Activate();
	}
	
	/// <summary>
	/// Lets outside code ask for a refresh without holding a reference. It does nothing when no
	/// dialog is open.
	/// </summary>
	public static void RefreshIfOpen()
	{
		if (CurrentInstance != null)
			CurrentInstance.Refresh();
	}
	
	/// <summary>
	/// The search text is pushed to the list before UpdateItems, so the rebuilt items use the new
	/// text.
	/// </summary>
	private void OnFilterChanged()
	{
		// Notify
		fileList.SetSearchText(filterField.Text);

		// Reload files from filter
		fileList.UpdateItems();
	}
	
	private void OnShowAllClicked()
	{
		// FilterFiles reads the check box each time it runs, so rebuilding the list is enough to
		// show or hide songs already in the rack.
		fileList.RefreshFiles();
	}
	
	private void OnResetFolderClicked(MenuItem a)
	{
		// Reset
		ResetFolder();
	}
	
	private void OnBrowseFolderClicked(MenuItem a)
	{
		// Browse
		BrowseFolder();
	}
}
