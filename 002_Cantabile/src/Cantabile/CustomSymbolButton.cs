/*
 * Provides a small 24×24 themed button whose caption the user can edit from a right-click
 * "Customize..." menu. An accepted rename sets the caption and raises TitleChanged. An empty
 * caption puts the button into its alternate visual state.
 */
using System;
using Topten.GuiKit;

namespace Cantabile
{
	public class CustomSymbolButton : Button
    {
	    public CustomSymbolButton() : base("")
	    {
		    ThemeClass = "CustomRackButton";
		    Width = 24;
		    Height = 24;
		    MarginRight = 2;
		    Text = "A";
	    }

		protected override void OnContextMenu(PointerKind pointerKind, View subView, Vector? pt)
        {
			var menu = new Menu
			{
				InitItems = new MenuItem[]
				{
					new MenuItem{ Text=Translation.T("Customize..."), Clicked=(mi)=>{OnCustomize();} }
				}
			};

			// With no pointer position, the menu opens at the centre of the button's visible
			// bounds.
			TrackPopupMenu(menu, pt ?? VisibleBounds.Center, pointerKind);
		}

		void OnCustomize()
		{
			// Blank input is allowed, which is how a user reaches the empty-caption alternate
			// state.
			var dlg = new Dialogs.RenameDialog(Translation.T("Set Button Caption"), Text, (validateCallback) => { })
			{
				AllowBlank=true,
			};
			if (dlg.DoModal())
			{
				Text = dlg.NewName;
				TitleChanged?.Invoke();
			}
		}

		public Action TitleChanged;

		/// <summary>
		/// Hides the base Text so every caption change also updates StateAlternate; for example,
		/// setting "" turns it on and "A" turns it off. Code using a base-typed reference bypasses
		/// this.
		/// </summary>
		public new string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				base.Text = value;
                base.StateAlternate = string.IsNullOrEmpty(value);
			}
		}
    }
}
