using System;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// A hyperlink control
    /// </summary>
    /// <remarks>
    /// Hyperlink controls derive from <see cref="Button"/>
    /// so all of the button properties (eg: style, icons, menus etc...) work.
    /// </remarks>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Hyperlink : Button
    {
        /// <summary>
        /// Create a new hyperlink control
        /// </summary>
        /// <param name="caption">The caption for the hyperlink</param>
        /// <param name="url">The URL for the hyperlink</param>
        public Hyperlink(string caption, string url=null) : base(null)
        {
            // When there is no caption, the URL itself is shown as the link text.
            Text = caption ?? url;
            // The same text is rendered underlined, which gives the control its link appearance.
            RichText = new Topten.RichTextKit.RichString(null).Underline(Topten.RichTextKit.UnderlineStyle.Gapped).Add(Text);
            ThemeClass = "Hyperlink";
            URL = url;
        }

        /// <summary>
        /// Gets or sets the URL for the hyperlink.
        /// </summary>
        /// <remarks>
        /// If the URL is null or empty, <see cref="OnClick"/> will not
        /// attempt to open a URL or send any events.
        /// </remarks>
        public string URL { get; set; }

        /// <summary>
        /// Called when this control is clicked.
        /// </summary>
        /// <remarks>
        /// If you override this method, don't forget to call the base class
        /// implementation.
        /// </remarks>
        public override void OnClick()
        {
            if (!string.IsNullOrEmpty(URL))
            {
                // Opening the URL happens before the base click, so any click handlers run after
                // the browser request.
                Platform.OpenURL(URL);
            }

            base.OnClick();
        }

        /// <summary>
        /// Returns a virtual mouse cursor for the specified mouse position.
        /// </summary>
        /// <param name="pt">The view relative mouse position.</param>
        /// <remarks>
        /// If overriding <see cref="OnSetCursor"/>, make sure to
        /// call the base implementation. 
        /// </remarks>
        protected override void OnSetCursor(Vector pt)
        {
            // The hand cursor is shown everywhere over the link.
            SetCursor(CursorKind.Hand);
        }

        /// <inheritdoc/>
        protected override AutomationPeerView OnCreateAutomationPeer()
        {
            return new AutomationHyperlink(this);
        }

        /// <inheritdoc/>
        public override string OnGetClassName()
        {
            return "Hyperlink";
        }

        class AutomationHyperlink : AutomationButton, IAutomationPatternValue
        {
            public AutomationHyperlink(Hyperlink owner) : base(owner)
            {
            }

            Hyperlink Owner => (Hyperlink)base.Owner;

            protected override AutomationControlType GetControlType() => AutomationControlType.Hyperlink;

            /// <summary>
            /// Screen readers read the URL as the link's value, and the value cannot be edited.
            /// </summary>
            string IAutomationPatternValue.GetValue() => Owner.URL;
            void IAutomationPatternValue.SetValue(string value) => throw new InvalidOperationException();
            bool IAutomationPatternValue.GetIsReadOnly() => true;
        }
    }
}
