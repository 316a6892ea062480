/*
 * Asks for one transport position as text, in any of the formats listed in the dialog. OK is
 * refused while the field can't parse its text. A button fills the field from the live transport
 * position.
 */
using System;
using Topten.GuiKit;
using Topten.GuiKit.Layouts;
using Cantabile.Utils;

namespace Cantabile.Dialogs
{
    using static Translation;

    class TransportPositionDialog : Dialog
    {
        public TransportPositionDialog(TransportPosition value)
        {
            this.Title = T("Enter Transport Position");

            var bottomButtons = new OKCancelButtons(Orientation.Horizontal);
            // The extra button and a stretching spacer go before the OK/Cancel buttons, so the
            // button sits at the left edge and OK/Cancel are pushed to the right.
            bottomButtons.SubViews.Insert(0, new Button(T("Use Current Position")) { Click = OnUseCurrentPosition});
            bottomButtons.SubViews.Insert(1, new View() { Width = -1});

            this.Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 8,
                InitSubViews = new View[]
                {
                    new Label(T("Transport &Position:")),
                    _position = new TransportPositionField() { Width = 300, MarginTop = -3, Value = value },
                    new TextView("Valid formats:\n    measureNumber\n    measureNumber beatNumber\n    :seconds\n    minutes:seconds") { Width = -1 },
                    bottomButtons
                }
            };
        }

        void OnUseCurrentPosition()
        {
            // This writes text rather than a value. The field then parses the resolved
            // "$(TransportPosition)" string just as it would typed input.
            _position.Text = CantabileApp.Instance.Environment.VariableResolver.Resolve("$(TransportPosition)", null);
        }

        protected override void OnOK()
        {
            // An invalid entry keeps the dialog open and moves focus back to the field so it can
            // be corrected.
            if (!_position.IsValid)
            {
                MessageBox.Error("Please enter a valid transport position.");
                _position.TakeFocus(false);
                return;
            }

            base.OnOK();
        }

        TransportPositionField _position;

        /// <summary>
        /// This reads the field's parsed position, which is only meaningful once the field is
        /// valid.
        /// </summary>
        public TransportPosition Value
        {
            get
            {
                return _position.Value;
            }
        }
    }
}
