/*
 * Lets the user type a string expression and shows its resolved value as it changes. Each edit
 * re-tokenizes the text with the app's variable resolver, shows the resolved result, and starts
 * monitoring those tokens so the result refreshes when variables change. Disconnect stops
 * monitoring the previous tokens before a new set is made, and again on close, so only one set is
 * watched at a time. Value returns the raw expression, not the resolved text.
 */
using Topten.GuiKit;

using Cantabile.Utils;

namespace Cantabile.Dialogs
{
    class StringExpressionDialog : Dialog
    {
        public StringExpressionDialog(string value)
        {
            Title = "String Expression";
            this.Resizeable = true;

            this.Content = new LinearLayout(LinearLayout.Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                MinWidth = 320,
                InitSubViews = new View[] 
                {
                    new Label(Translation.T("Enter &String Expression:")),
                    new LinearLayout(LinearLayout.Orientation.Horizontal)
                    {
                        Width = new Length(-1, LengthUnitType.Relative),
                        Spacing = 5,
                        InitSubViews = new View[]
                        {
                            _textField = new TextField
                            {
                                Text = value,
                                Width = new Length(-1, LengthUnitType.Relative),
                                TextChanged = OnStringChanged,
                            },
                            new Button("▶")
                            {
                                MinHeight = 22,
                                Height = new Length(-1, LengthUnitType.Relative),
                                PopupMenu = VariableMenu.Create(() => _textField),
                                PopupMenuAlignment = Topten.GuiKit.Gravity.TopRight,
                            },
                        }
                    },
                    new Label(Translation.T("Resolved:")),
                    _resolved = new TextField
                    {
                        Width = new Length(-1, LengthUnitType.Relative),
                        ReadOnly = true,
                    },

                    new OKCancelButtons()
                }
            };

            // Fills the resolved field for the starting value and starts monitoring, since
            // TextChanged has not fired yet.
            OnStringChanged();
        }

        void OnStringChanged()
        {
            // The old tokens must be stopped before _tokens is replaced, because afterwards
            // nothing holds them to stop.
            Disconnect();

            var resolver = CantabileApp.Instance.Environment.VariableResolver;
            _tokens = resolver.TokenizeString(_textField.Text);
            _resolved.Text = resolver.ResolveTokenizedString(_tokens, null);

            // The callback reads _tokens when a change is reported, and each call of this method
            // registers a fresh callback for its own token set.
            resolver.StartMonitoring(_tokens, () =>
            {
                _resolved.Text = resolver.ResolveTokenizedString(_tokens, null);
            });

        }

        void Disconnect()
        {
            if (_tokens != null)
            {
                CantabileApp.Instance.Environment.VariableResolver.StopMonitoring(_tokens, null);
                // Clearing the field makes a second Disconnect, such as on close after an edit, do
                // nothing.
                _tokens = null;
            }
        }

        protected override void OnWillClose()
        {
            // Stops monitoring before the dialog goes away, so the callback no longer updates a
            // closed dialog.
            Disconnect();
            base.OnWillClose();
        }

        TextField _textField;
        TextField _resolved;
        /// <summary>
        /// The result of TokenizeString, kept only to hand back to the resolver. Null means nothing
        /// is being monitored.
        /// </summary>
        object _tokens;

        /// <summary>
        /// Returns the unresolved expression text. The resolved field is for display only.
        /// </summary>
        public string Value
        {
            get
            {
                return _textField.Text;
            }
        }
    }
}
