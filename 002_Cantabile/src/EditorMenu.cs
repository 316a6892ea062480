using System;
using System.Text;
using Topten.GuiKit;

/// <summary>
///     Represents a popup menu for inserting templated strings into a code editor.
/// </summary>
public class EditorMenu : Menu
{
	/// <summary>
	///     Initializes a new instance of <see cref="EditorMenu"/>
	/// </summary>
	/// <param name="editorProvider">A callback delegate to return the associated text editor instance</param>
	public EditorMenu(Func<TextEditor>? editorProvider = null) : base(null)
	{
		this.editorProvider = editorProvider;
	}

	protected internal override void OnContainedItemClicked(MenuItem menuItem)
	{
		if (editorProvider != null)
		{
			var item = menuItem as TemplateMenuItem;
			if (item != null)
			{
				// The selection is captured before the replace so the caret can be placed relative
				// to its old start; ReplaceSelection changes the selection.
				var range = GetEditor().Selection;
				var text = GetItemText(item);
				GetEditor().ReplaceSelection(text);
				GetEditor().TakeFocus(false);
				// Places the caret after the inserted text, computed from the old selection's
				// minimum plus the inserted length.
				GetEditor().Selection = new Topten.RichTextKit.TextRange(range.Minimum + text.Length, false);
			}
		}
		base.OnContainedItemClicked(menuItem);
	}

	/// <summary>
	/// Only the part before the first tab is inserted; titles built by TemplateMenuItem put the
	/// display text after the tab.
	/// </summary>
	protected virtual string GetItemText(TemplateMenuItem item)
	{
		return item.Title.Split('\t')[0];
	}

	/// <summary>
	///     Gets the code editor associated with this instance
	/// </summary>
	public TextEditor GetEditor() => editorProvider!();

	public Func<TextEditor>? GetEditorProvider() => editorProvider;

	public void SetEditorProvider(Func<TextEditor>? value) => editorProvider = value;

	protected Func<TextEditor>? editorProvider;

	/// <summary>
	/// Titles starting with "@@" are split into one line per call: text between markers becomes a
	/// "// " comment line and each "@@" segment runs up to its unmatched closing parenthesis. Any
	/// other title is returned unchanged.
	/// </summary>
	public static string FormatFunctionCalls(string title)
	{
		if (title.StartsWith("@@"))
		{
			var sb = new StringBuilder();
			int pos = 0;
			while (true)
			{
				int next = title.IndexOf("@@", pos);
				if (next < 0)
					break;
				if (next > pos)
				{
					if (sb.Length > 0)
						sb.Append("\r\n");
					sb.AppendFormat("// {0}", title.Substring(pos, next - pos));
				}
				next += 2;
				int end = next;
				int depth = 0;
				// Scans to the first ')' at depth zero, so nested parentheses inside the call are
				// kept; if none is found the segment runs to the end of the title.
				while (end < title.Length)
				{
					if (title[end] == '(')
					{
						depth++;
					}
					else if (title[end] == ')')
					{
						if (depth == 0)
							break;
						depth--;
					}
					end++;
				}
				if (sb.Length > 0)
					sb.Append("\r\n");
				sb.Append(title, next, end - next);
				sb.Append(" ");
				// Skips the closing parenthesis, clamped so a title without one doesn't push pos
				// past the end.
				pos = Math.Min(end + 1, title.Length);
			}
			// Trailing text after the last call becomes a final comment line.
			if (pos < title.Length)
			{
				if (sb.Length > 0)
					sb.Append("\r\n");
				sb.AppendFormat("// {0}", title.Substring(pos, title.Length - pos));
			}

			return sb.ToString();
		}

		return title;
	}

	/// <summary>
	///     Represents an item shown in the template menu.
	/// </summary>
	protected sealed class TemplateMenuItem : MenuItem
	{
		/// <summary>
		///     Initializes a new instance of <see cref="TemplateMenuItem"/>
		/// </summary>
		/// <param name="title">The already formatted title of this item</param>
		/// <param name="dummy">Dummy parameter indicating the title has been formatted in a specific way</param>
		public TemplateMenuItem(string title, bool dummy) : base(title, null)
		{
		}

		/// <summary>
		///     Initializes a new instance of <see cref="TemplateMenuItem"/>
		/// </summary>
		/// <param name="title">The name of the template that represents this item</param>
		public TemplateMenuItem(string title) : base($"<{title}>\t{title}", null)
		{
		}

		public TemplateMenuItem(string title, string templateName) : base($"<{title}>\t{templateName}", null)
		{
		}

		public TemplateMenuItem(string title, string templateName, bool dummy) : base($"<{title}>\t{templateName}", null)
		{
		}
	}
}
