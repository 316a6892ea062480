using System;
using System.Collections.Generic;
using Topten.JsonKit;
using Topten.GuiKit;

sealed class UpdateNoticeView : ThemedLinearLayout
{
    LicenseInfo license;
    Button agreeButton;

    public UpdateNoticeView(LicenseInfo info)
    {
        license = info;
        // TrialExpiry is read with .Value, so a license without an expiry throws here before any
        // view is built.
        DateTime expiry = UnixTime.FromUnixMilliseconds(info.TrialExpiry.Value).ToLocalTime();
        string name = AppEnvironment.documentsFolderName;
        // Only the Trial and Demo formats add a suffix to the name; any other format shows the
        // plain documents folder name.
        switch (AppEnvironment.GetFormatFromDocument(license))
        {
            case FeatureFlag.Trial:
                name += StringDecoder.GetString(1409978511);
                break;

            case FeatureFlag.Demo:
                name += StringDecoder.GetString(1409978526);
                break;
        }
        Gravity = Gravity.CenterHorizontal;
        Padding = new EdgeInsets(10);
        InitSubViews = 
        [
            new ThemedLinearLayout.ThemedImageView(),
            new TextView { ThemeClass = StringDecoder.GetString(1410014517), Text = string.Format(Localizer.Translate(StringDecoder.GetString(1409978538), null), name), MarginTop = 15},
            new TextView 
            { 
                Text = string.Format(Localizer.Translate(StringDecoder.GetString(1409978570), null), name, expiry),
                MarginTop = 15, MarginLeft = 30, MarginRight = 30, Gravity = Gravity.Centre
            }, 
            new LinearLayout(Orientation.Horizontal) 
            { 
                MarginTop = 40, 
                Spacing = 10,
 
                Width = AutoSize.WrapContent, 
                Height = AutoSize.WrapContent, 
                InitSubViews = 
                [
                    agreeButton = new Button(string.Empty) 
                    { 
                        IsDefault = true,
                        Width = 200, 
                        Click = Agree,
                        Enabled = false,
                    }
                ]
            },
            new TextView { ThemeClass = StringDecoder.GetString(1410013939), Text = Localizer.Translate(StringDecoder.GetString(1409979265), null), Gravity = Gravity.Centre, MarginTop = 40},
            new FrameLayout { Height = AutoSize.FillParent, },
            new ThemedTextView(Localizer.Translate(StringDecoder.GetString(1410000486), null)),
            new LinearLayout(Orientation.Horizontal) 
            {
                Padding = new EdgeInsets(10),
                Height = 48,
                Spacing = 10,
                Width = AutoSize.WrapContent, 
                InitSubViews =
                [
                    new Button(Localizer.Translate(StringDecoder.GetString(1409979370), null)) { Width = 160, Click = OnGotIt },
                    new Button(Localizer.Translate(StringDecoder.GetString(1409978888), null)) { Click = () => Platform.OpenURL(StringDecoder.GetString(1409981786)), Width = 160 }, 
                    new Button(Localizer.Translate(StringDecoder.GetString(1410000555), null)) { Click = () => Platform.OpenURL(StringDecoder.GetString(1410000741)), Width = 160 }, 
                ],
            }
        ];

        ShowLicense();
    }

    /// <summary>
    /// Async void, so the constructor returns before the check finishes; exceptions are caught here
    /// because none can reach a caller.
    /// </summary>
    async void ShowLicense()
    {
        // Flag bit 0 clear means no license check is needed, so the agree button is enabled at
        // once and no async work starts.
        if ((license.Flags & 1) == 0)
        {
            agreeButton.Text = Localizer.Translate(StringDecoder.GetString(1410046953), null);
            agreeButton.Enabled = true;
            return;
        }

        // Until the check completes the button stays disabled, so Agree cannot run for an
        // unverified license.
        agreeButton.Text = Localizer.Translate(StringDecoder.GetString(1409978482), null);
        agreeButton.Enabled = false;

        try
        {
            // Verify the license before allowing the user to continue
            await LicenseManager.Instance.CheckLicenseAsync(license);

            agreeButton.Text = Localizer.Translate(StringDecoder.GetString(1410046953), null);
            agreeButton.Enabled = true;
            agreeButton.TakeFocus(false);
        }
        catch (Exception x)
        {
            // On failure the button stays disabled with its waiting text, so the user cannot agree
            // but can still leave through the other buttons.
            MessageBox.Error(x);
        }
    }

    void Agree()
    {
        // The license becomes the current document before the modal ends, so whatever follows the
        // modal sees it.
        AppEnvironment.SetCurrentDocument(license);
        content.EndModal(false);
    }

    void OnGotIt()
    {
        content.SetPanel(new DialogResult(true));
    }
}

/// <summary>
/// A text field for entering a number with a spinner
/// </summary>
public class SpinnerNumberField : TextField
{
    private string MarkupString;

    /// <summary>
    /// Create a SpinnerNumberField
    /// </summary>
    public SpinnerNumberField()
    {
        Width = 60;
        HasSpinner = true;
    }

