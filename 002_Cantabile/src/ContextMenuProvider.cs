/*
 * Builds context menus for a RackInputPorts view. CreateMenu picks the contents from the target.
 * For an audio device it adds a command item, plus an item that shows the source view when the
 * device is searchable. For any other target it builds a background menu from the stored context's
 * document: rack-only items, fixed commands, a searchable list, a colour menu and, on request,
 * layout options. The context comes from the constructor or SetContext, and it must be set before
 * a non-device menu is built or GetRack is called.
 */
using System.Collections.Generic;
using Topten.GuiKit;

sealed class ContextMenuProvider : CommandTarget
{
    /// <summary>
    /// Supplies the document for the background menu and for GetRack. It is null when the
    /// constructor gets no argument and stays null until SetContext.
    /// </summary>
    private RackInputPorts _context;

    public ContextMenuProvider(RackInputPorts context = null)
    {
        _context = context;
    }

    public RackInputPorts GetContext()
    {
        return _context;
    }

    public void SetContext(RackInputPorts context)
    {
        _context = context;
    }

    public override Menu CreateMenu(bool showLayoutOptions, object target = null)
    {
        var menu = new Menu(null);

        // This device branch never reads _context, so it works even when no context is set.
        if (target is IAudioDevice)
        {
            if (target is PatchEndpoint)
            {
                // Uses the same translated title as the else branch; only the command identifier
                // differs for PatchEndpoint targets.
                menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002519), null), StringDecoder.GetString(1410057984)) { Param = target });
            }
            else
            {
                menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002519), null), StringDecoder.GetString(1410002543)) { Param = target });
            }

            if (target is ISearchable)
            {
                menu.Items.Add(new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002563), null), null)
                {
                    Clicked = item => ApplicationView.ShowForSource(target as ISearchable),
                });
            }
        }
        else
        {
            // The leading item and its separator appear only when the context's document is a rack
            // document.
            if (_context.GetDocument().IsRackDocument())
            {
                menu.Items.AddRange(new MenuBase[]
                {
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002580), null), StringDecoder.GetString(1410057984)),
                    new MenuSeparator(),
                });
            }

            menu.Items.AddRange(new MenuBase[]
            {
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002605), null), StringDecoder.GetString(1410002633)),
                new MenuItem(Localizer.Translate(StringDecoder.GetString(1410002658), null), StringDecoder.GetString(1410002687)),
                new MenuSeparator(),
                new ListMenu<ISearchable>(Localizer.Translate(StringDecoder.GetString(1409999121), null), Localizer.Translate(StringDecoder.GetString(1409999141), null), _context)
                {
                    // Picking an entry shows the application view for that searchable. The submenu
                    // is kept even when it has no entries.
                    ItemSelected = item => ApplicationView.ShowForSource(item),
                    KeepEvenIfEmpty = true,
                    PreferText = true,
                },
            });

            menu.Items.AddRange(new MenuBase[]
            {
                new MenuSeparator(),
                new ColorMenu(_context, null, false, null),
            });

            // The layout items are added only when the caller asks for them.
            if (showLayoutOptions)
            {
                menu.Items.AddRange(new MenuBase[]
                {
                    new MenuSeparator(),
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1409999161), null), null)
                    {
                        // The tick is read once, when the menu is built; clicking flips the
                        // document's setting rather than the tick itself.
                        Checked = _context.GetDocument().GetUseSharedWiringLayout(),
                        Clicked = item =>
                        {
                            var doc = _context.GetDocument();
                            doc.SetUseSharedWiringLayout(!doc.GetUseSharedWiringLayout());
                        },
                    },
                    new MenuItem(Localizer.Translate(StringDecoder.GetString(1410011869), null), null)
                    {
                        Clicked = item =>
                        {
                            // If the document is not an AudioMidiRack, the dialog is seeded with
                            // false.
                            var dlg = new ArrangeOptionsDialog((_context.GetDocument() as AudioMidiRack)?.GetUseSharedWiringLayout() ?? false);
                            if (dlg.DoModal())
                            {
                                // The layout is applied only when the dialog is confirmed.
                                MenuLayout.LayoutRack(_context.GetDocument(), true, dlg.BuildOptions());
                            }
                        },
                    },
                });
            }
        }

        return menu;
    }

    protected override AudioMidiRack GetRack()
    {
        // Returns null when the document is not an AudioMidiRack.
        return _context.GetDocument() as AudioMidiRack;
    }

    public override void RefreshMenu()
    {
    }
}
