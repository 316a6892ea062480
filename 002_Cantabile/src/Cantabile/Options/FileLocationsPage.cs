/*
 * Edits the application's folder and file locations: songs, racks, set lists, templates, resources
 * and the background rack. Each text field is filled from CantabileApp.Instance when the layout is
 * built, so OnDidLoad has nothing to do. ApplyChanges writes every field back, including those
 * hidden by Gone when the edition lacks a feature; a hidden field still holds its original value,
 * so that value is written back unchanged. Saving the current background rack elsewhere takes
 * effect immediately instead of waiting for ApplyChanges.
 */
using System.IO;
using Topten.GuiKit;
using Topten.GuiKit.Controls;
using Topten.GuiKit.Gtk;

namespace Cantabile.Options
{
	class FileLocationsPage : OptionsPage
	{
		TextField _songsFolder;
		TextField _racksFolder;
		TextField _setListsFolder;
		TextField _templatesFolder;
		TextField _backgroundRackFile;
		TextField _resourceFolder;

		public FileLocationsPage() : base(T("File Locations"))
		{
		}

		/// <summary>
		/// Intentionally empty: the text fields already receive their values in the CreateLayout
		/// initialisers.
		/// </summary>
		public override void OnDidLoad()
		{
		}

		public override void ApplyChanges()
		{
			CantabileApp.Instance.TemplatesFolder = _templatesFolder.Text;
			CantabileApp.Instance.SetListsFolder = _setListsFolder.Text;
			CantabileApp.Instance.RacksFolder = _racksFolder.Text;
			CantabileApp.Instance.SongsFolder = _songsFolder.Text;
			CantabileApp.Instance.BackgroundRackFile = _backgroundRackFile.Text;
			// Compared before the assignment below, so it sees the old folder; any change to the
			// resource folder flags a restart. An unchanged folder sets the flag to false.
			MainWindow.Instance.RestartNeeded = CantabileApp.Instance.ResourceFolder != _resourceFolder.Text;
			CantabileApp.Instance.ResourceFolder = _resourceFolder.Text;
		}

