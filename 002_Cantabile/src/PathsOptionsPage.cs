/*
 * Lets the user edit the folders and index files used for resources, the library, and the VST2 and
 * VST3 plugin indexes. CreateLayout builds one labelled text field per setting, each filled from
 * the current options. Their browse buttons change only the field text, and ApplyChanges later
 * writes every field back to the options. Rows for the WPF and WinForms resource paths and for the
 * plugin indexes are hidden when the matching feature flag is off. The plugin index rows also have
 * a button that loads an index file at once and stores its path immediately, without waiting for
 * ApplyChanges.
 */
using System.IO;
using Topten.GuiKit;

sealed class PathsOptionsPage : OptionsPage
{
    /// <summary>
    /// The same translated string is used as the page title passed to the base class and as the
    /// heading at the top of the layout.
    /// </summary>
    public PathsOptionsPage() : base(
        Localizer.Translate(StringDecoder.GetString(1409946120), null))
    {
    }

    /// <summary>
    /// Nothing is done on load, because every field is already filled from the options while
    /// CreateLayout builds it.
    /// </summary>
    public override void OnDidLoad()
    {
    }

    /// <summary>
    /// Reads fields that are assigned only inside CreateLayout, so that method must have run first.
    /// Every field is written back, including those in hidden rows. Those fields still hold the
    /// value read from the options at layout time, so the same value is stored again.
    /// </summary>
    public override void ApplyChanges()
    {
        AppHost.GetOptions().SetDefaultResourcePath(defaultResourcePathField.Text);

        AppHost.GetOptions().SetWinFormsResourcePath(winFormsResourcePathField.Text);
        AppHost.GetOptions().SetWpfResourcePath(wpfResourcePathField.Text);
        AppHost.GetOptions().SetResourceFolder(resourcePathField.Text);

        AppHost.GetOptions().SetVst2IndexPath(vst2IndexPathField.Text);
        AppHost.GetOptions().SetVst3IndexPath(vst3IndexPathField.Text);

        // The library path is compared with the stored value before SetLibraryPath overwrites it,
        // so this comparison must stay ahead of that call. Because != binds tighter than |, the
        // expression is IsReloading() | (stored path differs from field), so a reload that was
        // already requested stays requested. Example: stored path "A", field "B", not reloading:
        // false | true gives true. Field "A" gives false | false, and the flag stays off.
        var mainWindow = MainWindow2.Instance;
        mainWindow.SetReloading(mainWindow.IsReloading() | AppHost.GetOptions().GetLibraryPath() != libraryPathField.Text);
        AppHost.GetOptions().SetLibraryPath(libraryPathField.Text);
    }

