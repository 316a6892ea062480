/*
 * Sends the application's default AppLogger output to an optional Win32 console window and an
 * optional log file, and holds several GuiKit windows and dialogs plus two small JSON records. A
 * semicolon-separated set of enabled flags switches each output on or off. LogController's
 * constructor installs a writer delegate on the default logger. SetEnabledFlags replaces the flag
 * set and invokes TaskScheduler, whose registered action re-reads the console flag and calls
 * UpdateState to open or close the file and to allocate or free the console. PluginEditorWindow
 * hosts a plugin editor view and keeps its placement and detached state in the host's UISettings,
 * while the two dialogs copy model values into controls when built and write them back only in
 * OnOK.
 */
using System;
using Cantabile;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Topten.GuiKit;
using Topten.JsonKit;

/// <summary>
/// A simple log file that can optionally create a console window
/// </summary>
sealed class LogController : IDisposable
{
    /// <summary>
    /// Set only after AllocConsole succeeds and cleared after FreeConsole, so a repeated
    /// EnableConsole or DisableConsole call does nothing.
    /// </summary>
    bool _consoleAllocated; // Console window created
    string _logPath;
    /// <summary>
    /// Actions added here run when SetEnabledFlags calls Invoke; the constructor registers one,
    /// with a second argument of 0, that refreshes the console flag and calls UpdateState.
    /// </summary>
    public PrioritizedEvent TaskScheduler;
    /// <summary>
    /// Null whenever no log file is open; the writer delegate and FlushLog check for null, so
    /// closing the file simply stops file output.
    /// </summary>
    FileStream _logFile;
    /// <summary>
    /// Exact-match set of flag names; it starts empty, so no flag is enabled until SetEnabledFlags
    /// is called.
    /// </summary>
    HashSet<string> _enabledFlags;