		public override View CreateLayout()
		{
			return new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(20, -5, 10, 10),
				InitSubViews = new View[]
				{
					new OutsetTitleLabel(T("File Locations")),

					// Song Files
					new Label(T("S&ong Files:")),
					_songsFolder = new TextField()
					{
						Width = -1,
						MarginTop = 5,
						Text = CantabileApp.Instance.SongsFolder,
					},
					new LinearLayout(Orientation.Horizontal)
					{
						Width = -2,
						Height = -2,
						Spacing = 5,
						GravityOverride = Gravity.Right,
						MarginTop = 5,
						InitSubViews = new View[]
						{
							new Button(T("Browse"))
							{
								// Opens the folder picker at the current text. The field is only
								// replaced when the user confirms; cancelling leaves it as it was.
								Click = () =>
								{
									// The same pattern repeats for each folder field below, each
									// bound to its own text field.
									var dlg = new FolderDialog()
									{
										Folder = _songsFolder.Text,
										Title = T("Please select your songs folder:"),
									};
									if (dlg.Prompt())
									{
										_songsFolder.Text = dlg.Folder;
										_songsFolder.TakeFocus(true);
									}
								}
							}
						}
					},

					// Rack Files
					new Label(T("&Rack Files:")) { Gone = !Edition.Has(Feature.UnlimitedRacks) },
					_racksFolder = new TextField()
					{
						Gone = !Edition.Has(Feature.UnlimitedRacks),
						Width = -1,
						MarginTop = 5,
						Text = CantabileApp.Instance.RacksFolder,
					},
					new LinearLayout(Orientation.Horizontal)
					{
						Gone = !Edition.Has(Feature.UnlimitedRacks),
						Width = -2,
						Height = -2,
						Spacing = 5,
						GravityOverride = Gravity.Right,
						MarginTop = 5,
						InitSubViews = new View[]
						{
							new Button(T("Browse"))
							{
								Click = () =>
								{
									var dlg = new FolderDialog()
									{
										Folder = _racksFolder.Text,
										Title = T("Please select your racks folder:"),
									};
									if (dlg.Prompt())
									{
										_racksFolder.Text = dlg.Folder;
										_racksFolder.TakeFocus(true);
									}
								}
							}
						}
					},

					// Setlist Files
					new Label(T("Se&t List Files:")) { Gone = !Edition.Has(Feature.CantabilePro) },
					_setListsFolder = new TextField()
					{
						Gone = !Edition.Has(Feature.CantabilePro),
						Width = -1,
						MarginTop = 5,
						Text = CantabileApp.Instance.SetListsFolder,
					},
					new LinearLayout(Orientation.Horizontal)
					{
						Gone = !Edition.Has(Feature.CantabilePro),
						Width = -2,
						Height = -2,
						Spacing = 5,
						GravityOverride = Gravity.Right,
						MarginTop = 5,
						InitSubViews = new View[]
						{
							new Button(T("Browse"))
							{
								Click = () =>
								{
									var dlg = new FolderDialog()
									{
										Folder = _setListsFolder.Text,
										Title = T("Please select your set lists folder:"),
									};
									if (dlg.Prompt())
									{
										_setListsFolder.Text = dlg.Folder;
										_setListsFolder.TakeFocus(true);
									}
								}
							}
						}
					},

					// Template Files
					new Label(T("Template Files:")),
					_templatesFolder = new TextField()
					{
						Width = -1,
						MarginTop = 5,
						Text = CantabileApp.Instance.TemplatesFolder,
					},

					new LinearLayout(Orientation.Horizontal)
					{
						Width = -2,
						Height = -2,
						Spacing = 5,
						GravityOverride = Gravity.Right,
						MarginTop = 5,
						InitSubViews = new View[]
						{
							new Button(T("Browse"))
							{
								Click = () =>
								{
									var dlg = new FolderDialog()
									{
										Folder = _templatesFolder.Text,
										Title = T("Please select your set templates folder:"),
									};
									if (dlg.Prompt())
									{
										_templatesFolder.Text = dlg.Folder;
										_templatesFolder.TakeFocus(true);
									}
								}
							}
						}
					},

					// Resource Folder
					new Label(T("&Resource Folder: (eg: control curves, themes. Requires restart)")),
					_resourceFolder = new TextField()
					{
						Width = -1,
						MarginTop = 5,
						Text = CantabileApp.Instance.ResourceFolder,
					},

					new LinearLayout(Orientation.Horizontal)
					{
						Width = -2,
						Height = -2,
						Spacing = 5,
						GravityOverride = Gravity.Right,
						MarginTop = 5,
						InitSubViews = new View[]
						{
							new Button(T("Browse"))
							{
								Click = () =>
								{
									var dlg = new FolderDialog()
									{
										Folder = _resourceFolder.Text,
										Title = T("Please select your resource folder:"),
									};
									if (dlg.Prompt())
									{
										_resourceFolder.Text = dlg.Folder;
										_resourceFolder.TakeFocus(true);
									}
								}
							}
						}
					},

					// Background Rack File
					new Label(T("Back&ground Rack File:")) { Gone = !Edition.Has(Feature.BackgroundRacks) },
					_backgroundRackFile = new TextField()
					{
						Gone = !Edition.Has(Feature.BackgroundRacks),
						Width = -1,
						MarginTop = 5,
						Text = CantabileApp.Instance.BackgroundRackFile,
					},

					new LinearLayout(Orientation.Horizontal)
					{
						Gone = !Edition.Has(Feature.BackgroundRacks),
						Width = -2,
						Height = -2,
						Spacing = 5,
						GravityOverride = Gravity.Right,
						MarginTop = 5,
						InitSubViews = new View[]
						{
							new Button(T("Sa&ve Current Background Rack As..."))
							{
								Click = MoveBackgroundRack
							},
							new Button(T("Browse"))
							{
								Click = () =>
								{
									// Show open file dialog
									var dlg = new FileDialog()
									{
										LoadFileTypes = new string[] 
										{ 
											T("Rack Files"), "*.cantabileRack" 
										}
									};

									// Try to set directory
									try
									{
										// An invalid path in the field can make GetDirectoryName
										// throw. Swallowing that exception lets the dialog open at
										// its default directory instead.
										dlg.Directory = Path.GetDirectoryName(_backgroundRackFile.Text);
									}
									catch
									{
									}

									// Cancelling leaves the field unchanged.
									if (!dlg.PromptOpen())
										return;

									// Set filename
									_backgroundRackFile.Text = dlg.FileName;
								}
							}
						}
					},
				},
			};
		}

		/// <summary>
		/// Saves the loaded background rack to a file the user chooses and makes that file the
		/// background rack file.
		/// </summary>
		void MoveBackgroundRack()
		{
			// Without a loaded rack there is nothing to save, so the user is told and no dialog is
			// shown.
			if (CantabileApp.Instance.BackgroundRack==null)
			{
				MessageBox.Information(T("No background rack loaded"));
				return;
			}

			// The save dialog starts at the current background rack file name.
			var dlg = new FileDialog()
			{
				FileName = CantabileApp.Instance.BackgroundRackFile,
				LoadFileTypes = new string[]
				{
					T("Rack Files"), "*.cantabileRack"
				}
			};

			if (!dlg.PromptSave())
				return;

			// The setting is updated only after Save returns; an exception from Save leaves the
			// old file name in place.
			CantabileApp.Instance.BackgroundRack.Save(dlg.FileName, true);
			CantabileApp.Instance.BackgroundRackFile = dlg.FileName;
            // Keeps the field in step with the new setting, so a later ApplyChanges writes the
            // same name rather than reverting to the old text.
            _backgroundRackFile.Text = dlg.FileName;
		}
	}
}
