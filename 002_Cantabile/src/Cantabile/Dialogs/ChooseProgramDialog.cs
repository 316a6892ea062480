/*
 * Lets the user pick one of a plugin's programs by index. The list holds the zero-based indexes 0
 * to ProgramCount-1 and shows each one-based with the plugin's name, so index 0 appears as "1: "
 * followed by its name. SelectedProgram reads the list's selection, and OK is blocked while that
 * selection is negative.
 */
using Cantabile.Core;
using Cantabile.Dialogs;
using System;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class ChooseProgramDialog : Dialog
    {
        public ChooseProgramDialog(PluginHost plugin, int initialSelection)
        {
            _plugin = plugin;

            Title = Translation.T("Choose Program");
            Resizeable = true;

            Content = new LinearLayout()
            {
                Padding = 10,
                Spacing = 5,

                InitSubViews = new View[]
                {
                    _list = new ListBox<int>() 
                    { 
                        Width = -1, 
                        Height=-1, 
                        MinHeight = 180,
                        MinWidth=300,
                        FormatItem = x => string.Format("{0}: {1}", x+1, plugin.GetProgramName(x)), 
                        LoadItems = Enumerable.Range(0, plugin.ProgramCount),
                        DoubleClick = () => OnOK(),
                    },

                    new OKCancelButtons() 
                }
            };

            // Preselection is applied after the list has been built with its items.
            _list.SelectedItem = initialSelection;
        }

        public int SelectedProgram
        {
            get
            {
                return _list.SelectedItem;
            }
        }

        PluginHost _plugin;
        ListBox<int> _list;

        protected override void OnOK()
        {
            // A negative index counts as no selection and keeps the dialog open; double-click
            // comes through here as well.
            if (_list.SelectedItem<0)
                return;
            base.OnOK();
        }
    }
}
