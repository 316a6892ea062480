/*
 * A menu whose variable items insert their text into a text editor supplied by a callback,
 * replacing the current selection and returning focus to the editor.
 */
using System;
using Topten.GuiKit;

namespace Cantabile
{
	public class VariableMenuBase : Menu
	{
		protected Func<TextEditor> _getTargetFieldCallback;

		public VariableMenuBase(Func<TextEditor> getTargetFieldCallback) : base(null)
		{
			_getTargetFieldCallback = getTargetFieldCallback;
		}


		protected internal override void OnContainedItemClicked(MenuItem item)
		{
			if (_getTargetFieldCallback != null)
			{
				var vi=item as VariableItem;
                if (vi != null)
                {
                    // Only VariableItem clicks insert text, and only when a callback was given;
                    // every click still reaches the base handler.
                    TextEditor.ReplaceSelection(GetInsertTextForVariableItem(vi));
                    TextEditor.TakeFocus();
                }
			}

            base.OnContainedItemClicked(item);
		}

        protected virtual string GetInsertTextForVariableItem(VariableItem vi)
        {
            // Takes the text before the first tab, so "$(name)\tdescription" inserts just
            // "$(name)".
            return vi.Title.Split('\t')[0];
        }

		public TextEditor TextEditor
		{
			get
			{
                // Calls the callback on every access, so it returns whichever editor the callback
                // currently gives.
                return _getTargetFieldCallback();
			}
		}

        protected class VariableItem : MenuItem
        {
            /// <summary>
            /// The overloads taking a formatted flag use the variable text as given rather than
            /// wrapping it in $( ).
            /// </summary>
            public VariableItem(string variable, bool formatted) : base(variable)
            {
            }

            public VariableItem(string variable) : base(string.Format("$({0})", variable))
            {
            }

            public VariableItem(string variable, string description) : base(string.Format("$({0})\t{1}", variable, description))
            {
            }

			public VariableItem(string variable, string description, bool formatted) : base(string.Format("{0}\t{1}", variable, description))
			{
			}
		}
	}
}