    /// <summary>
    /// Win32 calls to create/destroy console window
    /// </summary>
    [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern Boolean AllocConsole();

    [DllImport("kernel32.dll", EntryPoint = "FreeConsole")]
    [return: MarshalAs(UnmanagedType.Bool)]
    static extern Boolean FreeConsole();

    #region IDisposable

    /// <summary>
    /// Wires the flag scheduler first and the logger second; the writer delegate reads both the
    /// captured consoleEnabled local and _logFile at the moment of each message.
    /// </summary>
    public LogController()
    {
        TaskScheduler = new PrioritizedEvent();
        _enabledFlags = new HashSet<string>();

        // Track if console enabled/disabled
        bool consoleEnabled = IsFlagEnabled(StringDecoder.GetString(1410011728));
        // The flag set is still empty here, so this first call closes any log file and leaves the
        // console disabled.
        UpdateState();
        // The lambda writes the captured local consoleEnabled, which the writer below reads, so
        // console output only follows the flag after SetEnabledFlags fires TaskScheduler.
        TaskScheduler.AddAction(() =>
        {
            consoleEnabled = IsFlagEnabled(StringDecoder.GetString(1410011728));
            UpdateState();
        }, 0);

        // Installing a fresh default logger sends later messages from AppLogger.GetDefault()
        // through the delegate below, to the console, the file, both or neither, depending on
        // state at the time of each call.
        AppLogger.SetDefault(new AppLogger());
        // Each message is formatted once by logger.Format and the same text goes to both outputs.
        // File writes are UTF-8 with Environment.NewLine appended, and the stream is flushed at
        // once only for levels comparing less than or equal to LogLevel.Warning; other text stays
        // in the FileStream buffer until a later flush or close.
        AppLogger.GetDefault().Writer = (AppLogger logger, LogLevel level, string message) =>
        {
            // Format message
            var text = logger.Format(level, message);

            // Write to console if enabled
            if (consoleEnabled)
            {
                // Save current color
                var oldColor = System.Console.ForegroundColor;

                // Set color based on level
                switch (level)
                {
                    // Error is red, Warning yellow and Info green; any other level falls to gray,
                    // and the previous color is restored after the line is written.
                    case LogLevel.Error:
                        System.Console.ForegroundColor = ConsoleColor.Red;
                        break;
                    case LogLevel.Warning:
                        System.Console.ForegroundColor = ConsoleColor.Yellow;
                        break;
                    case LogLevel.Info:
                        System.Console.ForegroundColor = ConsoleColor.Green;
                        break;
                    default:
                        System.Console.ForegroundColor = ConsoleColor.Gray;
                        break;
                }

                // Write message
                System.Console.WriteLine(text);

                // Restore color
                System.Console.ForegroundColor = oldColor;
            }

            // Log to file
            if (_logFile != null)
            {
                // Write buffer
                _logFile.Write(Encoding.UTF8.GetBytes(text + Environment.NewLine));

                // Flush
                if (level <= LogLevel.Warning)
                    _logFile.Flush();
            }
        };
    }

    /// <summary>
    /// Releases the log file through CloseLogFile, which also nulls the field, so messages logged
    /// after disposal skip file output; the console state is left as it is.
    /// </summary>
    public void Dispose()
    {
        CloseLogFile();
    }

    #endregion

    #region Logging file
    /// <summary>
    /// Does nothing if a file is already open or no path is set. FileMode.Create truncates an
    /// existing file at the path, so each open starts a fresh log, and FileShare.Read lets other
    /// processes read it while it is being written.
    /// </summary>
    public void OpenLogFile()
    {
        if (_logFile == null && !string.IsNullOrEmpty(GetLogPath()))
        {
            _logFile = new FileStream(GetLogPath(), System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.Read);
        }
    }

    /// <summary>
    /// Works when no file is open because of the null-conditional; nulling the field is what makes
    /// the writer skip file output and lets OpenLogFile open again.
    /// </summary>
    public void CloseLogFile()
    {
        _logFile?.Dispose();
        _logFile = null;
    }

    /// <summary>
    /// Writes out text the writer delegate left buffered for levels it does not flush immediately;
    /// does nothing when no file is open.
    /// </summary>
    public void FlushLog()
    {
        _logFile?.Flush();
    }

    public bool IsLogOpen()
    {
        return _logFile != null;
    }
    #endregion

    #region Console Window

    /// <summary>
    /// Returns without change if a console is already allocated or AllocConsole fails.
    /// </summary>
    public void EnableConsole()
    {
        // Already visible?
        if (_consoleAllocated)
            return;

        // Allocate a console window
        if (!AllocConsole())
            return;

        _consoleAllocated = true;

        // After AllocConsole the Console streams are re-created over the new console's standard
        // handles, with AutoFlush on output and error, so Console.WriteLine in the logger reaches
        // the window without explicit flushes.
        System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
        System.Console.SetError(new StreamWriter(System.Console.OpenStandardError()) { AutoFlush = true });
        System.Console.SetIn(new StreamReader(System.Console.OpenStandardInput()));
    }

    /// <summary>
    /// Private; it is reached only through UpdateState.
    /// </summary>
    void DisableConsole()
    {
        // Closing?
        if (_consoleAllocated)
        {
            // Flush before closing
            System.Console.Out.Flush();
            // Both writers are flushed before FreeConsole so that buffered text reaches the window
            // before it is released.
            System.Console.Error.Flush();

            // Free the window
            FreeConsole();

            // Mark as hidden
            _consoleAllocated = false;
        }
    }
    #endregion

    #region Properties
    public string GetLogPath()
    {
        return _logPath;
    }

    /// <summary>
    /// Closing first makes a changed path take effect: OpenLogFile only opens when _logFile is
    /// null, so UpdateState then reopens at the new path if the file flag is set. Example: with
    /// path A open, SetLogPath(B) closes A and opens B.
    /// </summary>
    public void SetLogPath(string path)
    {
        _logPath = path;
        CloseLogFile();
        UpdateState();
    }
    #endregion

    #region Filters

    /// <summary>
    /// Joins the current set with ';', which SetEnabledFlags can read back; entry order follows
    /// HashSet enumeration.
    /// </summary>
    public string GetEnabledFlags() => string.Join(';', _enabledFlags);

    /// <summary>
    /// Splits on ';' and trims each entry, so " a ; b" yields the set {"a", "b"}. Duplicates
    /// collapse, and an empty entry is kept as an empty string. Invoke then runs the scheduler's
    /// actions, which refresh the console flag and call UpdateState.
    /// </summary>
    public void SetEnabledFlags(string flags)
    {
        _enabledFlags = new HashSet<string>(flags.Split(';').Select(x => x.Trim()));
        TaskScheduler.Invoke();
    }

    /// <summary>
    /// Case-sensitive exact match, since the set uses the default string comparer.
    /// </summary>
    public bool IsFlagEnabled(string flag)
    {
        return _enabledFlags.Contains(flag);
    }
    #endregion

    /// <summary>
    /// Applies the flags to both outputs. The file flag uses StringDecoder.GetString(1410011749),
    /// and the console flag uses the same key the constructor watches.
    /// </summary>
    private void UpdateState()
    {
        // Log file
        if (IsFlagEnabled(StringDecoder.GetString(1410011749)))
            OpenLogFile();
        else
            CloseLogFile();

        // Console window
        if (IsFlagEnabled(StringDecoder.GetString(1410011728)))
            EnableConsole();
        else
            DisableConsole();
    }
}

/// <summary>
/// JSON holder for a single string stored under the key "tree".
/// </summary>
sealed class TreeState
{
    [Json("tree")] public string Tree;
}

/// <summary>
/// Window hosting a plugin's editor
/// </summary>
public sealed class PluginEditorWindow : Dialog, IPanelController
{
    PluginEditorView _view;
    PluginHost _host;
    Size _lastSize;
    CommandDispatcher _commandDispatcher;
    BubblingCommandTarget<object> _bubblingTarget;
    bool _changingSize;

