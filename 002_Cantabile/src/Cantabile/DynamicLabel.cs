using System;
using Topten.GuiKit;

namespace Cantabile
{
    /// <summary>
    /// A text view whose text is resolved from a format string with variables, following changes
    /// only while visible and attached to a host.
    /// </summary>
    public class DynamicLabel : TextView
    {
        public DynamicLabel(string formatString = null)
            : base()
        {
            _vr = CantabileApp.Instance.Environment.VariableResolver;
            FormatString = formatString;
        }

        string _formatString;
        object _tokens;
        VariableResolver _vr;
        bool _monitoring;

        public string FormatString
        {
            get
            {
                return _formatString;
            }
            set
            {
                // An unchanged format string returns early, so no re-tokenizing and no monitoring
                // churn happens for repeated assignments.
                if (_formatString == value)
                    return;

                _formatString = value;

                // The old tokens stop being monitored before they are replaced, so the resolver
                // does not keep watching tokens this label no longer holds.
                if (_monitoring)
                    _vr.StopMonitoring(_tokens, null);

                _tokens = _vr.TokenizeString(value);

                if (_monitoring)
                    _vr.StartMonitoring(_tokens, UpdateText);


                UpdateText();
            }
        }


        void UpdateText()
        {
            Text = _vr.ResolveTokenizedString(_tokens);
        }

        /// <summary>
        /// Re-exposes the base text change as a public event.
        /// </summary>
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
            // Unlike the button, monitoring also requires the label to be attached to a host, so a
            // visible label with no host never watches variables.
            bool visible = IsSuperVisible && IsHostAttached;
            if (visible == _monitoring)
                return;

            if (visible)
            {
                _vr.StartMonitoring(_tokens, UpdateText);
                // Resolve again on becoming visible, because changes made while monitoring was off
                // were not applied.
                UpdateText();
            }
            else
            {
                _vr.StopMonitoring(_tokens);
            }
            _monitoring = visible;
        }
    }
}
