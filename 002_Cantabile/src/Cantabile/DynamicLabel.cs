/*
 * Shows a text view whose text is rendered from a format string through the app's variable
 * bindings. It re-renders on variable changes only while it is both visible and attached to a
 * host. It also raises its own TextChanged event after the base handling of each text change.
 */
using System;
using Topten.GuiKit;

namespace Cantabile
{
    public class DynamicLabel : TextView
    {
        public DynamicLabel(string formatString = null)
            : base()
        {
            _vr = CantabileApp.Instance.GetVariableStore().GetBindings();
            FormatString = formatString;
        }

        string _formatString;
        object _tokens;
        Expression2 _vr;
        bool _monitoring;

        public string FormatString
        {
            get
            {
                return _formatString;
            }
            set
            {
                // Setting the same string again skips reparsing and resubscribing. A null format
                // passed to the constructor equals the field's initial null, so nothing is parsed
                // and _tokens stays null.
                if (_formatString == value)
                    return;

                _formatString = value;

                if (_monitoring)
                    _vr.Unsubscribe(_tokens, null);

                _tokens = _vr.Parse(value);

                if (_monitoring)
                    _vr.Subscribe(_tokens, UpdateText);


                UpdateText();
            }
        }


        void UpdateText()
        {
            Text = _vr.RenderNodes(_tokens, null);
        }

        protected override void OnTextChanged()
        {
            base.OnTextChanged();
            if (TextChanged != null)
                TextChanged();
        }
        public event Action TextChanged;

        protected override void OnSuperVisibilityChanged()
        {
            base.OnSuperVisibilityChanged();
            // A label that is visible but not yet attached to a host is treated as hidden and does
            // not subscribe. The _monitoring comparison below then stops it from subscribing or
            // unsubscribing twice.
            bool visible = IsSuperVisible && IsHostAttached;
            if (visible == _monitoring)
                return;

            if (visible)
            {
                _vr.Subscribe(_tokens, UpdateText);
                UpdateText();
            }
            else
            {
                _vr.Unsubscribe(_tokens, null);
            }
            _monitoring = visible;
        }
    }
}