    /// <summary>
    /// Creates and opens the window under an hourglass cursor, which the using block disposes when
    /// Open returns or throws.
    /// </summary>
    public static PluginEditorWindow Show(PluginHost host, bool primary)
    {
        using (var wc = new HourGlassCursor())
        {
            var wnd = new PluginEditorWindow(host, primary);
            wnd.Open();
            return wnd;
        }
    }

    /// <summary>
    /// Owner defaults to MainWindow2.Instance; OnWillOpen may clear it from the saved detached
    /// setting before the window shows.
    /// </summary>
    private PluginEditorWindow(PluginHost host, bool primary) : base()
    {
        _host = host;
        Title = _host.GetName();
        Owner = MainWindow2.Instance;
        Content = _view = new PluginEditorView(this, host, primary);
        ShouldConstrainToClientMeasure = false;

        // List mode gets a minimum size here, which OnWillOpen replaces with a width of 450 and
        // the client's measured minimum height.
        if (_view.IsListMode())
        {
            MinimumSize = new Size(320, 160);
        }

        Resizeable = _view.IsResizeEnabled();

        _view.SetScrollBarVisible(false);

        // Saved placement is keyed by the view's theme class name, the same key that OnWillClose
        // and Hide write.
        if (_host.UISettings.ContainsKey(_view.GetThemeClassName()))
        {
            var placement = _host.UISettings[_view.GetThemeClassName()] as string;
            Placement = placement;
        }

        // Set up our own keybindings
        ShortcutKeys = new ShortcutKeys(new[] {
            new ShortcutKey(StringDecoder.GetString(1409964088), StringDecoder.GetString(1409964100)),
            new ShortcutKey(StringDecoder.GetString(1409964063), StringDecoder.GetString(1409953131)),
            new ShortcutKey(StringDecoder.GetString(1409964072), StringDecoder.GetString(1409953160)),
            new ShortcutKey(StringDecoder.GetString(1409953193), StringDecoder.GetString(1409953205)),
            new ShortcutKey(StringDecoder.GetString(1409953236), StringDecoder.GetString(1409953248)),
            new ShortcutKey(StringDecoder.GetString(1409953276), StringDecoder.GetString(1409952776)),
            new ShortcutKey(StringDecoder.GetString(1409952809), StringDecoder.GetString(1410055968)),
            new ShortcutKey(StringDecoder.GetString(1410069573), StringDecoder.GetString(1409952821)),
            new ShortcutKey(StringDecoder.GetString(1409952844), StringDecoder.GetString(1409952856)),
            new ShortcutKey(StringDecoder.GetString(1409984113), StringDecoder.GetString(1409952891)),
            new ShortcutKey(StringDecoder.GetString(1409983361), StringDecoder.GetString(1410057368)),
            new ShortcutKey(StringDecoder.GetString(1409984331), StringDecoder.GetString(1410059400)),
        });
        ShortcutKeys.UpdateMenu(_view.GetOptionsMenu(), false);

        _commandDispatcher = new CommandDispatcher(this);
        // Command routing starts at the view's inactive focused view and climbs from a view to its
        // Superview, from _view or null to this window, and from this window to null, which ends
        // the chain.
        _bubblingTarget = new BubblingCommandTarget<object>()
        {
            GetContext = () => _view.InactiveFocusedView,
            GetOuterContext = (o) => o == this ? null : (o == _view || o == null) ? this : ((View)o).Superview
        };

        // Seeds the size that OnPositionChanged compares against to detect real resizes.
        _lastSize = Size;
    }

