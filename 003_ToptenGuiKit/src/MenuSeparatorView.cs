namespace Topten.GuiKit
{
    /// <summary>
    /// Thin divider between items, oriented to fit its parent.
    /// </summary>
    internal class MenuSeparatorView : View
    {
        class ThemeData
        {
            public IDrawable Background;
            public double Size = 5;
		}

        public MenuSeparatorView(MenuBase separator)
        {
			ThemeClass = ".Separator";

			separator.View = this;
			Gone = separator.Hidden;
        }

        bool IsHorizontal
        {
            get
            {
				// Separators in a horizontal layout such as the menu bar are vertical lines;
				// everywhere else they are horizontal.
				return Superview is LinearLayout ll && ll.Orientation==Orientation.Horizontal;
			}
        }

        protected override void OnSuperviewChanged()
        {
            base.OnSuperviewChanged();

            if (IsHorizontal)
            {
                // In a bar: full height and 3 wide. In a popup: full width and 9 high.
                Height = AutoSize.FillParent;
                Width = 3;
            }
            else
            {
                Width = AutoSize.FillParent;
                Height = 9;
            }
        }

        protected override void OnTouch(Touch touch)
        {
			// Prevent edge scrolling
			touch.Flags |= TouchFlags.NoEdgeScroll;

			// Default processing
			base.OnTouch(touch);
		}

        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
			var td = GetThemeClass<ThemeData>();
			// Only the theme background is used; the theme's Size value is not read here.
			Background= td.Background;
        }


        /// <summary>
        /// Creates the automation view logic for this screen
        /// </summary>
        /// <returns>A peer view object.</returns>
        protected override AutomationPeerView OnCreateAutomationPeer()
        {
			return new AutomationSeparator(this);
        }

        /// <inheritdoc/>
		public override string OnGetClassName() => "Separator";

		/// <summary>
		/// Implementation of automatic testing view for a MenuSeparatorView
		/// </summary>
		public class AutomationSeparator : AutomationPeerView<MenuSeparatorView>
		{
			/// <summary>
			/// Initializes an instance of <see cref="AutomationSeparator"/>
			/// </summary>
			/// <param name="owner"><see cref="MenuSeparatorView"/> to wrap.</param>
			public AutomationSeparator(MenuSeparatorView owner) : base(owner)
			{
			}

			/// <summary>
			/// Returns the <see cref="AutomationControlType"/> associated with the owner <see cref="MenuSeparatorView"/>.
			/// </summary>
			/// <returns>An <see cref="AutomationControlType"/> containing the type of the element.</returns>
			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.Separator;
			}

			/// <summary>
			/// Returns true if the owner <see cref="MenuSeparatorView"/> is enabled.
			/// </summary>
			/// <returns>True if the element is enabled.</returns>
			protected override bool GetIsEnabled()
			{
				return Owner?.StateInactive != true;
			}
		}

	}
}
