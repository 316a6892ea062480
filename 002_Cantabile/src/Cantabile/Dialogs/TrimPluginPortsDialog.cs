/*
 * Lists plugin ports that are not in use, each with a check box, and removes the checked ones on
 * OK. Every port starts checked because the check set is seeded from the same list. The list box
 * reads and writes that set through its check callbacks. On OK the caller's list is filtered down
 * to the checked ports and handed to RackTrimming.RemovePorts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cantabile.Racks;
using Topten.GuiKit;
using static Topten.GuiKit.ColumnHeaders;

namespace Cantabile.Dialogs
{
    public class TrimPluginPortsDialog : Dialog
    {
        RackBase _rack;
        /// <summary>
        /// The caller's list, not a copy; OnOK filters it in place, so afterwards the caller holds
        /// only the ports passed on for removal.
        /// </summary>
        List<IPluginPort> _unusedPorts;
        ListBox<IPluginPort> _list;
        /// <summary>
        /// Ports still marked for removal; unchecking an item takes it out of this set.
        /// </summary>
        HashSet<IPluginPort> _checkedPorts;

        public TrimPluginPortsDialog(RackBase rack, List<IPluginPort> ports)
        {
            _rack = rack;
            _unusedPorts = ports;

            _checkedPorts = new HashSet<IPluginPort>(ports);

            Resizeable = true;
            Title = Translation.T("Trim Unused Plugin Ports");
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("These &ports aren't in use and will be removed:")),
                    _list = new ListBox<IPluginPort>()
                    {
                        Width = -1,
                        Height = -1,
                        MinHeight = 180,
                        MinWidth = 380,
                        MultiSelect = true,
                        Columns = new Column[] {
                            new Column("Plugin", 150),
                            new Column("Port", 210),
                        },
                        FormatSubItem = (item, column) => column == 0 ? ((RoutableObject)item.Owner).Name : item.Name,
                        GetItemCheck = item => _checkedPorts.Contains(item),
                        SetItemCheck = (item, check) => 
                        {
                            // HashSet Add and Remove ignore duplicates and absent items, so
                            // repeated check events leave the set consistent.
                            if (check)
                                _checkedPorts.Add(item);
                            else
                                _checkedPorts.Remove(item);
                        },
                        LoadItems = _unusedPorts,
                    },
                    new OKCancelButtons(),
                }
            };
        }

        protected override void OnOK()
        {
            // For example, with five listed ports and two unchecked, the list shrinks to three
            // before removal; with all unchecked, an empty list is passed on.
            _unusedPorts.RemoveAll(x => !_checkedPorts.Contains(x));
            RackTrimming.RemovePorts(_unusedPorts);

            base.OnOK();
        }


        bool IsItemChecked(IPluginPort item)
        {
            return _checkedPorts.Contains(item);
        }

        void ToggleItemChecked(IPluginPort item, bool check)
        {
            if (check)
                _checkedPorts.Add(item);
            else
                _checkedPorts.Remove(item);
        }
    }
}