    /// <summary>
    /// Returns false for an Alt+F4 key-down and whenever the native plugin view contains focus, and
    /// true for every other key.
    /// </summary>
    protected override bool OnUnhandledPreviewKeyEvent(Key evt)
    {
        // Ignore alt+f4
        if (evt.EventKind == KeyEventKind.KeyDown && evt.KeyCode == KeyCode.F4 && Keyboard.IsKeyPressed(KeyCode.Alt))
        {
            return false;
        }

        // Send keystrokes to the child window
        if (_view?.GetNativeView()?.DoesContentContainFocus == true)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Always reports the panel as not visible.
    /// </summary>
    bool IPanelController.IsVisible() => false;

    /// <summary>
    /// Ignores the expanded argument and closes the window.
    /// </summary>
    void IPanelController.SetExpanded(bool expanded)
    {
        OnClose();
    }

    void IPanelController.Show()
    {
        Activate();
    }

    void IPanelController.SetTitle(string title)
    {
        Title = title;
    }

    /// <summary>
    /// Stores placement and the detached state (Owner == null) under the theme class name and under
    /// that name plus a suffix key, the same pair OnWillClose writes.
    /// </summary>
    void IPanelController.Hide()
    {
        _host.UISettings[_view.GetThemeClassName()] = Placement;
        _host.UISettings[_view.GetThemeClassName() + StringDecoder.GetString(1409952923)] = Owner == null;
    }

    void IPanelController.Toggle()
    {
        // _changingSize brackets SizeToContent so the resulting OnPositionChanged updates
        // _lastSize without pushing the size back into the view.
        if (_view != null && _view.GetNativeView() != null)
        {
            _changingSize = true;
            SizeToContent();
            _changingSize = false;
        }
    }

    /// <summary>
    /// The view decides the allowed window size for any proposed size.
    /// </summary>
    protected override Size OnConstrainSize(Size size)
    {
        return _view.ProposeSize(size);
    }

    /// <summary>
    /// Acts only on a real size change while the window is open; a move without a resize returns
    /// before base.OnPositionChanged.
    /// </summary>
    protected override void OnPositionChanged()
    {
        if (!IsOpen)
            return;

        // Size changed?
        if (_lastSize == Size)
            return;

        _lastSize = Size;

        if (!_changingSize)
            _view.ApplyLayoutSize(Size);

        base.OnPositionChanged();
    }

    /// <summary>
    /// Adds the deltas to the current size; for example, 400x300 with (20, -10) becomes 420x290.
    /// </summary>
    void IPanelController.SetSize(double width, double height)
    {
        Size = new Size(Size.Width + width, Size.Height + height);
    }

    protected override void OnDidOpen()
    {
        base.OnDidOpen();

        _view?.TakeFocus(true);
    }

    protected override void OnWillOpen()
    {
        if (_view.IsListMode())
        {
            // Height comes from the client's minimum measurement at the current DPI scale; the
            // width is fixed at 450.
            MinimumSize = new Size(450, Client.MeasureSize(DpiScale, MeasureKind.Minimum).Value.Height);
        }

        // When the saved detached value is true, the window opens with no owner and can be
        // minimized, the same state Cmd_Detached produces. The value is cast to bool, which is the
        // type Hide and OnWillClose store.
        if (_host.UISettings.ContainsKey(_view.GetThemeClassName() + StringDecoder.GetString(1409952923)) && (bool)_host.UISettings[_view.GetThemeClassName() + StringDecoder.GetString(1409952923)])
        {
            Owner = null;
            CanMinimize = true;
        }

        base.OnWillOpen();
    }

    /// <summary>
    /// Saves placement and the detached state before the base close, so the constructor and
    /// OnWillOpen restore them next time.
    /// </summary>
    protected override void OnWillClose()
    {
        if (_host != null)
        {
            _host.UISettings[_view.GetThemeClassName()] = Placement;
            _host.UISettings[_view.GetThemeClassName() + StringDecoder.GetString(1409952923)] = Owner == null;
        }

        base.OnWillClose();
    }

    protected override void OnDidClose()
    {
        // Unbinds the view only after the window has fully closed.
        _view.Unbind();

        base.OnDidClose();
    }

    /// <summary>
    /// Toggles between being owned by the main window without a minimize option and being ownerless
    /// with one.
    /// </summary>
    [Command("pluginEditor.detached")]
    void Cmd_Detached()
    {
        if (Owner == null)
        {
            Owner = MainWindow2.Instance;
            CanMinimize = false;
        }
        else
        {
            Owner = null;
            CanMinimize = true;
        }
    }

    /// <summary>
    /// Shows the command ticked while the window is detached.
    /// </summary>
    [CommandState("pluginEditor.detached")]
    CommandState State_Detached()
    {
        return Owner == null ? CommandState.Ticked : CommandState.Enabled;
    }

    /// <summary>
    /// The parameterless target bubbles from the focused view, while the overload below returns the
    /// dispatcher bound to this window whatever the context.
    /// </summary>
    public override ICommandTarget GetCommandTarget()
    {
        return _bubblingTarget;
    }

    public override ICommandTarget GetCommandTarget(string context)
    {
        return _commandDispatcher;
    }
}

/// <summary>
/// Properties dialog for an item - name, aliases, enabled, default, monitor
/// and gain options, loopback and metronome connection.
/// </summary>
sealed class ItemPropertiesDialog : Dialog
{
    PresetPanel.IPresetHost _devicePath;
    INodeTree _alias;
    TextField _aliasName;
    TextField _aliasMaxOccurs;
    CheckBox _chkEnabled;
    CheckBox _chkDefault;
    CheckBox _chkRespondsToMasterGain;
    CheckBox _chkRespondsToSongGain;
    CheckBox _chkShowInMonitor;
    CheckBox _chkIncludeInMasterIndicator;
    CheckBox _chkEnableLoopback;
    CheckBox _chkConnectToMetronome;

