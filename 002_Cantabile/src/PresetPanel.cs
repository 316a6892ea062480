/*
 * Shows a set of presets and their modulation nodes as one flat, sorted list box, and edits that
 * list. Each preset row is followed directly by one row per modulation, and much of the index
 * arithmetic depends on that layout. BuildView has to run first, because it stores the host and
 * creates the list. BindContext then loads the host's presets and keeps a JSON snapshot of them,
 * which HasUnsavedChanges later compares with EnumeratePresets. Channel lists from the host and
 * the per-direction context menus are cached lazily, and InvalidateCoreMidiChannels drops those
 * caches so they are rebuilt on next use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;
using Topten.JsonKit;
using Topten.GuiKit.DataTransfer;

public sealed class PresetPanel
{
    /// <summary>
    /// Only passes the host's presets to SaveChannelSelections, which may give them default channel
    /// assignments; the list box itself is not rebuilt.
    /// </summary>
    public void ReloadPresets()
    {
        SaveChannelSelections(_host.GetPresets().ToList());
    }

    /// <summary>
    /// EnumeratePresets also copies each row's Modulations back into its preset data, so this check
    /// syncs the data as a side effect.
    /// </summary>
    public bool HasUnsavedChanges()
    {
        return _lastSerialized != Json.Format(EnumeratePresets(), JsonOptions.None);
    }

    /// <summary>
    /// The context is stored before PopulateList runs because SaveChannelSelections reads and
    /// writes assignments for _context. The snapshot is taken from the same list object that is
    /// then shown.
    /// </summary>
    public void BindContext(object p, INodeTree selectedControl)
    {
        _context = p;
        var i = _host.GetPresets().ToList();
        _lastSerialized = Json.Format(i, JsonOptions.None);
        PopulateList(i, selectedControl);
    }

    /// <summary>
    /// A null list only redraws the current rows. Otherwise the list box is rebuilt, each preset
    /// row followed by its modulation rows, and the first preset matching the given control by
    /// name, Enabled and IsInput is selected. In both cases SelectionChanged is invoked at the end,
    /// which runs the handler set in BuildView and refreshes the button states.
    /// </summary>
    public void PopulateList(IEnumerable<INodeTree> l, INodeTree selectedControl)
    {
        if (l != null)
        {
            SaveChannelSelections(l);

            _uiControlList.Items.Clear();

            foreach (var p in l.Select(x => new PresetRow(x)))
            {
                _uiControlList.Items.Add(p);
                _uiControlList.Items.AddRange(p.Modulations.Select(x => new ModulationRow(p, x)));
            }

            if (selectedControl != null)
            {
                var j = EnumerableExtensions.FindIndex(_uiControlList.Items, a => a is PresetRow be && be.Data.GetName() == selectedControl.GetName() && be.Data.Enabled == selectedControl.Enabled && be.Data.IsInput() == selectedControl.IsInput());

                if (j >= 0)
                {
                    _uiControlList.SelectedIndex = j;
                }

                // The flag is set even when no row matched; ApplyPendingFocus consumes it once.
                _scrollToSelection = true;
            }
        }
        else
        {
            _uiControlList.UpdateAllItems();
        }

        _uiControlList.SelectionChanged();
    }

    /// <summary>
    /// One-shot: focus is taken at most once per PopulateList call that had a selected control, and
    /// the flag is then cleared.
    /// </summary>
    public void ApplyPendingFocus()
    {
        if (_scrollToSelection)
        {
            _uiControlList.TakeFocus(false);
        }

        _scrollToSelection = false;
    }

    /// <summary>
    /// Clears the cached channels and menus so the new context's channels are fetched on next use.
    /// If the panel has been built, it may assign default channels for the new context, then
    /// empties and refills the list with the same row objects so every row is formatted again
    /// against the new context.
    /// </summary>
    public void UpdateContext(object c)
    {
        _context = c;
        InvalidateCoreMidiChannels();

        if (_uiControlList != null)
        {
            SaveChannelSelections(_uiControlList.Items.OfType<PresetRow>().Select(x => x.Data));

            var v = _uiControlList.Items.ToArray();
            _uiControlList.Items.Clear();
            _uiControlList.Items.AddRange(v);
        }
    }

    /// <summary>
    /// Builds a fresh menu on each call from the entries registered through AddMenuEntry.
    /// </summary>
    private Menu GetAddMenu()
    {
        return new Menu(null) { InitItems = _addItems.Select(a => new MenuItem(a.Text, null) { Clicked = _ => a.Action() }) };
    }
    /// <summary>
    /// Registering any entry makes the Import button visible; it starts hidden in BuildView.
    /// </summary>
    public void AddMenuEntry(string name, Action onAdd)
    {
        _addItems.Add(new MenuEntry() { Text = name, Action = onAdd });
        _uiButtonImport.Gone = false;
    }

    public TextView GetEmptyHint()
    {
        return _uiControlListEmptyMessage;
    }

    /// <summary>
    /// Does nothing without host channel support. It also does nothing if any node of any preset
    /// already has an assignment in the current context, so a single existing assignment skips
    /// every preset. Otherwise each preset's nodes are paired in order with the host's channels for
    /// its direction, up to the shorter count. For example, 3 nodes and 2 channels give nodes 0 and
    /// 1 channels 0 and 1, and node 2 is left alone.
    /// </summary>
    private void SaveChannelSelections(IEnumerable<INodeTree> l)
    {
        if (!_host.HasChannelSupport())
        {
            return;
        }

        if (l.SelectMany(x => x.GetNodes())
            .SelectMany(ch => ch.GetChildren(_context))
            .Any())
        {
            return;
        }

        foreach (var c in l)
        {
            var j = _host.GetChannels(c.IsInput()).ToList();
            var controlChannels = c.GetNodes().ToList();

            for (var i = 0; i < Math.Min(controlChannels.Count, j.Count); i++)
            {
                var k = controlChannels[i].GetParent();
                // Each paired node gets a single record, built from GetParent, whose
                // AssignedChannel is the channel's FirstValue.
                k.AssignedChannel = j[i].FirstValue;
                controlChannels[i].SetChildren(_context, Enumerable.Repeat(k, 1));
            }
        }
    }
    /// <summary>
    /// A lazy iterator: each preset's data receives its row's Modulations only as it is reached, so
    /// callers have to enumerate it fully to sync every preset. Modulation rows are skipped.
    /// </summary>
    public IEnumerable<INodeTree> EnumeratePresets()
    {
        foreach (var c in _uiControlList.Items.OfType<PresetRow>())
        {
            c.Data.SetNodes(c.Modulations);
            yield return c.Data;
        }
    }

    /// <summary>
    /// Backs "Build from the active performance": creates a new root node for the preset that owns
    /// the selection and opens the mapping dialog, which inserts the node as a new modulation if
    /// the dialog is confirmed.
    /// </summary>
    private void AddButtonEditController()
    {
        var c = GetSelectedController();

        if (c == null)
        {
            return;
        }

        StartControllerToParameterMap(c, c.Data.GetRootNode());
    }

    private void AddAddMidi()
    {
        var dialog = new TextAndChoiceDialog(_host.IsNameEditable(), _host.IsValueEditable());
        // Rejects a name that matches an existing preset's name, ignoring case, when that preset
        // has the same input/output choice.
        dialog.Validator = () => !_uiControlList.Items.OfType<PresetRow>().Any(a =>
            string.Compare(a.Data.GetName(), dialog.GetText(), true) == 0
            && a.Data.IsInput() == dialog.GetChoice());

        if (!dialog.DoModal())
        {
            return;
        }

        var row = new PresetRow(_host.GetPresetTemplate(dialog.GetChoice()));
        row.Data.SetName(dialog.GetText());

        // Adds one root node per set bit of the chosen mode, each named after that single bit. A
        // mode with bits 0 and 2 set gives two modulations.
        for (var i = 0; i < 64; i++)
        {
            if (((ulong)dialog.GetSelectedMode() & (1UL << i)) != 0)
            {
                var cc = row.Data.GetRootNode();
                cc.Name = BitmaskDescriber.GetSingleBitName((ChannelArrangement)(1UL << i));
                row.Modulations.Add(cc);
            }
        }

        // The new row is not in the list yet, so AddControl inserts it in sorted position without
        // showing the properties dialog.
        AddControl(row, default);
    }

    /// <summary>
    /// SelectedItem is either a preset row or a modulation row, so at most one branch runs. A
    /// preset is deep-cloned through JSON with Default cleared, so the copy does not take over the
    /// default flag. A modulation is cloned and opened in the mapping dialog under its owning
    /// preset.
    /// </summary>
    private void StartCopy()
    {
        if (_uiControlList.SelectedItem is PresetRow a)
        {
            var control = Json.Clone(a.Data);
            if (control.Default)
            {
                control.Default = false;
            }
            var c = new PresetRow(control);
            AddControl(c, default);
        }

        if (_uiControlList.SelectedItem is ModulationRow ctList)
        {
            StartControllerToParameterMap(GetSelectedController(), Json.Clone(ctList.Modulation));
        }
    }

    /// <summary>
    /// Editing needs the panel enabled and exactly one selected row.
    /// </summary>
    private void StartEdit()
    {
        if (!_enabled)
        {
            return;
        }

        if (_uiControlList.SelectedCount != 1)
        {
            return;
        }

        if (_uiControlList.SelectedItem is PresetRow c)
        {
            // The row is already in the list, so AddControl opens the properties dialog for it and
            // re-sorts it afterwards.
            AddControl(c, default);
        }

        if (_uiControlList.SelectedItem is ModulationRow ctList)
        {
            StartControllerToParameterMap(GetSelectedController(), ctList.Modulation);
        }
    }

    /// <summary>
    /// The modulation format extends the host's preset format, so pasting can tell the two payloads
    /// apart.
    /// </summary>
    private string GetDataFormatMidiCC()
    {
        return _host.GetClipboardFormat() + StringDecoder.GetString(1410012874);
    }

    private void CopyToClipboard()
    {
        var cs = _uiControlList.SelectedItems.OfType<PresetRow>().Select(x => x.Data);

        // Preset rows take priority: if any are selected, modulation rows in the same selection
        // are not copied.
        if (cs.Any())
        {
            var d = new DataBundle();
            var json = Json.Format(cs, JsonOptions.None);

            d.Add(_host.GetClipboardFormat(), json);
            d.SetClipboard();
            return;
        }

        var ccs = _uiControlList.SelectedItems.OfType<ModulationRow>().Select(a => a.Modulation);

        if (ccs.Any())
        {
            var d = new DataBundle();
            var json = Json.Format(ccs, JsonOptions.None);

            d.Add(GetDataFormatMidiCC(), json);
            d.SetClipboard();
        }
    }

    /// <summary>
    /// Copies before deleting, while the selection still holds the rows.
    /// </summary>
    private void CutToClipboard()
    {
        CopyToClipboard();
        DeleteSelected();
    }

    private void PasteFromClipboard()
    {
        var d = DataBundle.FromClipboard();

        if (d.QueryFormat(_host.GetClipboardFormat()))
        {
            // Builds a List of the host's concrete preset type at run time, so the JSON parser
            // creates instances of that type.
            var cas = typeof(List<>).MakeGenericType(new[] { _host.GetPresetType() });
            var all = Json.Parse(d.GetData<string>(_host.GetClipboardFormat()), cas, JsonOptions.None) as System.Collections.IEnumerable;

            var existing = _uiControlList.Items.OfType<PresetRow>().ToList();

            var l = new List<PresetRow>();
            foreach (INodeTree c in all)
            {
                // Default is cleared for each pasted preset whose direction the host's
                // IsDefaultAllowed accepts.
                if (_host.IsDefaultAllowed(c.IsInput()))
                {
                    c.Default = false;
                }
                // Uniqueness is checked with exact, case-sensitive comparison against existing
                // rows, and against presets pasted earlier in this loop because they are added to
                // existing below.
                c.SetName(UniqueNameGenerator.GenerateUniqueName(c.GetName(), n => !existing.Any(x => x.Data.GetName() == n)));

                var cc = new PresetRow(c);
                l.Add(cc);

                // Where to add it
                var insPos = FindInsertIndex(existing, cc);
                // insPos indexes the sorted preset list; it is mapped to that preset's row index
                // in the list box, or the row is appended when insPos is past the end.
                if (insPos >= existing.Count)
                {
                    InsertControl(_uiControlList.Items.Count, cc);
                }
                else
                {
                    InsertControl(_uiControlList.Items.IndexOf(existing[insPos]), cc);
                }

                // Keeps existing sorted and matching the list box for the next pasted item.
                existing.Insert(insPos, cc);
            }

            _uiControlList.SelectedItems = l;
            _invalidateCachedData();

            return;
        }

        // Modulations need an owning preset at or above the selection; without one the paste does
        // nothing.
        if (d.QueryFormat(GetDataFormatMidiCC()))
        {
            var selected = GetSelectedController();

            if (selected != null)
            {
                var cas = typeof(List<>).MakeGenericType(new[] { _host.GetModulationType() });
                var all = Json.Parse(d.GetData<string>(GetDataFormatMidiCC()), cas, JsonOptions.None) as System.Collections.IEnumerable;

                var l = new List<ModulationRow>();
                var pos = _uiControlList.SelectedIndex + 1;
                foreach (INamedNode dest in all)
                {
                    var newControlListEntry = new ModulationRow(selected, dest);
                    l.Add(newControlListEntry);
                    _uiControlList.Items.Insert(pos, newControlListEntry);
                    // The position inside Modulations is the list position minus the preset's row
                    // index minus one. With the preset at row 4 and a selected modulation at row
                    // 6, pos is 7 and the node goes to index 2. This relies on the preset's
                    // modulation rows following it without gaps.
                    selected.Modulations.Insert(pos - _uiControlList.Items.IndexOf(selected) - 1, dest);
                    pos++;
                }

                _uiControlList.SelectedItems = l;
                _invalidateCachedData();
            }
        }
    }

    private void DeleteSelected()
    {
        // Snapshotting with ToList is needed because removing rows changes SelectedItems while
        // iterating. RemoveControl also removes each preset's modulation rows.
        foreach (var c in _uiControlList.SelectedItems.OfType<PresetRow>().ToList())
        {
            RemoveControl(c);
        }

        foreach (var ctList in _uiControlList.SelectedItems.OfType<ModulationRow>().ToList())
        {
            ctList.Preset.Modulations.Remove(ctList.Modulation);
            _uiControlList.Items.Remove(ctList);
        }

        _invalidateCachedData();
    }

    /// <summary>
    /// Moving is offered only for a single modulation row that is not first in its preset, so a
    /// move never crosses the preset row.
    /// </summary>
    private bool IsEnabled_MoveSelectedUp()
    {
        if (_uiControlList.SelectedCount != 1)
        {
            return false;
        }

        if (!(_uiControlList.SelectedItem is ModulationRow v))
        {
            return false;
        }

        return v.Preset.Modulations.IndexOf(v.Modulation) > 0;
    }

    private bool IsEnabled_MoveSelectedDown()
    {
        if (_uiControlList.SelectedCount != 1)
        {
            return false;
        }

        if (!(_uiControlList.SelectedItem is ModulationRow v))
        {
            return false;
        }

        // Allowed only when the modulation is not last in its preset.
        return v.Preset.Modulations.IndexOf(v.Modulation) + 1 < v.Preset.Modulations.Count;
    }

    private void MoveSelectedUp()
    {
        if (_uiControlList.SelectedItem is ModulationRow a)
        {
            var i = a.Preset.Modulations.IndexOf(a.Modulation);
            // The modulation list and the list box move by one together, because a preset's
            // modulation rows are contiguous and in the same order as Modulations.
            ListExtensions.MoveItem(a.Preset.Modulations, i, i - 1);
            _uiControlList.Items.Move(_uiControlList.SelectedIndex, _uiControlList.SelectedIndex - 1);
            _invalidateCachedData();
        }
    }

    private void MoveSelectedDown()
    {
        if (_uiControlList.SelectedItem is ModulationRow a)
        {
            var i = a.Preset.Modulations.IndexOf(a.Modulation);
            ListExtensions.MoveItem(a.Preset.Modulations, i, i + 1);
            _uiControlList.Items.Move(_uiControlList.SelectedIndex, _uiControlList.SelectedIndex + 1);
            _invalidateCachedData();
        }
    }

    /// <summary>
    /// Serves both edit and insert. A row already in the list gets the properties dialog first, and
    /// cancelling leaves everything unchanged. A new row is inserted without a dialog. Afterwards
    /// the row is placed in sorted order. For example, with [A, B, C] and B renamed to "Z": its
    /// index is 1, the others are [A, C], the new position is 2, so B is removed and appended. If B
    /// is renamed to "Bb", the position stays 1 and the row is only refreshed.
    /// </summary>
    private void AddControl(PresetRow editControl, ChannelArrangement defaultCC)
    {
        var existingTypes = _uiControlList.Items.OfType<PresetRow>().ToList();

        var midiControlIndex = existingTypes.IndexOf(editControl);

        if (midiControlIndex >= 0)
        {
            var d = new ItemPropertiesDialog(_host, editControl.Data);

            // Names clash ignoring case, only with other rows of the same direction, and never
            // with the row being edited.
            d.IsNameUnique = nm =>
            {
                return !_uiControlList.Items.OfType<PresetRow>().Any(a =>
                    a != editControl
                    && string.Compare(a.Data.GetName(), nm, true) == 0
                    && a.Data.IsInput() == editControl.Data.IsInput());
            };

            if (!d.DoModal())
            {
                return;
            }
        }

        // If it's the default, clear default on all others of the same kind
        if (editControl.Data.Default)
        {
            // Exclusivity is by runtime type of the data, not by direction.
            foreach (var i in existingTypes.Where(a => a.Data.GetType() == editControl.Data.GetType() && a.Data != editControl.Data && a.Data.Default))
            {
                i.Data.Default = false;
                _uiControlList.UpdateItem(i);
            }
        }

        // New presets without nodes get one root node per set bit of defaultCC. They go into the
        // row's Modulations and reach the data only through EnumeratePresets.
        if ((midiControlIndex < 0) && !editControl.Data.GetNodes().Any())
        {
            for (var i = 0; i < 64; i++)
            {
                if (((ulong)defaultCC & (1UL << i)) != 0)
                {
                    var ccRef = editControl.Data.GetRootNode();
                    ccRef.Name = BitmaskDescriber.GetSingleBitName((ChannelArrangement)(1UL << i));
                    editControl.Modulations.Add(ccRef);
                }
            }
        }

        // Remove this one from the list
        existingTypes.Remove(editControl);

        // Where to add it
        var insertPos = FindInsertIndex(existingTypes, editControl);

        // Insert it
        if (insertPos == midiControlIndex)
        {
            // Refresh only, don't move
            _uiControlList.UpdateItemAt(_uiControlList.Items.IndexOf(editControl));
        }
        else
        {
            // Remove original
            if (midiControlIndex >= 0)
            {
                // Removing first is safe because the insert target below is looked up by row
                // object, not by a stored index.
                RemoveControl(editControl);
            }

            // Insert new one
            if (insertPos >= existingTypes.Count)
            {
                InsertControl(_uiControlList.Items.Count, editControl);
            }
            else
            {
                InsertControl(_uiControlList.Items.IndexOf(existingTypes[insertPos]), editControl);
            }
        }

        _invalidateCachedData();
    }

    /// <summary>
    /// Removes the first preset whose direction and exact, case-sensitive name match, along with
    /// its modulation rows. It returns whether one was found.
    /// </summary>
    public bool RemovePresetByKey(bool directBinding, string name)
    {
        foreach (var i in _uiControlList.Items.OfType<PresetRow>())
        {
            if (i.Data.IsInput() == directBinding && i.Data.GetName() == name)
            {
                RemoveControl(i);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes the preset row and then, at the same index, as many rows as it has modulations. A
    /// preset with 2 modulations takes 3 removals. The row must be in the list, and its modulation
    /// rows must follow it directly.
    /// </summary>
    private void RemoveControl(PresetRow c)
    {
        var i = _uiControlList.Items.IndexOf(c);

        for (var j = 0; j < (c.Modulations.Count + 1); j++)
        {
            _uiControlList.Items.RemoveAt(i);
        }
    }

    /// <summary>
    /// Writes the preset row and one new row per modulation from pos onward, then selects the
    /// preset row.
    /// </summary>
    private void InsertControl(int pos, PresetRow c)
    {
        _uiControlList.Items.Insert(pos, c);
        for (var i = 0; i < c.Modulations.Count; i++)
        {
            _uiControlList.Items.Insert(pos + 1 + i, new ModulationRow(c, c.Modulations[i]));
        }

        _uiControlList.SelectedIndex = pos;
    }

    /// <summary>
    /// Ordering is outputs before inputs, each group sorted by name ignoring case, and the list
    /// passed in is assumed to be in that order. Given [out "Bass", out "Pad", in "Knob"], an
    /// output "Lead" returns 1. An input "Fader" skips both outputs and returns 2. A name later
    /// than every row in its group returns the first index past that group, or a.Count.
    /// </summary>
    private int FindInsertIndex(List<PresetRow> a, PresetRow b)
    {
        int j;
        for (j = 0; j < a.Count; j++)
        {
            var row = a[j];

            if (!b.Data.IsInput() && row.Data.IsInput())
            {
                break;
            }

            if (b.Data.IsInput() && !row.Data.IsInput())
            {
                continue;
            }

            if (string.Compare(b.Data.GetName(), row.Data.GetName(), true) < 0)
            {
                // Insert here
                break;
            }
        }

        return j;
    }

    /// <summary>
    /// Caches are dropped only for hosts that report tracking channel changes.
    /// </summary>
    private void _invalidateCachedData()
    {
        if (_host.TracksChannelChanges())
        {
            InvalidateCoreMidiChannels();
        }
    }

    /// <summary>
    /// Clearing the menus too matters because their items are built from the channel lists.
    /// </summary>
    private void InvalidateCoreMidiChannels()
    {
        _allControllerChannels = null;
        _allParameterChannels = null;

        _uiControllerChannelContextMenu = null;
        _uiParameterChannelContextMenu = null;
    }

    /// <summary>
    /// True selects the input (controller) list and false the other direction. Each list is fetched
    /// from the host once and kept until invalidated.
    /// </summary>
    private List<StringPair> _getCoreMidiChannels(bool b)
    {
        if (b)
        {
            if (_allControllerChannels == null)
            {
                _allControllerChannels = _host.GetChannels(true).ToList();
            }
            return _allControllerChannels;
        }

        if (_allParameterChannels == null)
        {
            _allParameterChannels = _host.GetChannels(false).ToList();
        }
        return _allParameterChannels;
    }

    private void StartControllerToParameterMap(PresetRow c, INamedNode ci)
    {
        // Without modulation support, only a name is asked for, and a blank name fails validation.
        // With it, the channel mix dialog receives the cached channel list for the preset's
        // direction. Cancelling either dialog returns before the list changes.
        if (!_host.IsModulationEnabled())
        {
            var di = new TextInputDialog4(StringDecoder.GetString(1410012891), ci.Name, s =>
            {
                if (string.IsNullOrWhiteSpace(s))
                {
                    throw new ValidationError("Name not specified", null);
                }
            });
            {
                if (!di.DoModal())
                {
                    return;
                }
            }

            ci.Name = di.GetResultText();
        }
        else
        {
            var cms = _getCoreMidiChannels(c.Data.IsInput());
            if (cms == null)
            {
                return;
            }

            var d = new ChannelMixDialog(_host, c.Data, ci, _context, cms.ToArray());
            {
                if (!d.DoModal())
                {
                    return;
                }
            }
        }

        // Insert if new
        if (c.Modulations.IndexOf(ci) < 0)
        {
            _uiControlList.Items.Insert(_uiControlList.SelectedIndex + 1, new ModulationRow(c, ci));
            c.Modulations.Insert(_uiControlList.SelectedIndex - _uiControlList.Items.IndexOf(c), ci);
            _uiControlList.SelectedIndex = _uiControlList.SelectedIndex + 1;
        }
        else
        {
            // Refresh the existing row
            _uiControlList.UpdateItemAt(_uiControlList.Items.IndexOf(c) + c.Modulations.IndexOf(ci) + 1);
        }

        _invalidateCachedData();
    }

    /// <summary>
    /// Walks up from the selection to the nearest preset row, which is the owner of a selected
    /// modulation row. With no selection, SelectedIndex is below zero, the loop does not run, and
    /// the result is null.
    /// </summary>
    private PresetRow GetSelectedController()
    {
        for (var i = _uiControlList.SelectedIndex; i >= 0; i--)
        {
            if (_uiControlList.Items[i] is PresetRow result)
            {
                return result;
            }
        }
        return null;
    }

    /// <summary>
    /// A menu is offered only for a selected modulation row when the panel is enabled and
    /// modulation is on. One cached menu is kept per direction.
    /// </summary>
    private Menu GetContextMenu()
    {
        if (!_enabled)
        {
            return null;
        }

        if (!_host.IsModulationEnabled())
        {
            return null;
        }

        if (_uiControlList.SelectedItem == null)
        {
            return null;
        }

        if (_uiControlList.SelectedItem is PresetRow)
        {
            return null;
        }

        if (GetSelectedController().Data.IsInput())
        {
            return _uiControllerChannelContextMenu ?? (_uiControllerChannelContextMenu = BuildChannelContextMenu(true));
        }
        else
        {
            return _uiParameterChannelContextMenu ?? (_uiParameterChannelContextMenu = BuildChannelContextMenu(false));
        }
    }

    /// <summary>
    /// Produces the second column of a modulation row. It is empty when modulation is off or there
    /// are no assignments, and "-" for an empty set. Otherwise each assignment shows the host's
    /// display name for its channel, or "&lt;current&gt;" when the channel is not in the list, plus
    /// a level suffix when the level is not full; a MixLevel of 0.5 gives " @ 50%".
    /// </summary>
    private string FormatChannels(ModulationRow a)
    {
        if (!_host.IsModulationEnabled())
        {
            return string.Empty;
        }

        var j = a.Modulation.GetChildren(_context);
        if (j == null)
        {
            return string.Empty;
        }

        if (!j.Any())
        {
            return Localizer.Translate("-", null);
        }

        var cc = Enumerable.ToArray(_getCoreMidiChannels(a.Preset.Data.IsInput()));

        var name = new Func<string, string>(nm =>
        {
            var cm = cc.FirstOrDefault(x => x.FirstValue == nm);
            if (cm == null)
                return Localizer.Translate("<current>", null);

            return cm.SecondValue;
        });

        return string.Join(", ", j.Select(ch => name(ch.AssignedChannel) + (ch.MixLevel == 1f ? string.Empty : $" @ {ch.MixLevel * 100}%")));
    }

    /// <summary>
    /// A single concrete channel exists only when there is exactly one assignment at full level.
    /// Otherwise the result is null, and no menu channel is checked.
    /// </summary>
    private static string GetConcreteChannel(INamedNode ciRef, object c)
    {
        var cc = ciRef.GetChildren(c);
        if (Enumerable.Count(cc) == 1 && Enumerable.Single(cc).MixLevel == 1f)
        {
            return Enumerable.Single(cc).AssignedChannel;
        }

        return null;
    }

    /// <summary>
    /// A non-null channel replaces all assignments with one full-level record built from GetParent,
    /// and nothing changes if that is already the state. Null clears all assignments.
    /// </summary>
    private static void SetConcreteChannel(INamedNode ciRef, object c, string v)
    {
        if (v != null)
        {
            if (GetConcreteChannel(ciRef, c) == v)
            {
                return;
            }

            var d = ciRef.GetParent();
            d.AssignedChannel = v;
            d.MixLevel = 1f;
            ciRef.SetChildren(c, Enumerable.Repeat(d, 1));
        }
        else
        {
            ciRef.SetChildren(c, Enumerable.Empty<AssignmentRecord>());
        }

    }

    /// <summary>
    /// One item per channel, each tagged with its pair. On opening, the item matching the selected
    /// row's concrete channel is checked. The final untagged item is what HandleContextMenu treats
    /// as opening the mapping dialog, and the separator is added only when there are channel items.
    /// </summary>
    private Menu BuildChannelContextMenu(bool b)
    {
        var m = new Menu(null);
        var cc = _getCoreMidiChannels(b);
        m.InitItems = Enumerable.Select(cc, channel => new MenuItem(channel.SecondValue, null) { Tag = channel });
        m.MenuOpening = me =>
        {
            if (!(_uiControlList.SelectedItem is ModulationRow li))
            {
                return;
            }

            var selectedChannel = GetConcreteChannel(li.Modulation, _context);

            EnumerableExtensions2.ForEachItem(Enumerable.Where(Enumerable.OfType<MenuItem>(((Menu)me).Items), x => x.Tag != null), x =>
            {
                x.Checked = ((StringPair)x.Tag).FirstValue == selectedChannel;
            });
        };

        m.ContainedItemClicked = HandleContextMenu;

        if (Enumerable.Any(m.Items))
        {
            m.Items.Add(new MenuSeparator());
        }

        m.Items.Add(new MenuItem(Localizer.Translate("Edit MIDI Mappings...", null), null));

        return m;
    }

    public bool IsEnabled()
    {
        return _enabled;
    }

    /// <summary>
    /// Enabling or disabling covers the buttons found by AllSubViews(false) under the top layout.
    /// When disabled, UpdateButtonStates returns early, so those buttons stay off.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        _enabled = enabled;

        foreach (var button in _uiLayoutTop.AllSubViews(false).OfType<Button>())
        {
            button.Enabled = enabled;
        }

        UpdateButtonStates();
    }

    private void UpdateButtonStates()
    {
        if (!_enabled)
        {
            return;
        }

        // Edit needs exactly one selected row, while Remove accepts any selection.
        _uiButtonEditController.Enabled = _uiControlList.SelectedItem != null && _uiControlList.SelectedCount == 1;
        _uiButtonDeleteController.Enabled = _uiControlList.SelectedItem != null;
        _uiButtonMoveUpController.Enabled = IsEnabled_MoveSelectedUp();
        _uiButtonMoveDownController.Enabled = IsEnabled_MoveSelectedDown();
    }

    /// <summary>
    /// Must run before any other member, because it stores the host and creates the list box that
    /// all of them use. The returned layout is kept for SetEnabled.
    /// </summary>
    public View BuildView(IPresetHost p)
    {
        _host = p;
        var ll = new LinearLayout(Orientation.Vertical);
        {
            ll.Spacing = 5;
        }
        ll.InitSubViews = new View[]{
            _uiControlList = new ListBox<ListRow>
            {
                Id = "Controls",
                Width = AutoSize.FillParent,
                Height = AutoSize.FillParent,
                MultiSelect = true,
                Columns = new[]
                {
                    new Column(Localizer.Translate("Name", null), 180),
                    new Column(Localizer.Translate("MIDI Remote Mappings", null), 320),
                },
                DoubleClick = () => StartEdit(),
                SelectionChanged = () => OnItemSelectionChanged(),
                ProvideContextMenu = () => GetContextMenu(),
                GetItemBold = (a) => a is PresetRow,
                FormatSubItem = FormatListItem,
                KeyHandler = HandleKey,
            },
            _uiControlListEmptyMessage = new TextView(Localizer.Translate("Things that need to be controllable appear in the list above.  Use the buttons below to connect things to a midi control or to another parameter in the active performance.", null))
            {
                Width = AutoSize.FillParent,
                Gravity = Gravity.FillHorizontal | Gravity.FillVertical,
                MarginBottom = 10,
                Gone = true,
            },
            new LinearLayout(Orientation.Horizontal)
            {
                Gravity = Gravity.Left | Gravity.FillVertical,
                Height = AutoSize.WrapContent,
                Spacing = 5,
                InitSubViews = new View[]{
                    _uiButtonImport = new Button(Localizer.Translate("Import...", null))
                    {
                        Gone = true,
                        HasDropArrow = true,
                        ProvidePopupMenu = () => GetAddMenu(),
                    },
                    new View { Width = AutoSize.FillParent},
                    new Button(Localizer.Translate("Add...", null))
                    {
                        Id = "Add",
                        HasDropArrow = true,
                        PopupMenu = new Menu(null)
                            {
                                InitItems = new MenuBase[]
                                {
                                    new MenuItem(Localizer.Translate("Add MIDI CC/Note", null), null)
                                        {
                                            Id = "AddController",
                                            Clicked = me => AddAddMidi()
                                        },
                                    new MenuItem(Localizer.Translate("Build from the active performance", null), null)
                                        {
                                            Id = "AddParameter",
                                            Clicked = me => AddButtonEditController(),
                                        },
                                    new MenuSeparator(),
                                    new MenuItem(Localizer.Translate("More controllers...", null), null)
                                        {
                                            Clicked = AddMenuCopy_Clicked
                                        },
                                },
                                MenuOpening = me => OnMenuOpening((Menu)me),
                            }
                    },
                    _uiButtonEditController = new Button(Localizer.Translate("Edit...", null))
                    {
                        Id = "Edit",
                        Click = () => StartEdit()
                    },
                    _uiButtonDeleteController = new Button(Localizer.Translate("Remove", null))
                    {
                        Id = "Delete",
                        Click = () => DeleteSelected()
                    },
                    _uiButtonMoveUpController = new Button("🡅")
                    {
                        Id = "MoveUp",
                        Click = () => MoveSelectedUp()
                    },
                    _uiButtonMoveDownController = new Button("🡇")
                    {
                        Id = "MoveDown",
                        Click = () => MoveSelectedDown()
                    },
                },
            }
        };
        return _uiLayoutTop = ll;
    }

    private IEnumerable<AssignmentRecord> GetAssignments(INamedNode c)
    {
        return c.GetChildren(_context);
    }

    /// <summary>
    /// An untagged item is the "Edit MIDI Mappings..." entry and opens the mapping dialog. A tagged
    /// item sets that single channel on the selected modulation, and the row is then redrawn.
    /// </summary>
    private void HandleContextMenu(MenuItem m)
    {
        var src = _uiControlList.SelectedItem as ModulationRow;
        if (src == null)
        {
            return;
        }

        if (m.Tag == null)
        {
            StartControllerToParameterMap(GetSelectedController(), src.Modulation);
            return;
        }
        else
        {
            SetConcreteChannel(src.Modulation, _context, ((StringPair)m.Tag).FirstValue);
        }

        _uiControlList.UpdateItemAt(_uiControlList.SelectedIndex);
    }

    /// <summary>
    /// Gates editing, the context menu and button updates; the panel starts enabled.
    /// </summary>
    private bool _enabled = true;

    private void OnItemSelectionChanged()
    {
        UpdateButtonStates();
    }

    /// <summary>
    /// Column 0 of a preset row shows a direction icon, the name and a default marker; column 1
    /// shows "Disabled" for disabled presets. Modulation rows are prefixed with "- " and show their
    /// channels in column 1.
    /// </summary>
    private string FormatListItem(ListRow item, int index)
    {
        if (item is PresetRow ce)
        {
            if (index == 0)
            {
                return string.Format("{0}{1}{2}",
                    ce.Data.IsInput() ? Localizer.Translate("🎛 ", null) : Localizer.Translate("🔒 ", null),
                    ce.Data.GetName(),
                    ce.Data.Default ? Localizer.Translate(" (default)", null) : string.Empty);
            }

            if (!ce.Data.Enabled)
            {
                return Localizer.Translate("Disabled", null);
            }

            return string.Empty;
        }
        else if (item is ModulationRow li)
        {
            if (index == 0)
            {
                return "- " + li.Modulation.Name;
            }
            else
            {
                return FormatChannels(li);
            }
        }

        throw new InvalidOperationException("Unknown ControlListEntry type");
    }

    /// <summary>
    /// Returns false after acting on a key and true otherwise, and key releases are always passed
    /// on.
    /// </summary>
    private bool HandleKey(Key key)
    {
        if (!key.IsPress)
            return true;

        // Requires Control alone, so Ctrl+Shift combinations fall through.
        if (Keyboard.CurrentModifiers == KeyModifier.Control)
        {
            // Modifier shortcuts
            switch (key.CharCode)
            {
                case 'X':
                    CutToClipboard();
                    return false;
                case 'C':
                    CopyToClipboard();
                    return false;
                case 'V':
                    PasteFromClipboard();
                    return false;
                case CharCode.Up:
                    if (IsEnabled_MoveSelectedUp())
                    {
                        MoveSelectedUp();
                    }
                    return false;
                case CharCode.Down:
                    if (IsEnabled_MoveSelectedDown())
                    {
                        MoveSelectedDown();
                    }
                    return false;
            }
        }

        if (key.KeyCode == KeyCode.Delete && Keyboard.CurrentModifiers == KeyModifier.None)
        {
            DeleteSelected();
            return false;
        }

        return true;
    }

    private void AddMenuCopy_Clicked(MenuItem a)
    {
        StartCopy();
    }

    private void OnMenuOpening(Menu me)
    {
        // "Build from the active performance" needs a preset at or above the selection.
        me.ItemById("AddParameter").Enabled = GetSelectedController() != null;
    }

    private View _uiLayoutTop;
    private IPresetHost _host;
    private ListBox<ListRow> _uiControlList;
    private Button _uiButtonEditController;
    private Button _uiButtonDeleteController;
    private Button _uiButtonMoveUpController;
    private Button _uiButtonMoveDownController;
    private Button _uiButtonImport;
    private TextView _uiControlListEmptyMessage;
    /// <summary>
    /// Built lazily by GetContextMenu for input presets and dropped by InvalidateCoreMidiChannels.
    /// </summary>
    private Menu _uiControllerChannelContextMenu;
    private Menu _uiParameterChannelContextMenu;

    private bool _scrollToSelection;
    /// <summary>
    /// JSON of the presets taken in BindContext; HasUnsavedChanges compares against it.
    /// </summary>
    private string _lastSerialized;

    /// <summary>
    /// Opaque key passed to GetChildren and SetChildren, so every assignment read or written is for
    /// this context.
    /// </summary>
    private object _context;
    private List<StringPair> _allControllerChannels;
    private List<StringPair> _allParameterChannels;

    /// <summary>
    /// Entries for the Import menu; the Import button is hidden while this is empty.
    /// </summary>
    private List<MenuEntry> _addItems = new List<MenuEntry>();

    /// <summary>
    /// Modulations is copied from the data's nodes when the row is built. Edits change this copy,
    /// which reaches the data only through EnumeratePresets.
    /// </summary>
    private sealed class PresetRow : ListRow
    {
        public INodeTree Data;
        public List<INamedNode> Modulations;

        public PresetRow(INodeTree a)
        {
            Data = a;
            Modulations = a.GetNodes().ToList();
        }
    }
    /// <summary>
    /// Common base of the two row kinds held by the list box.
    /// </summary>
    private class ListRow
    {
    }
    private sealed class MenuEntry
    {
        public string Text;
        public System.Action Action;
    }
    /// <summary>
    /// Keeps a reference to the owning preset row, so deletes and moves can update that preset's
    /// Modulations.
    /// </summary>
    private sealed class ModulationRow : ListRow
    {
        public PresetRow Preset;
        public INamedNode Modulation;
        public ModulationRow(PresetRow l, INamedNode da)
        {
            Preset = l;
            Modulation = da;
        }
    }
    /// <summary>
    /// Supplies the presets, templates, channel lists, clipboard format, runtime types and feature
    /// flags that the panel asks for.
    /// </summary>
    public interface IPresetHost
    {
        bool IsNameEditable();
        bool IsValueEditable();
        bool IsDefaultAllowed(bool isController);
        bool HasExtraOption();
        bool IsModulationEnabled();
        bool HasSecondaryOption();
        bool AllowsEditing();
        bool ShowsHints();
        bool AllowsCopy();
        IEnumerable<INodeTree> GetPresets();
        INodeTree GetPresetTemplate(bool isController);
        IEnumerable<StringPair> GetChannels(bool isController);
        bool TracksChannelChanges();
        bool HasChannelSupport();
        string GetClipboardFormat();
        Type GetPresetType();
        Type GetModulationType();
    }
}
