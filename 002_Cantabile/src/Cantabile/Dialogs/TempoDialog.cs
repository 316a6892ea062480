/*
 * Asks for a single tempo value between 5 and 300. The caller seeds it through Value and reads it
 * back after OK.
 */
using Cantabile.Utils;
using Topten.GuiKit;
using Topten.GuiKit.Layouts;

namespace Cantabile.Dialogs 
{
    public class TempoDialog : Dialog
    {
        public TempoDialog()
        {
            this.Title = "Tempo";

            this.Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 10,
                InitSubViews = new View[]
                {
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 5,
                        Gravity = Gravity.Top, 
                        InitSubViews = new View[]
                        {
                            new Label("&Tempo:"),
                            _tempoField = new DoubleField() { Width = 60, MinValue = 5, MaxValue = 300 },
                        },
                    },

                    new OKCancelButtons(Orientation.Horizontal),
                }
            };
        }

        DoubleField _tempoField;
        double _value;

        /// <summary>
        /// The setter also pushes the value into the field, so it must be set after construction to
        /// show the current tempo.
        /// </summary>
        public double Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                _tempoField.Value = value;
            }
        }

        /// <summary>
        /// A zero tempo returns without calling base.OnOK, so the dialog stays open until a
        /// non-zero value is entered.
        /// </summary>
        protected override void OnOK()
        {
            _value = _tempoField.Value;
            if (_value == 0)
                return;

            base.OnOK();
        }
    }
}
