/*
 * Collects a state's name, program number, reset-on-load flag and locked flag. Callers set the
 * properties before showing the dialog and read them afterwards; each property reads or writes its
 * control directly, so the dialog keeps no copy. OnOK rejects a blank name, then calls the
 * caller's Validate. Any exception from either step is logged and shown, focus moves to the name
 * field, and the dialog stays open.
 */
using System;

using Topten.GuiKit;

using Cantabile.Core;

namespace Cantabile.Dialogs
{
    public class StateDialog : Dialog
    {
        /// <summary>
        /// Called only after the name check passes. It rejects input by throwing, and the
        /// exception's message is what the user sees.
        /// </summary>
        public Action Validate;

        /// <summary>
        /// isNew only picks the title; the fields start empty until the caller sets the properties.
        /// </summary>
        public StateDialog(bool isNew)
        {
            Title = isNew ? Translation.T("New State") : Translation.T("Edit State");

            Content = new LinearLayout(LinearLayout.Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 5,
                InitSubViews = new View[] 
                {
                    new Label(Translation.T("&Name:")),
                    _name = new TextField()
                    { 
                        MinWidth = 240,
                    },

                    new Label(Translation.T("&Program Number")),
                    _programNumber = new ProgramNumberField(),

                    _resetOnLoad = new CheckBox(Translation.T("Also &Reset when loading this state"))
                    {
                        MarginTop = 3
                    },

                    _locked = new CheckBox(Translation.T("&Locked"))
                    {
                        MarginTop = -5
                    },

                    new OKCancelButtons()
                }
            };
        }

        protected override void OnOK()
        {
            try
            {
                // Whitespace-only names count as blank. The check throws so that it goes through
                // the same catch as Validate failures.
                if (string.IsNullOrWhiteSpace(this.Name))
                {
                    throw new InvalidOperationException("Please enter a name.");
                }

                Validate();

                // Reached only when both checks pass, so the dialog closes only with valid input.
                base.OnOK();
            }
            catch (Exception x)
            {
                Log.Exception("Error in states dialog", x);
                // Focus always goes to the name field, even when Validate failed for another
                // reason.
                _name.TakeFocus(false);
                MessageBox.Error(x.Message);
            }
        }

        TextField _name;
        ProgramNumberField _programNumber;
        CheckBox _resetOnLoad;
        CheckBox _locked;


        /// <summary>
        /// Reads and writes the text field live, so after OK it returns exactly what was typed,
        /// with no trimming.
        /// </summary>
        public string Name
        {
            get { return _name.Text; }
            set { _name.Text = value; }
        }

        public int ProgramNumber
        {
            get { return _programNumber.Value; }
            set { _programNumber.Value = value; }
        }

        public bool ResetOnLoad
        {
            get { return _resetOnLoad.Checked; }
            set { _resetOnLoad.Checked=value; }
        }

        public bool Locked
        {
            get { return _locked.Checked; }
            set { _locked.Checked=value; }
        }
    }
}
