/*
 * A header bar view shows two user-chosen labels, a load label, a beat bar and small update, blog
 * and promo buttons. When the quick controller leaves its inactive mode, the bar swaps to
 * command-entry labels instead. Transient messages from the host's registry extension and from
 * batched path-change notifications go through SetCommandResult and are cleared 1.5 seconds after
 * the latest one. A status text set from outside overlays the bar. Quick controller mode changes
 * arrive in OnUITouch, which opens or closes a command list popup. The popup saves the typed text
 * when it closes and hands chosen commands back to the controller. UpdateStatusText is the one
 * place that decides which subviews show, and it runs after each of these state changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;
using Topten.RichTextKit;

/// <summary>
/// Implements ICounterRange and passes itself to the beat bar through SetCounter, so the bar's
/// range comes from the transport's current song position.
/// </summary>
public sealed class QuickControlBar : View, ICounterRange
{
    /// <summary>
    /// Created by the first command result and reused after that. Each new result restarts it.
    /// </summary>
    Timer m_resetCommandTimer;
    QuickController m_quickController;
    BoundTextView m_lblPrimaryCommand;
    BoundTextView m_noAggregateCommands;
    BoundTextView m_lblSecondaryCommand;
    Button m_btnUpdate;
    Button m_btnBlog;
    Button m_btnPromo;
    BeatBarView m_beatBar;
    BoundTextView m_lblIncompleteCommand;
    BoundTextView m_lblExpression;
    TextView m_lblCommandResult;
    TextView m_lblHeaderStatus;

    /// <summary>
    /// Entry text the quick controller held when the command list popup last closed.
    /// OnCommandChosen puts it back into the controller before a chosen command runs.
    /// </summary>
    string m_savedFilter;

    /// <summary>
    /// The bar's labels, buttons and beat bar, and the events that keep them current: the update
    /// checker's release and promo, the quick controller's mode, the host's status messages and
    /// saved files. The primary and secondary labels start on the first two of their choices.
    /// </summary>
    public QuickControlBar()
    {
        Height = 50;
        Width = AutoSize.FillParent;
        RenderMode = RenderMode.Rasterized;

        SubViews.Add(m_lblIncompleteCommand = new BoundTextView(ResourceString.Placeholder("QuickControlBar.IncompleteCommand")));
        SubViews.Add(m_lblExpression = new BoundTextView(ResourceString.Placeholder("QuickControlBar.Expression")));
        SubViews.Add(m_lblCommandResult = new TextView());
        SubViews.Add(m_lblHeaderStatus = new TextView());
        SubViews.Add(m_lblPrimaryCommand = new BoundTextView(StringDecoder.GetString(1409994231)));
        SubViews.Add(m_noAggregateCommands = new BoundTextView(ResourceString.Placeholder("QuickControlBar.LoadMeter")));
        SubViews.Add(m_lblSecondaryCommand = new BoundTextView(StringDecoder.GetString(1409920018)));
        SubViews.Add(m_btnUpdate = new Button(string.Empty) { Click = () => MainWindow2.Instance.ShowReleaseInfo() });
        SubViews.Add(m_btnBlog = new Button(string.Empty) { Click = () => MainWindow2.Instance.OpenBlog() });
        SubViews.Add(m_btnPromo = new Button(string.Empty) { Click = () => UpdateChecker.Instance.SetPromoAcknowledged(false) });
        SubViews.Add(m_beatBar = new BeatBarView());
        // Must follow creation of the beat bar: this bar becomes the beat bar's ICounterRange.
        m_beatBar.SetCounter(this);

        UpdateChecker.Instance.AddReleaseChangedHandler(OnGlobalUIUpdated);
        UpdateChecker.Instance.AddPromoChangedHandler(OnPromoInfoUpdated);
        // Sets the starting visibility of the buttons. Later changes come through
        // OnGlobalUIUpdated, UpdatePromo and UpdateStatusText.
        m_btnUpdate.Visible = UpdateChecker.Instance.IsUpdateAvailable();
        m_btnBlog.Visible = UpdateChecker.Instance.HasNewBlog();
        UpdatePromo();

        m_quickController = MainWindow2.Instance.QuickController;
        // Every mode change of the quick controller is routed to OnUITouch.
        m_quickController.ModeChanged.AddAction(OnUITouch, 0);

        var app = AppHost.GetInstance();
        // Messages raised through this extension's entries event reach SetCommandResult along with
        // their log level.
        app.GetExtension<Registry2>(null).entries.AddHandler(SetCommandResult, 0);
        // Path changes are sent to a notifier that collects them while its pending list exists, so
        // several paths can produce one message.
        var saved = new DroppedFileNotifier { owner = this };
        app.pathChanged.AddHandler(saved.Queue, 0);
        UpdateStatusText();
    }

    /// <summary>
    /// Returns the lowercased extension including its dot, for example "a.TXT" gives ".txt". A null
    /// path gives null.
    /// </summary>
    static string GetFileExtension(string path)
    {
        if (path == null)
            return null;
        var x = Path.GetExtension(path);
        if (x == null)
            return null;
        return x.ToLowerInvariant();
    }

    /// <summary>
    /// The promo button shows only when a promo exists and IsPromoAcknowledged returns true. With
    /// no promo, the old tooltip, icon and colour are left in place.
    /// </summary>
    void UpdatePromo()
    {
        var promo = UpdateChecker.Instance.PromoInfo;
        m_btnPromo.Visible = promo != null && UpdateChecker.Instance.IsPromoAcknowledged();
        if (promo != null)
        {
            m_btnPromo.TooltipInfo = new ValueTooltipInfo(promo.Title, promo.SubTitle);
            m_btnPromo.Text = promo.Icon;
            m_btnPromo.TextColor = Color.Parse(promo.IconColor);
        }
    }

    /// <summary>
    /// Any level other than Info puts the label in its error state. UpdateStatusText then lets the
    /// result replace the labels and the beat bar until the timer clears it.
    /// </summary>
    void SetCommandResult(string text, LogLevel level)
    {
        m_lblCommandResult.Text = text;
        m_lblCommandResult.StateError = level != LogLevel.Info;
        UpdateStatusText();

        if (m_resetCommandTimer == null)
        {
            // The callback stops the timer, empties the result and refreshes visibility, so the
            // normal labels return. The next result must Start the timer again.
            m_resetCommandTimer = new Timer(1.5, (o) =>
            {
                m_resetCommandTimer.Stop();
                m_lblCommandResult.Text = string.Empty;
                UpdateStatusText();
            });
        }
        else
        {
            // Stopping before Start restarts the countdown. Results at 0 s and 1 s are therefore
            // cleared together at 2.5 s, not at 1.5 s.
            m_resetCommandTimer.Stop();
        }
        m_resetCommandTimer.Start();
    }

    /// <summary>
    /// Builds a menu with one preset-choice submenu for each label and a submenu that sets
    /// transport.MusicalTransportPosition to true or false. The menu opens at the pointer location,
    /// or at the centre of v's visible bounds when no location is given.
    /// </summary>
    protected override void OnContextMenu(PointerKind pointerKind, View v, Vector? location)
    {
        var transport = AppHost.GetInstance();

        var menu = new Menu(null);
        menu.InitItems = new MenuBase[]
        {
            new ChoiceMenu(Localizer.Translate(StringDecoder.GetString(1409917066), null), m_lblPrimaryCommand),
            new ChoiceMenu(Localizer.Translate(StringDecoder.GetString(1409917087), null), m_lblSecondaryCommand),
            new Menu(Localizer.Translate(StringDecoder.GetString(1409917106), null))
            {
                InitItems = new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409917138), null), null)
                    {
                        // Both items read the flag when the menu is built, so exactly one of the
                        // two is checked.
                        Checked = transport.MusicalTransportPosition,
                        Clicked = (o) => { transport.MusicalTransportPosition = true; }
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409917158), null), null)
                    {
                        Checked = !transport.MusicalTransportPosition,
                        Clicked = (o) => { transport.MusicalTransportPosition = false; }
                    },
                }
            }
        };
        TrackPopupMenu(menu, location.HasValue ? location.Value : v.VisibleBounds.Center, pointerKind);
    }

    /// <summary>
    /// With KeyboardEntry enabled, a primary press anywhere except on a button puts the quick
    /// controller into suppressed active mode and cancels the touch. Suppression later makes the
    /// command list show a keypad. All other touches go to the base view.
    /// </summary>
    protected override void OnTouch(Touch t)
    {
        // Start tap & hold for keyboard
        if (AppEnvironment.IsFormatEnabled(FeatureFlag.KeyboardEntry) && t.IsPrimary && t.State == TouchState.Down && !(t.TargetView is Button))
        {
            m_quickController.SetSuppressed(true);
            m_quickController.SetMode(QuickController.InputMode.Active);
            t.Update(TouchState.Cancelled);
            return;
        }

        base.OnTouch(t);
    }

    /// <summary>
    /// Visibility rules in order of priority. Status text hides everything else. Failing that, any
    /// mode other than Inactive shows the incomplete-command and expression labels. Failing that, a
    /// command result replaces the labels and the beat bar. With none of these, the two labels,
    /// load label and beat bar show.
    /// </summary>
    void UpdateStatusText()
    {
        bool haveCommandResult = !string.IsNullOrEmpty(m_lblCommandResult.Text);
        bool haveStatusText = !string.IsNullOrEmpty(m_lblHeaderStatus.Text);
        bool keyboardMode = m_quickController.GetMode() != QuickController.InputMode.Inactive;

        m_lblPrimaryCommand.Visible = !keyboardMode && !haveCommandResult && !haveStatusText;
        m_lblSecondaryCommand.Visible = !keyboardMode && !haveCommandResult && !haveStatusText;
        m_beatBar.Visible = !keyboardMode && !haveCommandResult && !haveStatusText;
        m_lblIncompleteCommand.Visible = keyboardMode && !haveStatusText;
        m_lblExpression.Visible = keyboardMode && !haveStatusText;
        m_lblCommandResult.Visible = !keyboardMode && haveCommandResult && !haveStatusText;
        m_noAggregateCommands.Visible = !keyboardMode && !haveCommandResult && !haveStatusText;
        m_lblHeaderStatus.Visible = haveStatusText;

        // Status text alone does not hide the buttons. Only a non-inactive mode or a command
        // result does.
        if (keyboardMode || haveCommandResult)
        {
            m_btnUpdate.Visible = false;
            m_btnBlog.Visible = false;
            m_btnPromo.Visible = false;
        }
        else
        {
            m_btnUpdate.Visible = UpdateChecker.Instance.IsUpdateAvailable();
            m_btnBlog.Visible = UpdateChecker.Instance.HasNewBlog();
            m_btnPromo.Visible = UpdateChecker.Instance.PromoInfo != null && UpdateChecker.Instance.IsPromoAcknowledged();
        }
    }

    /// <summary>
    /// The primary label fills the top 30 pixels. The load label and secondary label sit 8 pixels
    /// in from each side at y 29 and 27, each 20 high. The beat bar spans the bottom at its own
    /// height, and the four overlay labels fill the whole bounds.
    /// </summary>
    protected override void OnGeometryChanged(GeometryFlag flags)
    {
        m_lblPrimaryCommand.Frame = new Rectangle(0, 0, VisibleBounds.Width, 30);
        m_noAggregateCommands.Frame = new Rectangle(8, 29, VisibleBounds.Width - 16, 20);
        m_lblSecondaryCommand.Frame = new Rectangle(8, 27, VisibleBounds.Width - 16, 20);

        // Buttons are 20 by 20 and 5 pixels in from the right and bottom, packed right to left.
        // Each visible button moves the next one 25 pixels left. With width 400, promo sits at
        // 375, and update sits at 350 if promo shows. Blog sits at 350 too if update is hidden.
        double x = VisibleBounds.Width - 25;
        m_btnPromo.Frame = new Rectangle(x, VisibleBounds.Height - 25, 20, 20);
        if (m_btnPromo.Visible)
            x -= 25;
        m_btnUpdate.Frame = new Rectangle(x, VisibleBounds.Height - 25, 20, 20);
        if (m_btnUpdate.Visible)
            x -= 25;
        m_btnBlog.Frame = new Rectangle(x, VisibleBounds.Height - 25, 20, 20);
        if (m_btnBlog.Visible)
            x -= 25;

        m_beatBar.Frame = new Rectangle(0, VisibleBounds.Height - m_beatBar.GetBarSize().Height, VisibleBounds.Width, m_beatBar.GetBarSize().Height);
        m_lblIncompleteCommand.Frame = VisibleBounds;
        m_lblExpression.Frame = VisibleBounds;
        m_lblCommandResult.Frame = VisibleBounds;
        m_lblHeaderStatus.Frame = VisibleBounds;

        base.OnGeometryChanged(flags);
    }

    protected override void OnLoadTheme()
    {
        base.OnLoadTheme();
        var theme = GetThemeClass<ThemeData>();
        Background = theme.Background;
    }

    /// <summary>
    /// Non-empty text takes over the whole bar through UpdateStatusText. Null or empty text gives
    /// the bar back.
    /// </summary>
    public void SetSearchText(string text)
    {
        m_lblHeaderStatus.Text = text;
        UpdateStatusText();
    }

    public string GetSavedFilter()
    {
        return m_savedFilter;
    }

    void SetSavedFilter(string filter)
    {
        m_savedFilter = filter;
    }

    /// <summary>
    /// Both bounds are read from the transport's song position on every call, so the beat bar
    /// follows the song without being told.
    /// </summary>
    int ICounterRange.GetMinimum()
    {
        return AppHost.GetInstance().GetEngine().GetTransport().GetSongPosition().BarsBeatsTicks.Level;
    }

    int ICounterRange.GetMaximum()
    {
        return (int)AppHost.GetInstance().GetEngine().GetTransport().GetSongPosition().position.Column;
    }

    /// <summary>
    /// Lists every command except RepeatLastCommand and the zero action. It preselects the
    /// controller's EnterKeyCommand, anchors the popup to the bar with BottomLeft gravity, and
    /// tracks it.
    /// </summary>
    public void ShowCommandList()
    {
        UpdateStatusText();
        var popup = new CommandListPopup(this, Localizer.Translate(StringDecoder.GetString(1409917173), null));
        popup.AddItems(QuickController.GetCommandTable().Where(x => x.Action != QuickController.Command.RepeatLastCommand && x.Action != 0));
        popup.SetItemChosen(OnCommandChosen);
        // The index is looked up among the popup's own items after filtering, so it matches the
        // displayed rows.
        popup.SelectIndex(EnumerableExtensions.FindIndex(popup.GetItems(), x => x.Action == MainWindow2.Instance.QuickController.EnterKeyCommand));
        popup.AnchorToView(this, Gravity.BottomLeft);
        popup.Track();
    }

    /// <summary>
    /// Closes every tracked popup, including an open command list, whose OnDidClose saves the entry
    /// text.
    /// </summary>
    void EndTracking()
    {
        PopupWindow.EndTrackAll();
        UpdateStatusText();
    }

    /// <summary>
    /// The label texts are stored under these JSON names. Setting a value writes straight to the
    /// label, so loaded text shows at once.
    /// </summary>
    [Json("primaryLabel")]
    public string PrimaryLabel
    {
        get => m_lblPrimaryCommand.GetText();
        set => m_lblPrimaryCommand.SetText(value);
    }

    [Json("secondaryLabel")]
    public string SecondarLabel
    {
        get => m_lblSecondaryCommand.GetText();
        set => m_lblSecondaryCommand.SetText(value);
    }

    /// <summary>
    /// Re-runs layout so the remaining visible buttons close up after a visibility change.
    /// </summary>
    void OnGlobalUIUpdated()
    {
        m_btnUpdate.Visible = UpdateChecker.Instance.IsUpdateAvailable();
        m_btnBlog.Visible = UpdateChecker.Instance.HasNewBlog();
        OnGeometryChanged(0);
    }

    void OnPromoInfoUpdated()
    {
        UpdatePromo();
        OnGeometryChanged(0);
    }

    /// <summary>
    /// Active mode opens the command list when the controller's ShowMenu is set and otherwise only
    /// refreshes the labels. Inactive closes popups, Display refreshes, and any other mode is
    /// ignored.
    /// </summary>
    void OnUITouch()
    {
        switch (m_quickController.GetMode())
        {
            case QuickController.InputMode.Active:
            {
                if (MainWindow2.Instance.QuickController.ShowMenu)
                {
                    ShowCommandList();
                    return;
                }
                UpdateStatusText();
                return;
            }

            case QuickController.InputMode.Inactive:
            {
                EndTracking();
                return;
            }

            case QuickController.InputMode.Display:
            {
                UpdateStatusText();
                return;
            }
        }
    }

    /// <summary>
    /// Puts the saved filter back as entry text before Execute, so the chosen command runs with the
    /// text that was typed.
    /// </summary>
    void OnCommandChosen(QuickController.CommandBinding binding)
    {
        m_quickController.SetEntryText(GetSavedFilter());
        m_quickController.Execute(binding.Action);
    }

    /// <summary>
    /// A submenu of preset values for one label. Clicking a value item writes its value into the
    /// label, and the final item opens a dialog to type any name.
    /// </summary>
    sealed class ChoiceMenu : Menu
    {
        BoundTextView m_label;

        public ChoiceMenu(string title, BoundTextView label) : base(title)
        {
            m_label = label;
            string currentValue = label.GetText();

            InitItems = new MenuBase[]
            {
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1409920470), null), StringDecoder.GetString(1409994231), currentValue),
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1409920493), null), StringDecoder.GetString(1409920018), currentValue),
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1409920048), null), StringDecoder.GetString(1409920091), currentValue),
                new MenuSeparator(),
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1409920120), null), StringDecoder.GetString(1410048911), currentValue),
                new MenuSeparator(),
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1409920150), null), StringDecoder.GetString(1409920170), currentValue),
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1409920188), null), Localizer.Translate(StringDecoder.GetString(1410003391), null), currentValue),
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1410004244), null), Localizer.Translate(StringDecoder.GetString(1410049401), null), currentValue),
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1409920204), null), StringDecoder.GetString(1409920232), currentValue),
                new ValueMenuItem(Localizer.Translate(StringDecoder.GetString(1409920787), null), StringDecoder.GetString(1409920809), currentValue),
                new MenuSeparator(),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1409996986), null), null) { Clicked = (o)=>
                    {
                        // The dialog starts from the label text as it was when the menu was built.
                        // Only a confirmed dialog changes the label.
                        var dlg = new NameEditDialog(currentValue);
                        if (dlg.DoModal())
                        {
                            m_label.SetText(dlg.GetName());
                        }
                    }
                }
            };
        }

        /// <summary>
        /// When the label text matches none of the presets, the final custom-name item gets the
        /// check, so a custom text still shows as current.
        /// </summary>
        protected internal override void OnMenuOpening()
        {
            if ( !Items.OfType<MenuItem>().Any(x=>x.Checked) )
            {
                (Items[Items.Count-1] as MenuItem).Checked = true;
            }
            base.OnMenuOpening();
        }

        /// <summary>
        /// Separators and the custom-name item go to the base handler without touching the label.
        /// </summary>
        protected internal override void OnContainedItemClicked(MenuItem item)
        {
            if (item is ValueMenuItem x)
            {
                m_label.SetText(x.GetItemValue());
            }
            base.OnContainedItemClicked(item);
        }
    }

    /// <summary>
    /// A menu item that carries a value. It is checked when that value equals the label's text at
    /// construction, compared as exact ordinal strings.
    /// </summary>
    sealed class ValueMenuItem : MenuItem
    {
        string m_value;

        public ValueMenuItem(string label, string value, string currentValue) : base(label, null)
        {
            m_value = value;

            Checked = value == currentValue;
        }

        public string GetItemValue()
        {
            return m_value;
        }
    }

    /// <summary>
    /// One row of the command list: a 22-pixel centred key character, a label filling the middle,
    /// and a 30-pixel value column padded 10 pixels on the right.
    /// </summary>
    sealed class CommandRowView : LinearLayout
    {
        TextView m_label;
        TextView m_keyText;
        TextView m_valueText;

        public CommandRowView() : base(Orientation.Horizontal)
        {
            ThemeClass = StringDecoder.GetString(1409920843);

            InitSubViews = new List<View>{
                (m_keyText = new TextView
                {
                    ThemeClass = StringDecoder.GetString(1409920865),
                    Width = 22,
                    Height = AutoSize.FillParent,
                    Text = StringDecoder.GetString(1410052408),
                    GravityOverride = Gravity.Center,
                    Padding = new EdgeInsets(0, 0, 0, 0),
                    MaxLines=1,
                }),
                (m_label = new TextView
                {
                    ThemeClass = StringDecoder.GetString(1410007798),
                    Width = AutoSize.FillParent,
                    Height = AutoSize.FillParent,
                    Text = StringDecoder.GetString(1410052408),
                    Padding = new EdgeInsets(10, 0, 0, 0),
                    MaxLines = 1,
                }),
                (m_valueText = new TextView
                {
                    ThemeClass = StringDecoder.GetString(1409979106),

                    Width = 30,
                    Height = AutoSize.FillParent,
                    GravityOverride = Gravity.Center,
                    Padding = new EdgeInsets(0, 0, 10, 0),
                    MaxLines = 1,
                })
            };
        }

        /// <summary>
        /// The list reuses rows, so Bind overwrites all three texts for each binding. The value
        /// column is asked from the controller for the binding's action.
        /// </summary>
        public void Bind(QuickController controller, QuickController.CommandBinding binding)
        {
            m_keyText.Text = binding.KeyChar.ToString() ?? string.Empty;
            m_label.Text = binding.Label;
            m_valueText.Text = controller.GetCommandValueText(binding.Action);
        }

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            var theme = GetThemeClass<ThemeData>();
            Background = theme.Background;
        }

        class ThemeData
        {
            public IDrawable Background;
        }
    }

    /// <summary>
    /// Collects path changes into one message. The first path after a flush creates the list and
    /// hands Flush to PostedCallback. Later paths only append while the list exists.
    /// </summary>
    sealed class DroppedFileNotifier
    {
        public List<string> pendingFiles;
        public QuickControlBar owner;
        public Action flushAction;

        internal void Queue(string path)
        {
            if (pendingFiles != null)
            {
                pendingFiles.Add(path);
                return;
            }
            pendingFiles = new List<string>() { path };
            // The delegate is created once and cached in flushAction, so every batch posts the
            // same Flush instance.
            PostedCallback.Invoke(flushAction ?? (flushAction = Flush));
        }

        /// <summary>
        /// One file reports its name without extension. Otherwise, a batch of exactly one file of
        /// the first kind plus only files of the second kind reports that file's name and the count
        /// of the others. Anything else reports the total count.
        /// </summary>
        internal void Flush()
        {
            if (pendingFiles == null)
                return;

            if (pendingFiles.Count == 1)
            {
                owner.SetCommandResult(string.Format(StringDecoder.GetString(1409920379), Path.GetFileNameWithoutExtension(pendingFiles[0])), LogLevel.Info);
            }
            else
            {
                int firstKindCount = pendingFiles.Count(x => AppEnvironment.GetFileKind(x) == StringDecoder.GetString(1410053098));
                int otherKindCount = pendingFiles.Count(x => AppEnvironment.GetFileKind(x) == StringDecoder.GetString(1409985140));
                // Example: one first-kind file plus three second-kind files gives the second
                // format with count 3. Two first-kind files fall through to the total-count
                // message with 4.
                if (firstKindCount == 1 && firstKindCount + otherKindCount == pendingFiles.Count)
                {
                    string first = pendingFiles.First(x => AppEnvironment.GetFileKind(x) == StringDecoder.GetString(1410053098));
                    // A count of exactly 1 picks the first format, and larger counts pick the
                    // second.
                    if (otherKindCount == 1)
                    {
                        owner.SetCommandResult(string.Format(Localizer.Translate(StringDecoder.GetString(1409920395), null), Path.GetFileNameWithoutExtension(first), otherKindCount), LogLevel.Info);
                    }
                    else
                    {
                        owner.SetCommandResult(string.Format(Localizer.Translate(StringDecoder.GetString(1409920416), null), Path.GetFileNameWithoutExtension(first), otherKindCount), LogLevel.Info);
                    }
                }
                else
                {
                    owner.SetCommandResult(string.Format(StringDecoder.GetString(1409920444), pendingFiles.Count), LogLevel.Info);
                }
            }
            // Clearing the list lets the next Queue call start a new batch and post again.
            pendingFiles = null;
        }
    }

    /// <summary>
    /// The command list popup. It forwards keyboard input to the quick controller and, when entry
    /// was started by touch, adds an on-screen keypad.
    /// </summary>
    sealed class CommandListPopup : ListPopup<QuickController.CommandBinding>
    {
        QuickControlBar m_owner;

        public CommandListPopup(QuickControlBar owner, string title) : base(title)
        {
            m_owner = owner;
            (Client as ViewHost).RegisterKeyboardFilter(
                (k) =>
                {
                    // Return releases are dropped. Return presses and all other key events still
                    // reach the controller.
                    if (k.EventKind == KeyEventKind.Release && k.KeyCode==KeyCode.Return)
                        return;
                    m_owner.m_quickController.HandleKey(k);
                },
                false,
                0
            );
            // OnTouch on the bar sets suppression, so touch-started entry gets the keypad at the
            // bottom.
            if (m_owner.m_quickController.IsSuppressed())
            {
                var keypad = new KeypadLayout();
                keypad.GravityOverride = Gravity.Bottom;
                keypad.KeyPressed = OnKeypadKey;
                SetBottomView(keypad);
            }
        }

        protected override View CreateItemView(QuickController.CommandBinding binding)
        {
            // Reuses a row from the list when one is available and creates a new row otherwise.
            // Either way Bind refreshes its content.
            var control = GetList().GetReusableView<CommandRowView>();
            if (control == null)
            {
                control = new CommandRowView();
            }
            control.Bind(m_owner.m_quickController, binding);
            return control;
        }

        protected override void OnDidClose()
        {
            // Saves the typed text before switching to Inactive, so OnCommandChosen can restore it
            // to the controller.
            m_owner.SetSavedFilter(m_owner.m_quickController.GetEntryText());
            m_owner.m_quickController.SetMode(QuickController.InputMode.Inactive);
            base.OnDidClose();
        }

        void OnKeypadKey(Key key)
        {
            m_owner.m_quickController.HandleKey(key);
        }
    }

    /// <summary>
    /// Theme values read in OnLoadTheme. Only the background drawable is used.
    /// </summary>
    class ThemeData
    {
        public IDrawable Background;
    }
}
