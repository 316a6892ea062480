/*
 * An options page that edits the app's MIDI input and output port lists in a routing list panel,
 * along with a list of search paths. The panel works on JSON clones from GetAllItems, so the live
 * lists change only in ApplyChanges. ApplyChanges checks names for duplicates, saves the search
 * paths, may ask for confirmation, then replaces both port lists and persists state. CreateLayout
 * records whether any output port was already bound to a matching device, so the prompt appears
 * only when such a device is newly added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using Topten.JsonKit;

internal sealed class MidiOptionsPage : OptionsPage, RoutingListPanel.IRoutingHost
{
    private bool _hadMatchingDevice;
    private RoutingListPanel _list = new RoutingListPanel();
    /// <summary>
    /// Parsed once when the page is built: the stored value, or the default root if none is stored,
    /// split on the platform path separator with empty entries dropped.
    /// </summary>
    private List<string> _searchPaths = (AppHost.GetInstance().GetSearchPathValue() ?? AppHost.GetDefaultSearchRoot()).Split(System.IO.Path.PathSeparator, StringSplitOptions.RemoveEmptyEntries).ToList();

    public MidiOptionsPage()
        : base(Localizer.Translate(StringDecoder.GetString(1410065927), null))
    {
    }

    public bool CanAdd() => true;

    public bool CanAddBlank() => true;

    public bool SupportsDefault(bool value)
    {
        return value;
    }

    public bool ShowAliases() => true;

    public bool SupportsMultiValue() => true;

    public bool ShowEnabled() => true;

    public bool SupportsLoopback() => true;

    public IEnumerable<IAliasedChannel> GetAllItems()
    {
        // Inputs come first, then outputs. Edits in the panel go to these copies rather than to
        // the live port objects.
        return AppHost.GetInstance().GetMidiInputPorts().Select<MidiRoute, IAliasedChannel>(x => Json.Clone(x))
            .Concat(AppHost.GetInstance().GetMidiOutputPorts().Select<ChannelRouter, IAliasedChannel>(x => Json.Clone(x)));
    }

    public IAliasedChannel CreateItem(bool midi)
    {
        // True creates an input route and false an output router, matching how ApplyChanges splits
        // the items with OfType.
        if (midi)
        {
            return new MidiRoute();
        }
        return new ChannelRouter();
    }

    public string ClipboardFormat() => StringDecoder.GetString(1409941603);

    /// <summary>
    /// The MIDI devices the session's ports of that direction are bound to; a device id is its own label.
    /// </summary>
    public IEnumerable<string> GetPadNames(bool isInput)
    {
        var ports = isInput ? AppHost.GetInstance().GetMidiInputPorts().Cast<MidiDeviceBase>() : AppHost.GetInstance().GetMidiOutputPorts().Cast<MidiDeviceBase>();
        // Distinct drops repeats when several ports are bound to the same device.
        return ports.SelectMany(x => x.GetMidiDevices()).Distinct();
    }

    public string GetAliasLabel(bool isInput, string alias) => alias;

    public Type GetItemType() => typeof(MidiDeviceBase);

    public override void OnDidLoad()
    {
        AppHost.GetInstance();
        _list.Load(null, ((OptionsWindow)OptionsDialog).target as IAliasedChannel);
    }

    public override void OnDidAppear()
    {
        _list.RestoreFocus();
        base.OnDidAppear();
    }

    public override View CreateLayout()
    {
        var layout = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20d, -5d, 10d, 10d),
            Spacing = 5d,
            InitSubViews = new View[]
            {
                new OffsetLabel(Localizer.Translate(StringDecoder.GetString(1410065927), null)),
                _list.BuildView(this),
                new AutoSizedTextView(Localizer.Translate(StringDecoder.GetString(1409941624), null))
                {
                    // The extra text is shown only in wizard mode.
                    Gone = !OptionsDialog.WizardMode,
                },
            },
        };

        // Finds the panel's button bar by id, puts the search-path button first, and inserts a
        // spacer that fills the parent's width after it.
        var buttonBar = layout.FindViewById(StringDecoder.GetString(1410015475));
        buttonBar.SubViews.Insert(0, new Button(StringDecoder.GetString(1409942290)) { Click = OnEditSearchPaths });
        buttonBar.SubViews.Insert(1, new View() { Width = AutoSize.FillParent });

        // Taken from the live output ports when the layout is built, before any edit, and compared
        // against the edited list in ApplyChanges.
        _hadMatchingDevice = AppHost.GetInstance().GetMidiOutputPorts().Any(x => x.GetMidiDevices().Any(y => IsMatchingDevice(y)));
        return layout;
    }

    private IEnumerable<string> GetDeviceNames(MidiDeviceBase device)
    {
        // Yields the name and then each alias, so both take part in the duplicate check.
        yield return device.GetName();
        foreach (var alias in device.SplitAliases())
        {
            yield return alias;
        }
    }

    private void ValidateUnique(bool midi, IEnumerable<MidiDeviceBase> devices)
    {
        // Only enabled devices are checked, and a name or alias counted twice fails, even within
        // one device. For example, enabled ports A and B, where B has alias A, give A twice, so
        // the error names A.
        var duplicate = devices
            .Where(x => x.Enabled)
            .SelectMany(x => GetDeviceNames(x))
            .GroupBy(x => x)
            .Where(g => g.Skip(1).Any())
            .FirstOrDefault();

        if (duplicate != null)
        {
            throw new ValidationError(string.Format(Localizer.Translate(StringDecoder.GetString(1409942313), null),
                midi ? Localizer.Translate(StringDecoder.GetString(1410064721), null) : Localizer.Translate(StringDecoder.GetString(1410047813), null),
                duplicate.First()), null);
        }
    }

    private static bool IsMatchingDevice(string name)
    {
        return name.Contains(StringDecoder.GetString(1409942364)) && name.Contains(StringDecoder.GetString(1409942380));
    }

    public override void ApplyChanges()
    {
        ValidateUnique(true, _list.GetItems().OfType<MidiRoute>());
        ValidateUnique(false, _list.GetItems().OfType<ChannelRouter>());

        if (_searchPaths != null)
        {
            AppHost.GetInstance().SetSearchPath(string.Join(System.IO.Path.PathSeparator, _searchPaths));
        }

        // Prompts only if no output port matched when the page opened and the edited outputs now
        // do. Declining throws OperationCanceledException after the search path is saved but
        // before either port list changes.
        if (!_hadMatchingDevice)
        {
            if (_list.GetItems().OfType<ChannelRouter>().Any(x => x.GetMidiDevices().Any(y => IsMatchingDevice(y)))
                && !MessageBox.PromptYesNo(Localizer.Translate(StringDecoder.GetString(1409942393), null)))
            {
                throw new OperationCanceledException();
            }
        }

        var app = AppHost.GetInstance();
        // Both lists are cleared and refilled from the panel, so removed items drop out and the
        // order follows the panel.
        app.GetMidiInputPorts().Clear();
        app.GetMidiInputPorts().AddRange(_list.GetItems().OfType<MidiRoute>());
        app.GetMidiOutputPorts().Clear();
        app.GetMidiOutputPorts().AddRange(_list.GetItems().OfType<ChannelRouter>());
        AppHost.GetInstance().SavePersistedState();
    }

    private void OnEditSearchPaths()
    {
        // The dialog gets only the devices of enabled output routers. Its paths replace the page's
        // only if it returns true, and they are stored only by ApplyChanges.
        var dialog = new SearchPathDialog(
            _list.GetItems().OfType<ChannelRouter>().Where(x => x.Enabled).SelectMany(x => x.GetMidiDevices()).ToList(),
            _searchPaths);
        if (dialog.DoModal())
        {
            _searchPaths = dialog.SelectedPaths.ToList();
        }
    }
}