    /// <summary>
    /// Text shown in place of negative values
    /// </summary>
    public string GetTag() => MarkupString;

    /// <summary>
    /// Set the text shown in place of negative values
    /// </summary>
    public void SetTag(string value)
    {
        MarkupString = value;
    }

    /// <summary>
    /// Convert the edited text into an int
    /// </summary>
    public int ParseValue()
    {
        if (int.TryParse(Text, out int v))
            return v;

        // With no tag, unparsable text reads as 0; with a tag it reads as -1, which SetValue then
        // shows as the tag.
        if (GetTag() == null)
            return 0;

        return -1;
    }

    /// <summary>
    /// Set the text from a value
    /// </summary>
    public void SetValue(int id)
    {
        // A negative value shows the tag text instead of a number, and only when a tag is set.
        if (GetTag() != null && id < 0)
        {
            Text = GetTag();
            return;
        }

        // Values outside 0..127 are clamped, so a spinner step down from 0 (to -1) gives 0, and
        // 128 gives 127.
        if (id < 0)
            id = 0;
        else if (id > 127)
            id = 127;

        Text = id.ToString();
    }

    /// <summary>
    /// Set the text from a value and notify the change
    /// </summary>
    public void SetValueAndNotify(int id, bool final)
    {
        SetValue(id);
        // The final flag is not used; every call raises the change notification.
        OnTextChanged();
    }

    /// <summary>
    /// Normalize the text when the focus presence is cleared
    /// </summary>
    protected override void OnFocusPresenceChanged()
    {
        // Leaving the field rewrites the text in its normal form, e.g. "abc" with no tag becomes
        // "0" and "300" becomes "127".
        if (ActiveFocusPresence == Presence.Absent)
        {
            SetValue(ParseValue());
        }

        base.OnFocusPresenceChanged();
    }

    /// <summary>
    /// Increment/decrement the value with the spinner
    /// </summary>
    protected override void OnSpinner(int count)
    {
        // Parsing first lets a tag or bad text act as -1 or 0 before the step, e.g. tag text plus
        // 1 gives 0.
        int v = ParseValue();
        SetValue(v + count);
    }
}

/// <summary>
/// Binding panel item for a rack
/// </summary>
sealed class CustomSourceItem : BindingPanelBase
{
    public CustomSourceItem(AudioMidiRack rack)
        : base(null, null)
    {
        SetHost(rack);
    }

    public override string Title => StringDecoder.GetString(1410072476);
    public override string DisplayValue => Localizer.Translate(StringDecoder.GetString(1410065984), null); 
}

/// <summary>
/// JSON persistance for processing analysis results
/// </summary>
sealed class ProcessingReport
{
    [Json("inputs")]
    public List<ChannelMeterState> Inputs;
    [Json("outputs")]
    public List<ChannelMeterState> Outputs;
    [Json("late")]
    public long LateCount;
    [Json("overflow")]
    public long Overflow;
}

/// <summary>
/// Popup that sets the transposition from two played notes
/// </summary>
public sealed class TransposeDialog2 : MessagePopup2
{
    int? initialTranspose;
    RouteConfig route;

    /// <summary>
    /// Create a TransposeDialog2
    /// </summary>
    /// <param name="config">The route to transpose</param>
    public TransposeDialog2(RouteConfig config)
    {
        route = config;

        // The handler is attached while the popup is open and removed in OnDidClose with the same
        // method.
        route.LoadStateEntries(TransposeChanged);

        // Initial text
        SetMessage(Localizer.Translate(StringDecoder.GetString(1410008143), null));
        ShowBriefly();
    }

    /// <summary>
    /// Called when dialog is closed
    /// </summary>
    protected override void OnDidClose()
    {
        route.SaveStateEntries(TransposeChanged);
        // Cleared after detaching, so the popup keeps no reference to the route once closed.
        route = null;
        base.OnDidClose();
    }

    /// <summary>
    /// Called for each incoming MIDI message
    /// </summary>
    void TransposeChanged(MidiMessage m)
    {
        // Messages other than note-on are ignored, so note-offs between the two notes change
        // nothing.
        if (m.IsNoteOn())
        {
            // The first note-on only records its note number; the second sets the transposition
            // and closes.
            if (!initialTranspose.HasValue)
            {
                // Record the first note
                initialTranspose = m.GetData1Value();

                // Prompt for the second note
                SetMessage(Localizer.Translate(StringDecoder.GetString(1410008176), null));
                ShowBriefly();
                return;
            }

            // Apply the difference and close
            route.Transpose = m.GetData1Value() - initialTranspose.Value;
            Close();
        }
    }
}

/// <summary>
/// Base class for plugin port items
/// </summary>
public abstract class PluginItemBase : IJsonWriting, IAliasedChannel, IAudioDevice, IDocumentRef, INamedText
{
    PluginHost parent;

    [Json("name")]
    private string pluginName;
    private string pluginPortName;
    private readonly PrioritizedEvent changedEvent = new();
    private readonly PrioritizedEvent removedEvent = new();
    private ushort channelMask;
    private string aliases;
    private bool enabled = true;
    private bool enableLoopback;
    private readonly Dictionary<object, List<string>> aliasLists = new();

