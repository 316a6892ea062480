/*
 * Edits the settings of a button bank MIDI filter item through a form of controls. CreateLayout
 * builds the controls and stores each one in a field, OnUpdateDisplay copies the item's values
 * into them, and OnApplyEdits copies them back. Every control reports edits through OnChanged, and
 * the selected event type decides whether the event controller field is enabled. CreateLayout must
 * run before either copy method, because both read the fields it assigns.
 */
using System;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Dialogs.MidiFilterPanels
{
    public class ButtonBank : MidiFilterPanel
    {
        /// <summary>
        /// The cast throws InvalidCastException for any other kind of filter item, so this panel
        /// only works with button bank items.
        /// </summary>
        public ButtonBank(Cantabile.Core.MidiFilterItem item) : base(item)
        {
            _item = (Cantabile.Core.MidiFilterItemButtonBank)item;
        }

        /// <summary>
        /// Holds the same object passed to the base constructor, typed as a button bank item so its
        /// properties can be used without casting again.
        /// </summary>
        private Cantabile.Core.MidiFilterItemButtonBank _item;

        MidiChannelBar _channelMask;
        TextField _bankAController;
        IntegerField _bankABase;
        IntegerField _bankAMultiplier;
        TextField _bankBController;
        IntegerField _bankBBase;
        IntegerField _bankBMultiplier;
        ComboBox<Cantabile.Core.MidiFilterItemButtonBank.MidiEventType> _eventType;
        IntegerField _eventController;

        public override View CreateLayout()
        {
            // Each control is assigned to its field inside the initializer, and that is how the
            // copy methods reach it. The grid has six auto-sized columns. Each bank row is
            // therefore a label, the controllers text, the Base label and field, and the
            // Multiplier label and field. The last row fills the same six cells: label (1), event
            // combo spanning 3, Controller label (1) and controller field (1).
            var root = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 5,
                InitSubViews = new View[] 
                    { 
                        new Topten.GuiKit.Label(Translation.T("A&pply to Channel:")),
                        _channelMask = new MidiChannelBar{ Changed=OnChanged },

                        new GridLayout
                        {
                            Columns = GridMetrics.Repeat (6, GridSizing.Auto),
                            ColumnSpacing = 5,
                            RowSpacing = 5,
                            InitSubViews = new View[] 
                            { 
                                new Topten.GuiKit.Label(Translation.T("Ban&k A Controllers:")),
                                _bankAController = new TextField ( ).WithAction ( ( x ) => x.TextChanged =OnChanged ),

                                new Topten.GuiKit.Label(Translation.T("Base")),
                                _bankABase = new IntegerField { HasSpinner=false, Width = 42 }.WithAction((x)=> x.TextChanged = OnChanged),

                                new Topten.GuiKit.Label(Translation.T("Multiplier")),
                                _bankAMultiplier = new IntegerField { HasSpinner=false, Width = 42 }.WithAction((x)=> x.TextChanged = OnChanged),

                                new Topten.GuiKit.Label(Translation.T("Bank &B Controllers:")),
                                _bankBController = new TextField ( ).WithAction ( ( x ) => x.TextChanged =OnChanged ),

                                new Topten.GuiKit.Label(Translation.T("Base")),
                                _bankBBase = new IntegerField { HasSpinner=false, Width = 42 }.WithAction((x)=> x.TextChanged = OnChanged),

                                new Topten.GuiKit.Label(Translation.T("Multiplier")),
                                _bankBMultiplier = new IntegerField { HasSpinner=false, Width = 42 }.WithAction((x)=> x.TextChanged = OnChanged),

                                new Topten.GuiKit.Label(Translation.T("&Send Event:")),
                                _eventType = new ComboBox<Cantabile.Core.MidiFilterItemButtonBank.MidiEventType> 
                                { 
                                    ColumnSpan=3, Width = GridSizing.Star,
                                    FormatItem = (x) => Cantabile.Core.MidiFilterItemButtonBank.EventTypeToString(x),
                                    LoadItems = Enum.GetValues ( typeof(Cantabile.Core.MidiFilterItemButtonBank.MidiEventType) ).Cast< Cantabile.Core.MidiFilterItemButtonBank.MidiEventType> ( ),
                                    SelectionChanged = () =>
                                    {
                                        // This lambda is built before _eventController is assigned
                                        // further down. It reads the field only when the selection
                                        // changes, and by then the field is set.
                                        _eventController.Enabled = Cantabile.Core.MidiFilterItemButtonBank.DoesEventTypeUseController ( _eventType.SelectedItem );
                                        OnChanged ();
                                    }
                                },

                                new Topten.GuiKit.Label(Translation.T("&Controller")),
                                _eventController = new IntegerField { HasSpinner=false, Width = 42 }.WithAction((x)=> x.TextChanged = OnChanged),
                            }
                        }
                    } 
            };

            return root;
        }

        protected override void OnUpdateDisplay()
        {
            _channelMask.ChannelMask = _item.ChannelMask;
            _bankAController.Text = _item.BankAControllers;
            _bankABase.Value = _item.BankABase;
            _bankAMultiplier.Value = _item.BankAMultiplier;
            _bankBController.Text = _item.BankBControllers;
            _bankBBase.Value = _item.BankBBase;
            _bankBMultiplier.Value = _item.BankBMultiplier;
            _eventType.SelectedItem = _item.EventType;
            _eventController.Value = _item.EventController;

            // Sets the enabled state straight from the loaded event type. The controller field
            // then matches it whether or not assigning SelectedItem above raised SelectionChanged.
            _eventController.Enabled = Cantabile.Core.MidiFilterItemButtonBank.DoesEventTypeUseController(_eventType.SelectedItem);
        }

        protected override void OnApplyEdits()
        {
            // Works as the reverse of OnUpdateDisplay and writes every control back onto the item.
            // This includes the event controller value even while that field is disabled.
            _item.ChannelMask = _channelMask.ChannelMask;
            _item.BankAControllers = _bankAController.Text;
            _item.BankABase = _bankABase.Value;
            _item.BankAMultiplier = _bankAMultiplier.Value;
            _item.BankBControllers = _bankBController.Text;
            _item.BankBBase = _bankBBase.Value;
            _item.BankBMultiplier = _bankBMultiplier.Value;
            _item.EventType = _eventType.SelectedItem;
            _item.EventController = _eventController.Value;
        }
    }
}
