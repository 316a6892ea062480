using SkiaSharp;

namespace Topten.GuiKit
{
    /// <summary>
    /// A text view attached to some other accessible view.
    /// </summary>
    /// <remarks>
    /// The associated view is the next accessible subview of the label.
    /// </remarks>
    /// <seealso cref="IAccessibleKeyProvider"/>
    /// <seealso cref="IAccessibleDescriptionProvider"/>
    [System.Reflection.Obfuscation(Exclude = true)]
    public class Label : TextView, ILabel
    {
        private View _associatedControl;

        /// <summary>
        /// Creates a new label.
        /// </summary>
        /// <param name="caption">The text/caption for the label.</param>
        public Label(string caption = "") : base(caption)
        {
            HasMnemonics = true;
        }

        /// <summary>
        /// Gets or sets the control associated with this label.
        /// </summary>
        /// <remarks>
        /// If set to null, attempts to determine the associated control using
        /// the following rules:
        /// <para>
        /// The label must be in a tree with a <see cref="IsLayoutRoot">root view</see>.
        /// If not, this property returns null.
        /// </para>
        /// <para>
        /// The next control in the post order traversal of all sub-views of the
        /// root view is assumed to be associated with this label.
        /// If the identified control doesn't <see cref="TakesFocus"/>,
        /// isn't TabStop (ie: <see cref="View.Focusable"/> is false),
        /// isn't <see cref="View.Enabled"/>, or isn't <see cref="View.Visible"/> then
        /// this property returns null.
        /// </para>
        /// </remarks>
        public View AssociatedControl
        {
            get
            {
                if (_associatedControl != null)
                    return _associatedControl;

                // The search only runs within the nearest navigation root; a label outside one
                // returns null.
                var root = ParentNavigationRoot;
                if (root != null)
                {
                    var allSubViews = root.AllSubViews(true);

                    bool foundThis = false;
                    foreach (var v in allSubViews)
                    {
                        // Only the single view that immediately follows the label is checked. If
                        // that view cannot take focus, the result is null, with no further search.
                        if (object.ReferenceEquals(v, this))
                        {
                            foundThis = true;
                        }
                        else if (foundThis)
                        {
                            if (v.TakesFocus && v.TabStop && v.Enabled && v.Visible)
                            {
                                return v;
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                }

                return null;
            }

            set
            {
                _associatedControl = value;
            }
        }

        /// <inheritdoc/>
        protected override void OnMnemonic()
        {
            // Pressing the label's mnemonic moves focus to the associated control.
            AssociatedControl?.TakeFocus(true);
            base.OnMnemonic();
        }
    }
}
