/*
 * Builds the properties dialog for a media player rack from three pages and applies them as one
 * named undo group. The settings page holds a check box for resending controllers. On apply it
 * pushes a self-reversing undo action, but only when the box differs from the player's current
 * state.
 */
using Topten.GuiKit;

public sealed class ItemEditor : PagedDialog
{
    private MediaPlayerRack _rootProcessing;

    public ItemEditor(MediaPlayerRack root, object subject)
    {
        _rootProcessing = root;
        Title = Localizer.Translate(Strings.PropertiesPage_Scene_Title, null);

        // The subject is cast with as, so a page receives null when the subject is not of its
        // type.
        AddPages(new DialogPage[] {
            new MediaPlayerSettingsPage(root),
            new ItemSelectionDialog4(root, subject as MidiPortSettings2),
            new ItemSelectionDialog3(root, subject as ChannelSet)
        });
    }
    
    protected override void ApplyPages()
    {
        // Every page's Apply runs inside the group opened by SubscribeTagged, which closes when
        // the using block ends, so all their changes undo together.
        using (_rootProcessing.GetDocument().GetUndoStack().SubscribeTagged(Localizer.Translate(Strings.PropertiesPage_Scene_Title, null)))
        {
            base.ApplyPages();
        }
    }
}

/// <summary>
/// The media player's general page: whether the player sends its controller values again. Apply
/// goes through the undo stack so the dialog's single undo step reverts it.
/// </summary>
public sealed class MediaPlayerSettingsPage : PagedDialog.DialogPage
{
    private MediaPlayerRack _rack;
    private CheckBox _resendControllers;

    public MediaPlayerSettingsPage(MediaPlayerRack rack) : base(null, null)
    {
        _rack = rack;
        SetName(ResourceString.Placeholder("MediaPlayerSettingsPage.Name"));
        SetView(new LinearLayout(Orientation.Vertical)
        {
            MinWidth = 540,
            MinHeight = 300,
            InitSubViews = new View[]
            {
                (_resendControllers = new CheckBox(ResourceString.Placeholder("MediaPlayerSettingsPage.ResendControllers"))
                {
                    Checked = rack.IsResendControllers(),
                }),
            },
        });
    }

    public override void Apply()
    {
        base.Apply();
        // Comparing first keeps an unchanged box from adding an undo entry.
        if (_resendControllers.Checked != _rack.IsResendControllers())
        {
            _rack.GetDocument().GetUndoStack().Execute(new ResendControllersUndo(_rack, _resendControllers.Checked));
        }
    }

    /// <summary>
    /// Redo and Undo both swap the held value with the player's, so each call reverses the last.
    /// </summary>
    private sealed class ResendControllersUndo : UndoableAction<RackDocument>
    {
        private MediaPlayerRack _rack;
        private bool _value;

        public ResendControllersUndo(MediaPlayerRack rack, bool value)
        {
            _rack = rack;
            _value = value;
        }

        public override void Redo(RackDocument document)
        {
            // Example: the player is off and the action holds true; Redo turns it on and keeps
            // false, and Undo then turns it off and keeps true again.
            var value = _rack.IsResendControllers();
            _rack.SetResendControllers(_value);
            _value = value;
        }

        public override void Undo(RackDocument document)
        {
            Redo(document);
        }
    }
}