    public abstract bool IsInput();

    /// <summary>
    /// Always active
    /// </summary>
    public bool IsActive() => true;

    /// <summary>
    /// The plugin host of this item
    /// </summary>
    public PluginHost GetDocument() => parent;

    /// <summary>
    /// Set the parent PluginHost
    /// </summary>
    public void SetParent(PluginHost host)
    {
        parent = host;

        // The primary event fires on every parent change; the secondary fires only when the parent
        // is cleared.
        changedEvent.Invoke();
        if (parent == null)
        {
            removedEvent.Invoke();
        }

        // Subclasses are told after both events have fired and the new parent is already stored.
        OnParentChanged();
    }

    /// <summary>
    /// Raise the change event
    /// </summary>
    public void NotifyChanged()
    {
        changedEvent?.Invoke();
    }

    /// <summary>
    /// Called when the parent <see cref="PluginHost"/> has changed
    /// </summary>
    protected virtual void OnParentChanged()
    {
    }

    /// <summary>
    /// Get the name of the plugin to which this item is connected
    /// </summary>
    public string GetName() => pluginName;

    /// <summary>
    /// Set the name of the plugin to which this item is connected
    /// </summary>
    public void SetName(string value)
    {
        pluginName = value;
        // Setting the name raises the same event as NotifyChanged.
        changedEvent.Invoke();
    }

    /// <summary>
    /// Get/Set the name of the plugin port to which this item is connected
    /// </summary>
    [Json("pluginPortName")]
    public string PluginPortName
    {
        get => pluginPortName;
        set => pluginPortName = value;
    }

    #region IJsonWriting Members

    void IJsonWriting.OnJsonWriting(IJsonWriter writer)
    {
        // Save whether this is an input item
        writer.WriteKey(StringDecoder.GetString(1409934786));
        writer.WriteValue(IsInput());
    }

    #endregion

    /// <summary>
    /// Register type for deserialization
    /// </summary>
    public static void RegisterJsonFactory()
    {
        // The factory uses the same key written in OnJsonWriting; true gives MidiOutputPage and
        // false gives EmptyDataProvider.
        Json.RegisterTypeFactory(typeof(PluginItemBase), (r, n) =>
        {
            if (n == StringDecoder.GetString(1409934786))
            {
                return r.ReadLiteral(value =>
                {
                    if ((bool)value)
                        return new MidiOutputPage();
                    else
                        return new EmptyDataProvider();
                });
            }

            // Any other key gives null, so the factory creates nothing from it.
            return null;
        });
    }

    internal virtual void OnInitialize()
    {
    }

    internal virtual void RefreshDependents()
    {
        removedEvent?.Invoke();
    }

    public string DescriptiveName
    {
        get
        {
            // With no parent the name is empty, so the format below never sees a null document.
            if (GetDocument() == null)
                return string.Empty;
            return string.Format(StringDecoder.GetString(1409934786 == 0 ? 0 : 1410009744), GetDocument().GetDisplayName(), GetName());
        }
    }

    string INamedText.GetText() => GetName();

    bool IAudioDevice.Enabled
    {
        get => enabled;
        set => enabled = value;
    }

    bool IAudioDevice.Default
    {
        // A plugin port never serves as a default device, as for a MIDI channel endpoint.
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    bool IAudioDevice.ConnectToMetronome
    {
        // A plugin port carries no metronome sound.
        get => false;
        set { }
    }

    bool IAudioDevice.EnableLoopback
    {
        get => enableLoopback;
        set => enableLoopback = value;
    }

    string IAudioDevice.Aliases
    {
        get => aliases;
        set => aliases = value;
    }

    ushort IAliasedChannel.ChannelMask
    {
        get => channelMask;
        set => channelMask = value;
    }

    // Pad assignments are kept per owner (the routing list that edits them).
    List<string> IAliasedChannel.GetAliasList(object owner)
    {
        return aliasLists.TryGetValue(owner, out var list) ? list : null;
    }

    void IAliasedChannel.SetAliasList(object owner, List<string> list)
    {
        aliasLists[owner] = list;
    }

    // Only a port that owns a MIDI filter (an input page) has one to give.
    MidiFilter IAliasedChannel.GetMidiFilter()
    {
        return (this as IRootedCommandSource)?.GetMidiFilter();
    }

    public PrioritizedEvent GetPrimaryImage() => changedEvent;
    public PrioritizedEvent GetSecondaryImage() => removedEvent;
}

public sealed class AssignmentCollection : NamedItem2
{
    /// <summary>
    /// KeepInstance fills the existing list on load instead of replacing it, so references to
    /// Assignments stay valid.
    /// </summary>
    [Json("assignments", KeepInstance = true)]
    public List<MidiPortSettings> Assignments = [];

    /// <summary>
    /// Create an AssignmentCollection
    /// </summary>
    public AssignmentCollection()
    {
    }
}