    /// <summary>
    /// Called by OnOK with the trimmed name and has to be assigned before OK is pressed; a false
    /// result rejects the name.
    /// </summary>
    public Func<string, bool> IsNameUnique;

    /// <summary>
    /// Each optional control is marked Gone by the same condition that later decides whether it is
    /// loaded here and saved in OnOK, so hidden controls never read or write the model.
    /// </summary>
    public ItemPropertiesDialog(PresetPanel.IPresetHost devicePath, INodeTree alias)
    {
        _devicePath = devicePath;
        _alias = alias;
        // The title is a translated format string filled with one of two translated words, chosen
        // by whether the item is an input.
        Title = string.Format(Localizer.Translate(StringDecoder.GetString(1410012405), null), alias.IsInput() ? Localizer.Translate(StringDecoder.GetString(1410057523), null) : Localizer.Translate(StringDecoder.GetString(1410047824), null));

        Content = new LinearLayout()
        {
            // Setting minimum width otherwise dialog box isn't wide enough for device name
            MinWidth = 320,

            Padding = 10,
            Spacing = 5,
            InitSubViews = new View[] {
                new Label(Localizer.Translate(StringDecoder.GetString(1410012568), null)),
                _aliasName = new TextField() { Width = AutoSize.FillParent },
                new Label(Localizer.Translate(StringDecoder.GetString(1410012936), null)) { Gone = !_devicePath.HasExtraOption() },
                _aliasMaxOccurs = new TextField() { Width = AutoSize.FillParent, Gone = !_devicePath.HasExtraOption() },
                _chkEnabled = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410012977), null)) { MarginTop = -3, Gone = !_devicePath.HasSecondaryOption() },
                _chkDefault = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410012994), null)) { MarginTop = -3, Gone = !_devicePath.IsDefaultAllowed(_alias.IsInput()) },
                _chkRespondsToMasterGain = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410013056), null)) { Width = AutoSize.FillParent, MarginTop = -3, Gone = !(_alias is AudioPort) },
                _chkRespondsToSongGain = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410013089), null)) { Width = AutoSize.FillParent, MarginTop = -3, Gone = !(_alias is AudioPort) },
                _chkShowInMonitor = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410013134), null)) { Width = AutoSize.FillParent, MarginTop = -3, Gone = !(_alias is AudioPort) },
                _chkIncludeInMasterIndicator = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410013161), null)) { Width = AutoSize.FillParent, MarginTop = -3, Gone = !(_alias is AudioPort) },
                _chkEnableLoopback = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410012686), null)) { Width = AutoSize.FillParent, Gone = !(devicePath.ShowsHints() && _alias.IsInput()), MarginTop = -3, },
                _chkConnectToMetronome = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410012711), null)) { Width = AutoSize.FillParent, Gone = !devicePath.AllowsCopy(), MarginTop = -3, },
                new OKCancelButtons()
            }
        };

        _aliasName.Text = _alias.GetName();

        if (_devicePath.HasSecondaryOption())
        {
            _chkEnabled.Checked = _alias.Enabled;
        }

        if (_devicePath.IsDefaultAllowed(_alias.IsInput()))
        {
            _chkDefault.Checked = _alias.Default;
        }

        if (_devicePath.HasExtraOption())
        {
            _aliasMaxOccurs.Text = _alias.Aliases;
        }

        // The gain and monitor options exist only for AudioPort items.
        if (alias is AudioPort a)
        {
            _chkShowInMonitor.Checked = a.ShowInMonitor;
            _chkIncludeInMasterIndicator.Checked = a.IncludeInMasterIndicator;
            _chkRespondsToMasterGain.Checked = a.RespondsToMasterGain;
            _chkRespondsToSongGain.Checked = a.RespondsToSongGain;
        }

        if (!_chkEnableLoopback.Gone)
        {
            _chkEnableLoopback.Checked = _alias.EnableLoopback;
        }

        if (!_chkConnectToMetronome.Gone)
        {
            _chkConnectToMetronome.Checked = _alias.ConnectToMetronome;
        }
    }

    /// <summary>
    /// A blank or whitespace-only name fails the first check, and the uniqueness callback sees the
    /// trimmed name. Nothing is written to the model until both checks pass, so a rejected name
    /// leaves it untouched.
    /// </summary>
    protected override void OnOK()
    {
        string newName = _aliasName.Text?.Trim();
        if (string.IsNullOrEmpty(newName))
        {
            throw new ValidationError(Localizer.Translate(StringDecoder.GetString(1410012743), null), _aliasName);
        }

        if (! IsNameUnique(newName))
        {
            throw new ValidationError(Localizer.Translate(StringDecoder.GetString(1410012768), null), _aliasName);
        }
        
        _alias.SetName(_aliasName.Text.Trim());
        if (_devicePath.HasSecondaryOption())
        {
            _alias.Enabled = _chkEnabled.Checked;
        }

        if (_devicePath.IsDefaultAllowed(_alias.IsInput()))
        {
            _alias.Default = _chkDefault.Checked;
        }

        if (_devicePath.HasExtraOption())
        {
            _alias.Aliases = _aliasMaxOccurs.Text;
        }

        if (_alias is AudioPort a)
        {
            a.ShowInMonitor = _chkShowInMonitor.Checked;
            a.IncludeInMasterIndicator = _chkIncludeInMasterIndicator.Checked;
            a.RespondsToMasterGain = _chkRespondsToMasterGain.Checked;
            a.RespondsToSongGain = _chkRespondsToSongGain.Checked;
        }

        if (!_chkEnableLoopback.Gone)
        {
            _alias.EnableLoopback = _chkEnableLoopback.Checked;
        }

        if (!_chkConnectToMetronome.Gone)
        {
            _alias.ConnectToMetronome = _chkConnectToMetronome.Checked;
        }

        // The base OK runs only after every visible option has been copied back.
        base.OnOK();
    }
}

