using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Topten.GuiKit
{
	/// <summary>
	/// Encapsulates tooltip information to be shown in response to mouse hover.
	/// </summary>
	public class TooltipInfo
	{
		public string Title;
		public string Description;
		public Func<string, string> GetPlaceholder;

		public TooltipInfo(string title, string description)
		{
			this.Title = title;
			this.Description = description;
		}

		/// <summary>
		/// Resolves any placeholders
		/// </summary>
		/// <param name="view">The view to request placeholders from</param>
		/// <returns>A new tooltip info if any placeholders were found, otherwise this instance</returns>
		public virtual TooltipInfo Resolve(View view)
		{
			// The pattern is non-greedy, so "${a} and ${b}" yields two matches, "a" and "b", not
			// one spanning both.
			var rx = new Regex(@"\$\{(.*?)\}");
			bool didReplace = false;

			string T(string str)
			{
				if (str==null)
					return null;

				return rx.Replace(str, match =>
				{
					// Set even when no replacement text is found, so any "${...}" in either string
					// produces a new instance.
					didReplace = true;
					string s;
					// A per-instance GetPlaceholder takes precedence; the view is only asked when
					// none is set.
					if (GetPlaceholder != null)
						s = GetPlaceholder(match.Groups[1].Value);
					else
						s = view.GetTooltipPlaceholder(match.Groups[1].Value);
					if (s != null)
						return s;
					// An unresolved placeholder is kept verbatim, including the "${" and "}".
					return match.Captures[0].Value;
				});
			}

			var title = T(Title);
			var description = T(Description);

			// Title and description are both processed before this check, so one flag covers
			// either string.
			if (didReplace)
			{
				return new TooltipInfo(title, description);
			}

			return this;
		}

	}
}
