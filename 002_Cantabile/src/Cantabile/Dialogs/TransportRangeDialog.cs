/*
 * Asks for a start and an end transport position. OK is accepted only when both fields parse. The
 * "Use Current Position" button fills whichever field last had focus inside the dialog, or the
 * start field when no field did. Value builds a fresh TransportRange from the two fields.
 */
using Cantabile.Utils;
using Topten.GuiKit;
using Topten.GuiKit.Layouts;

namespace Cantabile.Dialogs 
{
    using static Translation;

    class TransportRangeDialog : Dialog
    {
        public TransportRangeDialog(TransportRange range)
        {
            Title = T("Enter Transport Position");

            var bottomButtons = new OKCancelButtons(Orientation.Horizontal);
            // TakesFocusOnClick is false so that clicking the button leaves focus in the position
            // field. That lets OnUseCurrentPosition find which field to fill.
            bottomButtons.SubViews.Insert(0, new Button(T("Use Current Position")) { Click = OnUseCurrentPosition, TakesFocusOnClick = false });
            bottomButtons.SubViews.Insert(1, new View() { Width = -1 });

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = 10,
                Spacing = 8,
                IsLocalFocusContainer = true,
                InitSubViews = new View[]
                {
                    new Label(T("Transport &Start Position:")),
                    _startPosition = new TransportPositionField() { Width = 300, MarginTop = -3, Value = range.StartPosition },
                    new Label(T("Transport &End Position:")),
                    _endPosition = new TransportPositionField() { Width = 300, MarginTop = -3, Value = range.EndPosition },
                    new TextView(T("Valid formats:\n    measureNumber\n    measureNumber beatNumber\n    :seconds\n    minutes:seconds"))
                    {
                        Width = -1
                    },
                    bottomButtons
                }
            };
        }

        void OnUseCurrentPosition()
        {
            // The focused view sits inside a TransportPositionField, so its superview is cast to
            // that type. Anything else yields null, and the start field is used instead.
            var field = (Content as View).LocalFocus?.Superview as TransportPositionField;
            if (field == null)
                field = _startPosition;

            field.Text = CantabileApp.Instance.Environment.VariableResolver.Resolve("$(TransportPosition)", null);
        }

        protected override void OnOK()
        {
            // The start field is checked first. Only the first invalid field gets the error and
            // the focus.
            if (!_startPosition.IsValid)
            {
                MessageBox.Error(T("Please enter a valid transport position."));
                _startPosition.TakeFocus(false);
                return;
            }

            if (!_endPosition.IsValid)
            {
                MessageBox.Error(T("Please enter a valid transport position."));
                _endPosition.TakeFocus(false);
                return;
            }

            base.OnOK();
        }

        TransportPositionField _startPosition;
        TransportPositionField _endPosition;

        /// <summary>
        /// Each read builds a new range from the two fields' current values. The order of start and
        /// end is not checked.
        /// </summary>
        public TransportRange Value
        {
            get
            {
                return new TransportRange()
                {
                    StartPosition = _startPosition.Value,
                    EndPosition = _endPosition.Value,
                };
            }
        }
    }
}
