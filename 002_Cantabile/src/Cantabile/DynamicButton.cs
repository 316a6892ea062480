/*
 * Shows a button whose text is rendered from a format string through the app's variable bindings.
 * The format is parsed into tokens. While the button is visible, those tokens are subscribed so
 * that variable changes re-render Text and raise TextUpdated. When it is hidden they are
 * unsubscribed.
 */
using System;
using Topten.GuiKit;

namespace Cantabile
{
    class DynamicButton : Button
    {
        public DynamicButton(string formatString = null)
            : base("")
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
                _formatString = value;

                // Unsubscribe has to run before Parse because it is passed the old tokens, which
                // Parse is about to replace. The new tokens are subscribed only while monitoring,
                // so a hidden button never holds a subscription.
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
            TextUpdated?.Invoke();
        }

        public Action TextUpdated;

        protected override void OnSuperVisibilityChanged()
        {
            base.OnSuperVisibilityChanged();
            bool visible = IsSuperVisible;
            // _monitoring records the last visibility acted on, so a repeated notification with
            // the same state returns here instead of subscribing or unsubscribing twice.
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
