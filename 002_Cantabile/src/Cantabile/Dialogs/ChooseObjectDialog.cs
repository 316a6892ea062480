/*
 * Lets the user pick one object of type T reachable from a starting object. FindInterfaces walks
 * the object and, recursively, the children that IObjectWithObjects reports, yielding each one
 * that is a T. IsInterfaceSupported and ChooseInterface both build on that walk. ChooseInterface
 * returns null when there is no match and the single match without showing any UI. Otherwise it
 * shows this dialog modally, listing the candidates by Description, and returns the item held in
 * Choice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    public class ChooseObjectDialog<T> : Dialog where T: class, IObjectWithDescription
    {
        public ChooseObjectDialog(List<T> choices)
        {
            _choices = choices;

            Title = Translation.T("Choose Object");
            Resizeable = true;

            Content = new LinearLayout()
            {
                Padding = 10,
                Spacing = 5,

                InitSubViews = new View[]
                {
                    _list = new ListBox<T>() 
                    { 
                        Width = -1, 
                        Height=80, 
                        MinWidth=300,
                        FormatItem = x => x.Description, 
                        LoadItems = _choices,
                        DoubleClick = () => OnOK()
                    },

                    new OKCancelButtons() 
                }
            };
        }

        ListBox<T> _list;
        List<T> _choices;

        /// <summary>
        /// OK is refused while nothing is selected, so the dialog stays open and Choice stays null.
        /// A double-click goes through the same check.
        /// </summary>
        protected override void OnOK()
        {
            Choice = _list.SelectedItem;
            if (Choice == null)
                return;

            base.OnOK();
        }

        public T Choice;

        /// <summary>
        /// The walk is lazy and depth-first: each object comes before its children. An object that
        /// is both a T and an IObjectWithObjects yields itself and then any matches below it. A
        /// null object or null child ends that branch with nothing.
        /// </summary>
        public static IEnumerable<T> FindInterfaces(object o)
        {
            if (o==null)
                yield break;

            // Check if this object supports the required interface
            if (o is T)
                yield return o as T;

            // Otherwise look for other objects to check
            var oo = o as IObjectWithObjects;
            if (oo!=null)
            {
                foreach (var oo2 in oo.GetObjects())
                {
                    foreach (var t2 in FindInterfaces(oo2))
                        yield return t2;
                }
            }
        }

        public static bool IsInterfaceSupported(object o)
        {
            // Any stops the lazy walk at the first match, so the rest of the tree is not visited.
            return FindInterfaces(o).Any();
        }

        public static T ChooseInterface(object o)
        {
            // Get the list of supported interface types
            var choices = FindInterfaces(o).ToList();
            // ToList forces the full walk. With three matches, for example, the dialog is shown;
            // Cancel returns null, the same result as finding no match.
            if (choices.Count==0)
                return null;

            // One?
            if (choices.Count==1)
                return choices[0];
            
            // Multiple
            var dlg = new ChooseObjectDialog<T>(choices);
            if (!dlg.DoModal())
                return null;
            
            // Return selection
            return dlg.Choice;
        }
    }
}
