/*
 * Builds a menu that moves a set of binding slots onto a track. Each track of the collection
 * becomes a PluginMenuItem; clicking one moves the slots to it. The "new parameter" entry picks an
 * item, appends it as a track and moves the slots onto it within one command-queue group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile;
using Topten.GuiKit;

public sealed class MoveItemsMenu : Menu
{
    TrackCollection _deviceSet;
    IEnumerable<BindingSlot> _instruments;

    public MoveItemsMenu(TrackCollection deviceSet, IEnumerable<BindingSlot> instruments)
        : base(ResourceStrings.AddClause)
    {
        _deviceSet = deviceSet;
        _instruments = instruments;

        foreach (var p in deviceSet.GetTracks())
        {
            Items.Add(new PluginMenuItem(p));
        }

        // The separator appears only when at least one track was listed, so an empty collection
        // shows just the new-parameter entry.
        if (deviceSet.GetTracks().Any())
        {
            Items.Add(new MenuSeparator());
        }

        Items.Add(new MenuItem(ResourceStrings.NewParameter)
        {
            Clicked = (i) =>
            {
                var newParam = SelectionMenuSection.PickItem();
                // A null pick means nothing was chosen, so no track is added and no group is
                // opened.
                if (newParam == null)
                    return;

                // The group label depends on the slot count: more than one gets the "many
                // instruments" text. Insert and move then sit inside one group.
                _deviceSet.GetCommandQueue().BeginGroup(_instruments.Count() > 1 ? Strings.AssistantModal.AddedNewParameterToManyInstruments : Strings.AssistantModal.AddedNewParameterToInstrument);
                _deviceSet.InsertTrack(-1, newParam);
                _deviceSet.MoveClips(_instruments, newParam, -1);

                // End global undo scope
                _deviceSet.GetCommandQueue().EndGroup();
            },
        });
    }

    protected internal override void OnContainedItemClicked(MenuItem menuItem)
    {
        var item = menuItem as PluginMenuItem;
        // Only track entries act here; other items, such as the new-parameter entry, use their own
        // Clicked handler.
        if (item != null)
        {
            _deviceSet.MoveClips(_instruments, item.GetPlugin(), -1);
        }
    }
}
