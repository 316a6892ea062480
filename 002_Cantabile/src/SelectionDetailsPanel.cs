/*
 * Shows three side-by-side groups (tracks, connections and layout) that all display the same
 * BindingSlot. SetSelection hands the slot to each child and subscribes to the slot's change
 * notification. OnSelectionChanged then makes every child resync whenever the slot reports a
 * change.
 */
using Topten.GuiKit;

public sealed class SelectionDetailsPanel : LinearLayout
{
    public SelectionDetailsPanel() : base(Orientation.Horizontal)
    {
        ThemeClass = "sectionBody";
        Padding = new EdgeInsets(10);
        Spacing = 10;
        InitSubViews = new View[]
        {
            new GroupBox(Localizer.Translate("Tracks", null))
            {
                Width=AutoSize.FillParent,
                Height=AutoSize.FillParent,
                ContentView=(trackList=new MenuBuilder()),
            },
            (connectionsGroup=new GroupBox(Localizer.Translate("Connections", null))
            {
                Width=AutoSize.FillParent,
                Height=AutoSize.FillParent,
                ContentView=(routing=new ChannelRouting())
            }),
            new GroupBox(Localizer.Translate("Layout", null))
            {
                Width=AutoSize.FillParent,
                Height=AutoSize.FillParent,
                ContentView=(controllerPanel=new ControllerPanel()),
            },
        };
    }

    public BindingSlot GetSelection()
    {
        return selection;
    }

    public void SetSelection(BindingSlot options)
    {
        // Passing the current slot again does nothing, which keeps the handler from being
        // subscribed twice.
        if (selection != options)
        {
            if (selection!=null)
            {
                // Unsubscribing the outgoing slot stops it from resyncing this panel after it has
                // been replaced.
                selection.RemoveChangedHandler(OnSelectionChanged);
            }

            selection = options;
            trackList.SetSource(options);
            routing.SetSource(options);
            controllerPanel.SetSource(options);
            // A null slot hides the whole panel.
            Gone = selection == null;
            if (selection != null)
            {
                selection.AddChangedHandler(OnSelectionChanged);
            }
        }
    }

    private void OnSelectionChanged()
    {
        // This runs on every change the current slot reports, and all three children resync
        // together.
        trackList.SyncItems();
        routing.SyncItems();
        controllerPanel.SyncItems();
    }

    private BindingSlot selection;
    private MenuBuilder trackList;
    private ChannelRouting routing;
    private ControllerPanel controllerPanel;
    private GroupBox connectionsGroup;
}