    public override View CreateLayout()
    {
        // The top padding is negative, pulling the content up by 5 units. Each setting below
        // follows the same pattern: a label, a text field seeded from the options, and a
        // right-aligned bar of buttons.
        var L = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            InitSubViews = new View[]
            {
                new OffsetLabel(Localizer.Translate(StringDecoder.GetString(1409946120), null)),

                new Label(Localizer.Translate(StringDecoder.GetString(1409946147), null)),
                resourcePathField = new TextField { Width=AutoSize.FillParent, MarginTop = 5, Text = AppHost.GetOptions().GetResourceFolder() },
                new LinearLayout(Orientation.Horizontal)
                {
                    Width = AutoSize.WrapContent, Height = AutoSize.WrapContent, Spacing = 5, GravityOverride = Gravity.Right, MarginTop = 5,
                    InitSubViews = new View[]
                    {
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946160), null))
                        {
                            // Opens a folder picker that starts at whatever the field currently
                            // holds. On confirmation, the chosen folder replaces the field text
                            // and focus moves to the field. The option itself is saved only by
                            // ApplyChanges, through SetResourceFolder.
                            Click = () =>
                            {
                                var dlg = new FileDialog();
                                dlg.Folder = resourcePathField.Text;
                                dlg.Title = Localizer.Translate(StringDecoder.GetString(1409947050), null);
                                if (DialogHelpers.PromptFolderDialog(dlg))
                                {
                                    resourcePathField.Text = dlg.Folder;
                                    resourcePathField.TakeFocus(true);
                                }
                            }
                        }
                    }
                },


                new Label(Localizer.Translate(StringDecoder.GetString(1409946179), null))
                {
                    // This label, the field and the button bar below each carry the same Gone
                    // test, so the whole WPF row disappears as one group when that designer flag
                    // is off.
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.WpfDesigner)
                },
                wpfResourcePathField = new TextField { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.WpfDesigner), Width=-1, MarginTop = 5, Text = AppHost.GetOptions().GetWpfResourcePath() },
                new LinearLayout(Orientation.Horizontal)
                {
                    Width = AutoSize.WrapContent,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    GravityOverride = Gravity.Right,
                    MarginTop = 5,
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.WpfDesigner),
                    InitSubViews = new View[]
                    {
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946160), null))
                        {
                            // Same picker pattern as the resource folder button, but it edits the
                            // WPF resource path field, which ApplyChanges stores with
                            // SetWpfResourcePath.
                            Click = () =>
                            {
                                var dlg = new FileDialog();
                                dlg.Folder = wpfResourcePathField.Text;
                                dlg.Title = Localizer.Translate(StringDecoder.GetString(1409947091), null);
                                if (DialogHelpers.PromptFolderDialog(dlg))
                                {
                                    wpfResourcePathField.Text = dlg.Folder;
                                    wpfResourcePathField.TakeFocus(true);
                                }
                            }
                        }
                    }
                },


                new Label(Localizer.Translate(StringDecoder.GetString(1409946192), null))
                {
                    // The WinForms row is hidden as one group in the same way, keyed on the
                    // WinForms designer flag.
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.WinFormsDesigner)
                },
                winFormsResourcePathField = new TextField { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.WinFormsDesigner), Width=-1, MarginTop = 5, Text = AppHost.GetOptions().GetWinFormsResourcePath() },
                new LinearLayout(Orientation.Horizontal)
                {
                    Width = AutoSize.WrapContent,
                    Height = AutoSize.WrapContent,
                    Spacing = 5,
                    GravityOverride = Gravity.Right,
                    MarginTop = 5,
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.WinFormsDesigner),
                    InitSubViews = new View[]
                    {
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946160), null))
                        {
                            // Folder picker for the WinForms resource path. A cancelled picker
                            // leaves the field text untouched.
                            Click = () =>
                            {
                                var dlg = new FileDialog();
                                dlg.Folder = winFormsResourcePathField.Text;
                                dlg.Title = Localizer.Translate(StringDecoder.GetString(1409947124), null);
                                if (DialogHelpers.PromptFolderDialog(dlg))
                                {
                                    winFormsResourcePathField.Text = dlg.Folder;
                                    winFormsResourcePathField.TakeFocus(true);
                                }
                            }
                        }
                    }
                },


                new Label(Localizer.Translate(StringDecoder.GetString(1409946217), null)),
                defaultResourcePathField = new TextField { Width=AutoSize.FillParent, MarginTop = 5, Text = AppHost.GetOptions().GetDefaultResourcePath() },
                new LinearLayout(Orientation.Horizontal)
                {
                    Width = AutoSize.WrapContent, Height = AutoSize.WrapContent, Spacing = 5, GravityOverride = Gravity.Right, MarginTop = 5,
                    InitSubViews = new View[]
                    {
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946160), null))
                        {
                            // Folder picker for the default resource path, which ApplyChanges
                            // stores with SetDefaultResourcePath.
                            Click = () =>
                            {
                                var dlg = new FileDialog();
                                dlg.Folder = defaultResourcePathField.Text;
                                dlg.Title = Localizer.Translate(StringDecoder.GetString(1409946657), null);
                                if (DialogHelpers.PromptFolderDialog(dlg))
                                {
                                    defaultResourcePathField.Text = dlg.Folder;
                                    defaultResourcePathField.TakeFocus(true);
                                }
                            }
                        }
                    }
                },


                new Label(Localizer.Translate(StringDecoder.GetString(1409946243), null)),
                libraryPathField = new TextField { Width=AutoSize.FillParent, MarginTop = 5, Text = AppHost.GetOptions().GetLibraryPath() },
                new LinearLayout(Orientation.Horizontal)
                {
                    Width = AutoSize.WrapContent, Height = AutoSize.WrapContent, Spacing = 5, GravityOverride = Gravity.Right, MarginTop = 5,
                    InitSubViews = new View[]
                    {
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946160), null))
                        {
                            // Folder picker for the library path. Picking a folder here does not
                            // request a reload by itself. The reload is flagged only when
                            // ApplyChanges finds the field differs from the stored path.
                            Click = () =>
                            {
                                var dlg = new FileDialog();
                                dlg.Folder = libraryPathField.Text;
                                dlg.Title = Localizer.Translate(StringDecoder.GetString(1409946706), null);
                                if (DialogHelpers.PromptFolderDialog(dlg))
                                {
                                    libraryPathField.Text = dlg.Folder;
                                    libraryPathField.TakeFocus(true);
                                }
                            }
                        }
                    }
                },


                new Label(Localizer.Translate(StringDecoder.GetString(1409946308), null))
                {
                    // The VST2 and VST3 index rows are hidden as groups when the plugin index flag
                    // is off.
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PluginIndex)
                },
                vst2IndexPathField = new TextField { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PluginIndex), Width=-1, MarginTop = 5, Text = AppHost.GetOptions().GetVst2IndexPath() },
                 new LinearLayout(Orientation.Horizontal)
                {
                    Width = AutoSize.WrapContent, Height = AutoSize.WrapContent, Spacing = 5, GravityOverride = Gravity.Right, MarginTop = 5,
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PluginIndex),
                    InitSubViews = new View[] {
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946343), null))
                        {
                            // Loads an index file straight away instead of only editing the field.
                            Click = () =>
                            {
                                // With no VST2 index object in the options there is nothing to
                                // load into, so an information message is shown and the handler
                                // stops.
                                if (AppHost.GetOptions().GetVst2Index() == null)
                                {
                                    MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1409946964), null));
                                    return;
                                }
                                var fd = new FileDialog();
                                // The prompt is seeded with the path currently stored in the
                                // options, not with the text in the field, so unsaved edits to the
                                // field are ignored here.
                                fd.FileName = AppHost.GetOptions().GetVst2IndexPath();
                                fd.LoadFileTypes = new string[] { Localizer.Translate(StringDecoder.GetString(1409946996), null), StringDecoder.GetString(1410052440) };
                                if (!DialogHelpers.PromptForFileWithOption(fd))
                                    return;

                                // After the load, the path is stored in the options and copied
                                // into the field at once. When ApplyChanges later writes the field
                                // back, it writes the same path unless the field was edited in
                                // between.
                                AppHost.GetOptions().GetVst2Index().Load(fd.FileName, true);
                                AppHost.GetOptions().SetVst2IndexPath(fd.FileName);
                                vst2IndexPathField.Text = fd.FileName;
                            }
                        },
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946160), null))
                        {
                            // Browse only puts a chosen file name into the field. It neither loads
                            // the index nor changes the options until ApplyChanges runs.
                            Click = () =>
                            {
                                var dlg = new FileDialog();
                                dlg.LoadFileTypes = new string[] { Localizer.Translate(StringDecoder.GetString(1409946996), null), StringDecoder.GetString(1410052440) };
                                // GetDirectoryName can throw on text that is not a well-formed
                                // path. The exception is swallowed, so the dialog still opens with
                                // its directory left unset.
                                try
                                {
                                    dlg.Directory = Path.GetDirectoryName(vst2IndexPathField.Text);
                                }
                                catch
                                {
                                }
                                // Uses PromptForFile rather than the PromptForFileWithOption used
                                // by the load button. A cancel leaves the field unchanged.
                                if (!DialogHelpers.PromptForFile(dlg))
                                    return;

                                vst2IndexPathField.Text = dlg.FileName;
                            }
                        },
                    }
                },


                new Label(Localizer.Translate(StringDecoder.GetString(1409946893), null))
                {
                    // The VST3 row mirrors the VST2 row, using GetVst3Index and the VST3 index
                    // path. It shares the same file type entries as the VST2 row.
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PluginIndex)
                },
                vst3IndexPathField = new TextField { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PluginIndex), Width=-1, MarginTop = 5, Text = AppHost.GetOptions().GetVst3IndexPath() },
                new LinearLayout(Orientation.Horizontal)
                {
                    Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.PluginIndex),
                    Width = AutoSize.WrapContent, Height = AutoSize.WrapContent, Spacing = 5, GravityOverride = Gravity.Right, MarginTop = 5,
                    InitSubViews = new View[] {
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946927), null))
                        {
                            Click = () =>
                            {
                                // Same guard as for VST2: with no VST3 index object, an
                                // information message is shown and nothing is loaded.
                                if (AppHost.GetOptions().GetVst3Index() == null)
                                {
                                    MessageBox.Information(Localizer.Translate(StringDecoder.GetString(1409947019), null));
                                    return;
                                }
                                var fd = new FileDialog();
                                // Seeded from the stored VST3 index path rather than from the
                                // field text.
                                fd.FileName = AppHost.GetOptions().GetVst3IndexPath();
                                fd.LoadFileTypes = new string[] { Localizer.Translate(StringDecoder.GetString(1409946996), null), StringDecoder.GetString(1410052440) };
                                if (!DialogHelpers.PromptForFileWithOption(fd))
                                    return;

                                // Loaded, stored in the options and shown in the field at once, in
                                // the same order as the VST2 load button.
                                AppHost.GetOptions().GetVst3Index().Load(fd.FileName, true);
                                AppHost.GetOptions().SetVst3IndexPath(fd.FileName);
                                vst3IndexPathField.Text = fd.FileName;
                            }
                        },
                        new Button(Localizer.Translate(StringDecoder.GetString(1409946160), null))
                        {
                            Click = () =>
                            {
                                var dlg = new FileDialog();
                                dlg.LoadFileTypes = new string[] { Localizer.Translate(StringDecoder.GetString(1409946996), null), StringDecoder.GetString(1410052440) };
                                try
                                {
                                    // Malformed path text is ignored here as well, leaving the
                                    // dialog's directory unset.
                                    dlg.Directory = Path.GetDirectoryName(vst3IndexPathField.Text);
                                }
                                catch
                                {
                                }
                                if (!DialogHelpers.PromptForFile(dlg))
                                    return;

                                // Only the field changes, and ApplyChanges saves it later with
                                // SetVst3IndexPath.
                                vst3IndexPathField.Text = dlg.FileName;
                            }
                        },
                    }
                },

            }
        };

        // The fields assigned inside this tree keep pointing at the views that are returned, which
        // is what ApplyChanges reads from.
        return L;
    }

    /// <summary>
    /// These fields are assigned only by the initializers in CreateLayout and are null until it has
    /// run.
    /// </summary>
    TextField resourcePathField;
    TextField wpfResourcePathField;
    TextField winFormsResourcePathField;
    TextField defaultResourcePathField;
    TextField vst2IndexPathField;
    TextField vst3IndexPathField;
    TextField libraryPathField;
}
