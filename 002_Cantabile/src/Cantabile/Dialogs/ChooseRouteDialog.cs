/*
 * Shows the given routes by their Description and lets the user pick one. Selection returns the
 * list's current item, and OK with nothing selected keeps the dialog open.
 */
using System.Collections.Generic;
using Cantabile.Racks;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class ChooseRouteDialog : Dialog
    {
        public ChooseRouteDialog(List<Route> choices)
        {
            Title = Translation.T("Choose Route");
            Resizeable = true;

            Content = new LinearLayout()
            {
                Padding = 10,
                Spacing = 5,

                InitSubViews = new View[]
                {
                    _list = new ListBox<Route>() 
                    { 
                        Width = -1, 
                        Height=80, 
                        MinWidth=350,
                        FormatItem = x => x.Description, 
                        LoadItems = choices,
                        DoubleClick = () => OnOK(),
                    },

                    new OKCancelButtons() 
                }
            };
        }

        ListBox<Route> _list;

        protected override void OnOK()
        {
            // Double-click calls OnOK too, so this check also covers a double-click on an empty
            // part of the list.
            if (_list.SelectedItem == null)
                return;

            base.OnOK();
        }

        public Route Selection
        {
            get
            {
                return _list.SelectedItem;
            }
        }
    }
}