/// <summary>
/// Metronome settings dialog
/// </summary>
public sealed class MetronomeDialog : Dialog
{
    PluginHost _host;
    RadioButton _modeRadio;
    ComboBox<bool> _switchPresetCombo;
    Label _valueLabel;
    IntegerField _valueField;

    /// <summary>
    /// Reads the mode, the value and the switch-preset setting from the host's plugin instance. The
    /// radio group's SelectedIndex is cast to and from MetronomeMode, so the order of the radio
    /// buttons matches the enum's integer values.
    /// </summary>
    public MetronomeDialog(PluginHost host)
    {
        _host = host;
        Title = Localizer.Translate(StringDecoder.GetString(1409998278), null);

        Content = new LinearLayout()
        {
            Padding = 10,
            Spacing = 8,
            InitSubViews = new View[] {
                new TextView(Localizer.Translate(StringDecoder.GetString(1409998300), null)),
                new TextView(Localizer.Translate(StringDecoder.GetString(1409997868), null)) { Gone = !(_host.GetPluginInstance().GetProcessPrecision() == MetronomeMode.Fixed) },
                new TextView(Localizer.Translate(StringDecoder.GetString(1409998002), null)) { Gone = !(_host.GetPluginInstance().GetProcessPrecision() == MetronomeMode.Variable) },
                new LinearLayout()
                {
                    MarginLeft = 10,
                    Spacing = 4,
                    Height = AutoSize.WrapContent,
                    InitSubViews = new View[] {
                        _modeRadio = new RadioButton(Localizer.Translate(StringDecoder.GetString(1409998642), null)),
                        new TextView(Localizer.Translate(StringDecoder.GetString(1409998669), null)) { MarginLeft = 18, MarginTop = -6 },
                        new RadioButton(Localizer.Translate(StringDecoder.GetString(1409998733), null)) { Changed = UpdateEnabled },
                        new TextView(Localizer.Translate(StringDecoder.GetString(1409998766), null)) { MarginLeft = 18, MarginTop = -6 },
                        new RadioButton(Localizer.Translate(StringDecoder.GetString(1409998375), null)),
                        new TextView(Localizer.Translate(StringDecoder.GetString(1409998393), null)) { MarginLeft = 18, MarginTop = -6 },
                    }
                },
                new GridLayout()
                {
                    MarginTop = 10,
                    Height = AutoSize.WrapContent,
                    RowSpacing = 5,
                    ColumnSpacing = 8,
                    Columns = new GridMetrics[] {
                        new GridMetrics() { size = AutoSize.WrapContent },
                        new GridMetrics() { size = AutoSize.WrapContent },
                    },
                    InitSubViews = new View[] {
                        _valueLabel = new Label(StringDecoder.GetString(1409998509)),
                        _valueField = new IntegerField()
                        {
                            MinValue = 1,
                            Value = _host.GetPluginInstance().GetProcessPrecision() == MetronomeMode.None ? 128 : _host.GetPluginInstance().GetEditorWidth(),
                            HideValueWhenDisabled = true,
                        },
                        new Label(Localizer.Translate(StringDecoder.GetString(1409998543), null)),
                        _switchPresetCombo = new ComboBox<bool>()
                        {
                            Width = 150,
                            FormatItem = (value) => value ? Localizer.Translate(StringDecoder.GetString(1409997504), null) : Localizer.Translate(StringDecoder.GetString(1409997476), null),
                            LoadItems = new bool[] { true, false },
                            SelectedItem = _host.IsSwitchPresetOnProgramChange(),
                        },
                    }
                },
                new OKCancelButtons() { MarginTop = 5 }
            }
        };

        // Set after the layout is built so the group shows the saved mode; UpdateEnabled then
        // syncs the value field with it.
        _modeRadio.SelectedIndex = (int)_host.GetPluginInstance().GetProcessPrecision();
        UpdateEnabled();
    }

    /// <summary>
    /// The value field and label are enabled for any mode index except 0, and HideValueWhenDisabled
    /// hides the number while disabled. For a None mode the field starts at 128; otherwise it shows
    /// GetEditorWidth(), never below MinValue 1.
    /// </summary>
    void UpdateEnabled()
    {
        _valueField.Enabled = _valueLabel.Enabled = _modeRadio.SelectedIndex != 0;
    }

    /// <summary>
    /// Writes the mode, then the field value through SetEditorWidth even when index 0 has disabled
    /// it, then the switch-preset choice.
    /// </summary>
    protected override void OnOK()
    {
        _host.GetPluginInstance().SetProcessPrecision((MetronomeMode)_modeRadio.SelectedIndex);
        _host.GetPluginInstance().SetEditorWidth(_valueField.Value);
        _host.SetSwitchPresetOnProgramChange(_switchPresetCombo.SelectedItem);

        base.OnOK();
    }
}

/// <summary>
/// JSON record holding a long sample position, an int frame and an int array under "sample",
/// "frame" and "bytes".
/// </summary>
sealed class FrameRecord
{
    [Json("sample")] public long Sample;
    [Json("frame")] public int Frame;
    [Json("bytes")] public int[] Bytes;
}
