/*
 * Picks a time signature from two drop-downs, a numerator and a denominator. Value loads the
 * drop-downs, and OK builds a new TimeSignature from whatever is selected.
 */
using System.Linq;
using Topten.GuiKit;
using Topten.GuiKit.Layouts;

namespace Cantabile.Dialogs 
{
    using static Translation;

    public class TimeSignatureDialog : Dialog
    {
        public TimeSignatureDialog()
        {
            this.Title = T("Time Signature");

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
                            new Label("&Time Signature:"),
                            _numCombo = new ComboBox<int>() { Width = 60, LoadItems = Enumerable.Range(2,11), SelectedItem = 4 },
                            new TextView(" / "),
                            _denCombo = new ComboBox<int>() { Width = 60, LoadItems = new int[] { 1,2,4,8,16,32 }, SelectedItem = 4 },
                        },
                    },

                    new OKCancelButtons(Orientation.Horizontal),
                }
            };
        }

        ComboBox<int> _numCombo;
        ComboBox<int> _denCombo;
        /// <summary>
        /// This stays at its default until Value is set or OK is pressed, so a caller that reads it
        /// after Cancel without seeding it gets the default.
        /// </summary>
        TimeSignature _value;

        public TimeSignature Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                _numCombo.SelectedItem = value.Numerator;
                _denCombo.SelectedItem = value.Denominator;
            }
        }

        /// <summary>
        /// The value is rebuilt from the drop-downs only here, so a cancelled dialog keeps whatever
        /// Value was set to.
        /// </summary>
        protected override void OnOK()
        {
            _value = new TimeSignature(_numCombo.SelectedItem, _denCombo.SelectedItem);
            base.OnOK();
        }
    }
}
