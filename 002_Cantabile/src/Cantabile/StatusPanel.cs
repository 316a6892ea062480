/*
 * Builds a 50-pixel-high status panel that shows the transport position, load figures, tempo and
 * time signature, a beat indicator and update, blog and promo buttons. It swaps those out for a
 * short-lived status message or for the quick controller text. Events from the update service, the
 * quick controller, the environment's status text and file saves all lead to
 * UpdateElementVisibility, which picks the visible subviews; OnGeometryChanged then places them.
 * The panel is also its own beat provider, reading the master transport. Nested classes supply the
 * label-format context menu and the quick controller command popup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Cantabile.Core;
using Topten.GuiKit;
using Topten.JsonKit;
using Cantabile.Gui;
using Cantabile.Primitives;
using static Cantabile.Translation;

namespace Cantabile
{
    public partial class StatusPanel : View, IBeatProvider
    {
        #region Private Data
        /// <summary>
        /// Created on the first status message and reused after that. Because it is stopped and
        /// restarted on every message, the text clears 1.5 seconds after the most recent message,
        /// not the first.
        /// </summary>
        Timer _statusTimer;
        /// <summary>
        /// Taken from the main window in the constructor. Its CurrentMode decides what the panel
        /// shows, and the popup writes its mode and text back to it.
        /// </summary>
        QuickController _quickController;
        DynamicLabel _primaryLabel;
        DynamicLabel _loadMeter;
        DynamicLabel _secondaryLabel;
        Button _updateButton;
        Button _blogPostButton;
        Button _promoButton;
        BeatIndicator _beatIndicator;
        DynamicLabel _quickControllerText;
        DynamicLabel _quickControllerPlaceholder;
        TextView _statusText;

        /// <summary>
        /// Theme values read in OnLoadTheme; only the background drawable is taken from the theme
        /// class.
        /// </summary>
        class ThemeData
        {
            public IDrawable Background;
        }
        #endregion 

        /// <summary>
        /// Creates every subview once, then subscribes to the update service, quick controller,
        /// status text and file-save events. All handlers work on the fields created here, so the
        /// subviews must exist before the subscriptions run.
        /// </summary>
        public StatusPanel()
        {
            ThemeClass = "StatusPanel";
            Height = 50;
            Width = -1;
            RenderMode = RenderMode.Buffered;

            SubViews.Add(_quickControllerText = new DynamicLabel("$(QuickControllerText)")
            {
                ThemeClass = ".QuickControllerText",
            });

            SubViews.Add(_quickControllerPlaceholder = new DynamicLabel("$(QuickControllerPlaceholder)")
            {
                ThemeClass = ".QuickControllerPlaceholder",
            });

            SubViews.Add(_statusText = new TextView()
            {
                ThemeClass = ".Text",
            });

            SubViews.Add(_primaryLabel = new DynamicLabel("$(TransportPosition)")
            {
                ThemeClass = ".TransportPosition",
                TooltipInfo = new CantabileTooltipInfo(T("Master Transport Position"), T("Shows the current position of the master transport")),
            });

            SubViews.Add(_loadMeter = new DynamicLabel("$(Load)%  $(MemoryPageFaults)pf")
            {
                ThemeClass = ".LoadMeter",
                TooltipInfo = new CantabileTooltipInfo(T("Load Metrics"), T("The most processing load and total memory page faults over the last 1 second.")),
            });

            SubViews.Add(_secondaryLabel = new DynamicLabel("$(TimeSignature) $(Tempo)bpm")
            {
                ThemeClass = ".TimeSigTempo",
                TooltipInfo = new CantabileTooltipInfo(T("Time Information"), T("The current tempo and time signature of the master transport.")),
            });

            SubViews.Add(_updateButton = new Button("")
            {
                ThemeClass = ".UpdateAvailableButton",
                Click = () => MainWindow.Instance.ShowUpdateInfo(),
                Visible = UpdateService.Instance.IsUpdateAvailable,
                TooltipInfo = new CantabileTooltipInfo(T("Update Available"), T("A new build of Cantabile is available.  Click for details..."))
            });

            SubViews.Add(_blogPostButton = new Button("")
            {
                ThemeClass = ".BlogPostAvailableButton",
                Click = () => MainWindow.Instance.ShowBlogPost(),
                Visible = UpdateService.Instance.IsUpdateAvailable,
                TooltipInfo = new CantabileTooltipInfo(T("New Blog Post"), T("A new article has been posted on the Cantabile blog.  Click to read..."))
            });

            SubViews.Add(_promoButton = new Button("\uF06B")
            {
                ThemeClass = ".PromoAvailableButton",
                Visible = UpdateService.Instance.PromoInfo != null && UpdateService.Instance.PromoAcknowledged,
                Click = () =>
                {
                    // Clearing the flag makes the visibility rule used here, in UpdatePromoInfo
                    // and in UpdateElementVisibility evaluate false, so the button hides the next
                    // time any of those runs.
                    UpdateService.Instance.PromoAcknowledged = false;
                }
            });

            // The panel passes itself as the provider, so the indicator reads the BeatsPerBar and
            // CurrentBeat implementations defined below.
            SubViews.Add(_beatIndicator = new BeatIndicator() { Provider = this });

            // Load engine adaption
            var engineAdaption = CantabileApp.Instance.Environment.Engine;

            // Watch for changes to the updates
            UpdateService.Instance.UpdateInfoChanged += () =>
            {
                // Button visibility changes how the buttons are packed right to left in
                // OnGeometryChanged, so layout is redone after each change.
                _updateButton.Visible = UpdateService.Instance.IsUpdateAvailable;
                _blogPostButton.Visible = UpdateService.Instance.IsBlogArticleAvailable;
                OnGeometryChanged(default);
            };

            UpdateService.Instance.PromoInfoChanged += () =>
            {
                // Promo visibility also feeds the right-to-left button packing, so layout is rerun
                // after the promo is refreshed.
                UpdatePromoInfo();
                OnGeometryChanged(default);
            };

            // Initialize primaru status text
            _updateButton.Visible = UpdateService.Instance.IsUpdateAvailable;
            _blogPostButton.Visible = UpdateService.Instance.IsBlogArticleAvailable;

            // Initialize promo
            UpdatePromoInfo();


            // Watch for changes to the quick controller
            _quickController = MainWindow.Instance.QuickController;
            // Inactive hides the popup and restores the normal elements. Active either opens the
            // command popup or just shows the controller text. TextFilter only switches
            // visibility.
            _quickController.ModeChanged += () =>
            {
                switch (_quickController.CurrentMode)
                {
                    case QuickController.Mode.Inactive:
                        HideQuickController();
                        break;

                    case QuickController.Mode.Active:
                        // With ShowMenu set, the popup opens. Otherwise only the quick controller
                        // labels replace the normal elements.
                        if (MainWindow.Instance.QuickController.ShowMenu)
                            ShowQuickController();
                        else
                            UpdateElementVisibility();
                        break;

                    case QuickController.Mode.TextFilter:
                        UpdateElementVisibility();
                        break;
                }
            };

            // Subscribe to status changes
            CantabileApp.Instance.Environment.StatusText += OnStatusText;

            // Shared by the save handler and its posted callback. While non-null, a batch is open,
            // and further saves are appended to it instead of scheduling another callback.
            List<string> _savedFiles=null;
            CantabileApp.Instance.DidSaveFile += (filename) =>
            {
                // Already saving?
                if (_savedFiles != null)
                {
                    _savedFiles.Add(filename);
                    return;
                }

                _savedFiles = new List<string>() { filename };
                // Only the first save of a batch schedules this callback. Later saves just append,
                // so one message sums up every file collected by the time the callback runs.
                PostedCallback.Invoke(() =>
                {
                    if (_savedFiles == null)
                        return;

                    // Only 1 file saved?
                    if (_savedFiles.Count==1)
                    {
                        // A single file is reported by name without extension; for example, a path
                        // ending in MySong.cantabilesong shows "Saved MySong".
                        OnStatusText(string.Format("Saved {0}", Path.GetFileNameWithoutExtension(_savedFiles[0])), LogLevel.Info);
                    }
                    else 
                    {
                        int songCount = _savedFiles.Count(x => Edition.ExtensionKind(x) == "cantabilesong");
                        int rackCount = _savedFiles.Count(x => Edition.ExtensionKind(x) == "cantabilerack");
                        // The song-and-racks wording is used only for exactly one song with every
                        // other file a rack. For example, one song and two racks give "Saved
                        // <song> & 2 racks". Two songs, or a song plus another kind of file, fall
                        // back to "Saved N files".
                        if (songCount == 1 && songCount + rackCount == _savedFiles.Count)
                        {
                            var songFile = _savedFiles.First(x => Edition.ExtensionKind(x) == "cantabilesong");
                            if (rackCount == 1)
                                OnStatusText(string.Format(T("Saved {0} & {1} rack"), Path.GetFileNameWithoutExtension(songFile), rackCount), LogLevel.Info);
                            else
                                OnStatusText(string.Format(T("Saved {0} & {1} racks"), Path.GetFileNameWithoutExtension(songFile), rackCount), LogLevel.Info);
                        }
                        else
                            OnStatusText(string.Format("Saved {0} files", _savedFiles.Count), LogLevel.Info);
                    }
                    // Resetting closes the batch, so the next save starts a new list and schedules
                    // a new callback.
                    _savedFiles = null;
                });
            };
        }

        // The SaveText property is set when the quick controller menu is closed
        // It's used to restore the text to the first quick controller panel when navigating
        // back from a sub item.
        public string SaveText { get; private set; } = null;

        // Helper to get a lower case extensions
        static string GetExtensionSafe(string str)
        {
            if (str == null)
                return null;
            var ext=Path.GetExtension(str);
            if (ext == null)
                return null;
            // Lower-cased so that extension comparisons ignore case; for example, ".CantabileSong"
            // becomes ".cantabilesong".
            return ext.ToLowerInvariant();
        }

        void UpdatePromoInfo()
        {
            var promoInfo = UpdateService.Instance.PromoInfo;
            // The button shows only when a promo exists and the acknowledged flag is set. The
            // tooltip, glyph and color are updated only when promo info exists; otherwise the
            // earlier values stay.
            _promoButton.Visible = promoInfo != null && UpdateService.Instance.PromoAcknowledged;
            if (promoInfo != null)
            {
                _promoButton.TooltipInfo = new CantabileTooltipInfo(promoInfo.Title, promoInfo.SubTitle);
                _promoButton.Text = promoInfo.Icon;
                _promoButton.TextColor = Color.Parse(promoInfo.IconColor);
            }
        }

        // Handle status text being set
        void OnStatusText(string message, LogLevel level)
        {
            // Every level other than Info puts the text view in its error state, so warnings are
            // styled the same as errors.
            _statusText.Text = message;
            _statusText.StateError = (level != LogLevel.Info);
            UpdateElementVisibility();

            // The timer callback clears the text and re-runs the visibility logic, so the normal
            // elements return once the message expires.
            if (_statusTimer == null)
            {
                _statusTimer = new Timer(1.5, (timer) =>
                {
                    // Stopped inside its own callback so that each message clears once, rather
                    // than the timer firing again every 1.5 seconds.
                    _statusTimer.Stop();
                    _statusText.Text = "";
                    UpdateElementVisibility();
                });
            }
            else
            {
                // Stopping before the Start below restarts the countdown for a new message that
                // arrives while an older one is still showing.
                _statusTimer.Stop();
            }
            _statusTimer.Start();
        }

        protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
            var app = CantabileApp.Instance;

            // The menu opens at the pointer position when one is given; otherwise, for example
            // from the keyboard, it opens at the centre of the subview.
            TrackPopupMenu(
                new Menu(null)
                {
                    InitItems = new MenuBase[]
                    {
                        new LabelMenu(T("Primary Text"), _primaryLabel),
                        new LabelMenu(T("Secondary Text"), _secondaryLabel),
                        new Menu(T("Transport Position Format"))
                        {
                            InitItems = new MenuBase[]
                            {
                                new MenuItem(T("&Musical Time"), null)
                                {
                                    // The two items form an exclusive pair on a single app flag,
                                    // so exactly one of them is always checked.
                                    Checked = app.MusicalTransportPosition,
                                    Clicked = (mi) => app.MusicalTransportPosition=true
                                },
                                new MenuItem(T("&Real-time"), null)
                                {
                                    Checked = !app.MusicalTransportPosition,
                                    Clicked = (mi) => app.MusicalTransportPosition = false
                                }
                            }
                        }
                    }
                },
                (pt != null) ? pt.Value : subView.VisibleBounds.Center, pointerKind);

            base.OnContextMenu(pointerKind, subView, pt);
        }

        protected override void OnTouch(Touch touch)
        {
            // Tap-to-open is handled only when the edition has tablet controls; otherwise touches
            // go straight to the base handler.
            if (Edition.Has(Feature.TabletControls))
            {
                // Allow swiping to pop qc menu on tablet mode
                if (touch.IsPrimary && touch.State == TouchState.Began && !(touch.TargetView is Button))
                {
                    // Asks for the number pad, which QuickControllerPopup adds as a side panel
                    // when it is built.
                    _quickController.ShowNumberPad = true;
                    _quickController.CurrentMode = QuickController.Mode.Active;
                    touch.Update(TouchState.Captured);
                    return;
                }
            }


            base.OnTouch(touch);
        }

        // Show/hide elements based on the current state
        void UpdateElementVisibility()
        {
            // Priority: quick controller mode beats status text, which beats the normal display.
            // For example, a status message that arrives while the controller is active stays
            // hidden but still runs its 1.5-second timer.
            bool haveStatusText = !string.IsNullOrEmpty(_statusText.Text);
            bool quickControllerMode = _quickController.CurrentMode != QuickController.Mode.Inactive;

            _primaryLabel.Visible = !quickControllerMode && !haveStatusText;
            _secondaryLabel.Visible = !quickControllerMode && !haveStatusText;
            _beatIndicator.Visible = !quickControllerMode && !haveStatusText;
            _quickControllerText.Visible = quickControllerMode;
            _quickControllerPlaceholder.Visible = quickControllerMode;
            _statusText.Visible = !quickControllerMode && haveStatusText;

            _loadMeter.Visible = !quickControllerMode && !haveStatusText;

            // The notice buttons are hidden whenever an overlay is showing. Otherwise they are
            // rebuilt from the update service, because its state may have changed while they were
            // hidden.
            if (quickControllerMode || haveStatusText)
            {
                _updateButton.Visible = false;
                _blogPostButton.Visible = false;
                _promoButton.Visible = false;
            }
            else
            {
                _updateButton.Visible = UpdateService.Instance.IsUpdateAvailable;
                _blogPostButton.Visible = UpdateService.Instance.IsBlogArticleAvailable;
                _promoButton.Visible = UpdateService.Instance.PromoInfo != null && UpdateService.Instance.PromoAcknowledged;
            }
        }

        protected override void OnGeometryChanged(GeometryFlag flags)
        {
            // The primary label fills the top 30 pixels. The load meter and secondary label share
            // roughly the same row below it, each inset by 8 pixels on both sides, and are shown
            // or hidden together.
            _primaryLabel.Frame = new Rectangle(0, 00, VisibleBounds.Width, 30);
            _loadMeter.Frame = new Rectangle(8, 29, VisibleBounds.Width - 16, 20);
            _secondaryLabel.Frame = new Rectangle(8, 27, VisibleBounds.Width - 16, 20);

            // Buttons are packed from the right edge in 25-pixel slots. For example, at a width of
            // 400 the promo sits at 375; the update button sits at 350 if the promo is visible, or
            // at 375 if not. Hidden buttons still get a frame but take up no slot.
            double x = VisibleBounds.Width - 25;
            _promoButton.Frame = new Rectangle(x, VisibleBounds.Height - 25, 20, 20);
            if (_promoButton.Visible)
                x -= 25;
            _updateButton.Frame = new Rectangle(x, VisibleBounds.Height - 25, 20, 20);
            if (_updateButton.Visible)
                x -= 25;
            _blogPostButton.Frame = new Rectangle(x, VisibleBounds.Height - 25, 20, 20);
            if (_blogPostButton.Visible)
                x -= 25;

            // The beat indicator spans the full width along the bottom edge, with the height it
            // reports for itself.
            _beatIndicator.Frame = new Rectangle(0, VisibleBounds.Height - _beatIndicator.IndicatorSize.Height,
                VisibleBounds.Width, _beatIndicator.IndicatorSize.Height);

            // All three overlays fill the whole panel; UpdateElementVisibility makes sure only one
            // of them is visible.
            _quickControllerText.Frame = VisibleBounds;
            _quickControllerPlaceholder.Frame = VisibleBounds;
            _statusText.Frame = VisibleBounds;

            base.OnGeometryChanged(flags);
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            Background = GetThemeClass<ThemeData>().Background;
        }


        /// <summary>
        /// Returns 0 when there is no master transport; otherwise it returns the time signature
        /// numerator.
        /// </summary>
        int IBeatProvider.BeatsPerBar
        {
            get
            {
                var transport = CantabileApp.Instance.Environment.MasterTransport;
                if (transport == null)
                    return 0;
                return transport.TimeInfo.timeSigNumerator;
            }
        }

        int IBeatProvider.CurrentBeat
        {
            get
            {
                var transport = CantabileApp.Instance.Environment.MasterTransport;
                if (transport == null)
                    return -1;
                var ti = transport.TimeInfo;
                // Converts the quarter-note distance from the bar start into units of the
                // signature denominator. For example, ppqPos 10.5, barStartPos 8 and denominator 8
                // give 2.5 * 8 / 4 = 5, so CurrentBeat returns the zero-based beat 5.
                double beats = (ti.ppqPos - ti.barStartPos) * ti.timeSigDenominator / 4.0;

                // A stopped transport returns -1, the same as a missing transport, even though the
                // beat was already worked out.
                if (transport.State == TransportState.Stopped)
                    return -1;

                return (int)beats;
            }
        }

        /// <summary>
        /// JsonKit saves and loads this property under the key shown; assigning it replaces the
        /// label's format string directly.
        /// </summary>
        [Json("primaryLabel")]
        public string PrimaryLabel
        {
            get { return _primaryLabel.FormatString; }
            set { _primaryLabel.FormatString = value; }
        }

        /// <summary>
        /// Works like PrimaryLabel but for the secondary label; the property keeps its existing
        /// spelling.
        /// </summary>
        [Json("secondaryLabel")]
        public string SecondarLabel
        {
            get { return _secondaryLabel.FormatString; }
            set { _secondaryLabel.FormatString = value; }
        }

        /// <summary>
        /// Shows the command popup without the RepeatLastCommand entry or the default command
        /// value, with the current enter-key command preselected, anchored to this panel's
        /// bottom-left.
        /// </summary>
        public void ShowQuickController()
        {
            UpdateElementVisibility();

            var popup = new QuickControllerPopup(this, T("Quick action"))
            {
                LoadItems = QuickController.Commands.Where(x => x.Command != QuickController.Command.RepeatLastCommand && x.Command != default),
                ClickItem = (QuickController.CommandInfo item) =>
                {
                    // Puts back the text that OnDidClose saved before running the chosen command,
                    // so the command sees the text typed before the menu closed.
                    _quickController.Text = SaveText;
                    _quickController.InvokeCommand(item.Command);
                },
            };
            popup.SelectedIndex = popup.Items.IndexWhere(x => x.Command == MainWindow.Instance.QuickController.EnterKeyCommand);
            popup.AnchorToView(this, Gravity.BottomLeft);
            popup.Track();
        }

        void HideQuickController()
        {
            // Ends every tracked popup, not only the quick controller one, then restores the
            // normal element visibility.
            PopupWindow.EndTrackAll();
            UpdateElementVisibility();
        }


        /// <summary>
        /// A submenu of preset format strings for one label. An item is checked when its format
        /// exactly matches the label's format at the moment the menu is built.
        /// </summary>
        class LabelMenu : Menu
        {
            DynamicLabel _label;

            public LabelMenu(string title, DynamicLabel label)
                : base(title)
            {
                _label = label;
                // Captured once, when the menu is built. The context menu builds a new LabelMenu
                // each time it opens, so the value matches the label's format at that point.
                var currentFormat = label.FormatString;

                InitItems = new MenuBase[]
                {
                    new LabelMenuItem(T("Transport Position"), "$(TransportPosition)", currentFormat),
                    new LabelMenuItem(T("Transport Position (Musical)"), "$(TransportPositionMusical)", currentFormat),
                    new LabelMenuItem(T("Transport Position (Real-time)"), "$(TransportPositionRealtime)", currentFormat),
                    new MenuSeparator(),
                    new LabelMenuItem(T("Tempo and Time Sig."), "$(TimeSignature) $(Tempo)bpm", currentFormat),
                    new MenuSeparator(),
                    new LabelMenuItem(T("Set List Name"), "$(SetListTitle)", currentFormat),
                    new LabelMenuItem(T("Song Name"), T("$(SongTitle)"), currentFormat),
                    new LabelMenuItem(T("Song State"), T("$(State)"), currentFormat),
                    new LabelMenuItem(T("SetList and Song Name"), "$(SetListTitle) - $(SongTitle)", currentFormat),
                    new LabelMenuItem(T("Song Name and State"), "$(SongTitle) - $(State)", currentFormat),
                    new MenuSeparator(),
                    new MenuItem(T("&Custom..."), null)
                    {
                        Clicked = (mi) =>
                        {
                            var dlg = new CustomLabelDialog(currentFormat);
                            if (dlg.DoModal())
                            {
                                _label.FormatString = dlg.FormatString;
                            }
                        }
                    }
                };
            }

            protected override void OnMenuOpening()
            {
                // When no preset matches the current format, the last item, "Custom...", is
                // checked to show that a custom format is in use.
                if (!this.Items.OfType<MenuItem>().Any(x => x.Checked))
                {
                    (this.Items[this.Items.Count-1] as MenuItem).Checked = true;
                }
                base.OnMenuOpening();
            }

            protected override void OnContainedItemClicked(MenuItem item)
            {
                // Only preset items change the format here; the Custom item handles its own click
                // through the dialog.
                if (item is LabelMenuItem mi)
                {
                    _label.FormatString = mi.Format;
                }
                base.OnContainedItemClicked(item);
            }
        }

        class LabelMenuItem : MenuItem
        {
            string _format;

            public LabelMenuItem(string title, string format, string currentFormat)
                : base (title, null)
            {
                _format = format;
                // Exact string comparison. For example, "$(TimeSignature) $(Tempo)bpm" matches the
                // secondary label's starting format, so that preset begins checked.
                Checked = format == currentFormat;
            }

            public string Format => _format;
        }


        class QuickControllerPopup : PopupMenu<QuickController.CommandInfo>
        {
            StatusPanel _owner;

            public QuickControllerPopup(StatusPanel owner, string title) : base(title)
            {
                _owner = owner;

                ((ViewHost)Client).RegisterKeyboardFilter(KeyboardFilter, default);

                // The number pad sits on the right and sends its key presses to the same quick
                // controller handler as the keyboard.
                if (_owner._quickController.ShowNumberPad)
                {
                    SidePanel = new NumberPadView()
                    {
                        GravityOverride = Gravity.Right,
                        KeyPressed = (key) => _owner._quickController.OnKeyEvent(key)
                    };
                }
            }

            void KeyboardFilter(Key key)
            {
                // Enter key-down is not forwarded to the quick controller. All other key events,
                // including Enter key-up, are.
                if (key.EventKind == KeyEventKind.Down && key.KeyCode == (int)Keys.Enter)
                {
                    return;
                }
                _owner._quickController.OnKeyEvent(key);
            }


            protected override View GetItemView(QuickController.CommandInfo item)
            {
                // Rows are recycled from the list when one is available; either way Init refreshes
                // all three texts for the current item.
                var mi = List.GetReusableView<QuickControllerMenuItem>();
                if (mi == null)
                    mi = new QuickControllerMenuItem();

                mi.Init(_owner._quickController, item);
                return mi;
            }

            protected override void OnDidClose()
            {
                // The text is captured before the mode changes, so the next item click can write
                // it back through SaveText.
                _owner.SaveText = _owner._quickController.Text;
                _owner._quickController.CurrentMode = QuickController.Mode.Inactive;

                base.OnDidClose();
            }
        }

        /// <summary>
        /// One popup row: a fixed 22-pixel shortcut column, a title that takes the remaining width,
        /// and a 30-pixel value column, each limited to a single line.
        /// </summary>
        class QuickControllerMenuItem : LinearLayout
        {
            TextView _title;
            TextView _shortcut;
            TextView _value;

            public QuickControllerMenuItem() : base(Orientation.Horizontal)
            {
                ThemeClass = "QuickControllerItem";

                InitSubViews = new View[] 
                    {
                        // Shortcut
                        _shortcut = new TextView()
                        {
                            ThemeClass = ".ShortcutKey",
                            Width = 22,
                            Height = -1,
                            Text = "X",
                            GravityOverride = Gravity.Left,
                            Padding = new EdgeInsets(0, 0, 0, 0),
                            MaxLines = 1,
                        },


                        // Title
                        _title = new TextView()
                        {
                            ThemeClass = ".Text",
                            Width = -1,
                            Height = -1,
                            Text = "X",
                            Padding = new EdgeInsets(10, 0, 0, 0),
                            MaxLines = 1,
                        },

                        // Value
                        _value = new TextView()
                        {
                            ThemeClass = ".Value",
                            Width = 30,
                            Height = -1,
                            GravityOverride = Gravity.Left,
                            Padding = new EdgeInsets(0, 0, 10, 0),
                            MaxLines = 1,
                        },
                    };
            }


            class ThemeData
            {
                public IDrawable Background;
            }

            public void Init(QuickController qc, QuickController.CommandInfo command)
            {
                // The shortcut column shows the command's key as text, with an empty string when
                // ToString returns null.
                _shortcut.Text = command.Key.ToString() ?? "";
                _title.Text = command.Name;
                // The value column is queried from the controller on every Init, so recycled rows
                // always show the value current for their command.
                _value.Text = qc.ValueForCommand(command.Command);
            }

            protected override void OnLoadTheme()
            {
                base.OnLoadTheme();
                Background = GetThemeClass<ThemeData>().Background;
            }

        }
    }
}
