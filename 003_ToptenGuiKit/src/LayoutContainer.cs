using System;
using System.Linq;

namespace Topten.GuiKit
{
	/// <summary>
	/// Base class for all containers - doesn't add anything, just aggregates some common implementation
	/// </summary>
	public abstract class LayoutContainer : View
	{
        private ThemeData? _themeData;
        private EdgeInsets _padding;
        private Gravity _gravity;

        /// <summary>
        /// Constructor
        /// </summary>
        protected LayoutContainer()
		{
		}

		/// <summary>
		/// Gets or sets the padding applied to all sides of the layout
		/// </summary>
		public EdgeInsets Padding
		{
			get => _padding;

			set
			{
				_padding = value;
				// Padding changes the measured size, so a new measure is requested, not just a
				// layout.
				InvalidateMeasure();
			}
		}

		/// <summary>
		/// Gets or sets the gravity that controls how child items are positioned in this control when layed out.
		/// </summary>
		public Gravity Gravity
		{
			get => _gravity;

			set
			{
				_gravity = value;
				InvalidateMeasure();
			}
		}


		/// <summary>
		/// Called when measurement constraints changed
		/// </summary>
		protected override void OnLayoutContentChanged()
		{
			// When layout content changes we need to re-layout
			InvalidateLayout();

			// Also need to re-measure if we're wrapping content, because the preferred
			// size of the content might have changed
			if (!DimMath.IsKnownSize(Width) || !DimMath.IsKnownSize(Height))
			{
				InvalidateMeasure();
			}
		}

		/// <summary>
		/// Called when the geometry changes
		/// </summary>
		/// <param name="flags">The type of geometry charge</param>
		protected override void OnGeometryChanged(GeometryFlag flags)
		{
			// We don't need to re-layout of the position changed, because the position we
			// set the layed out controls to is relative to this control and not in
			// absolute coords (see: Layout()), so we can just let the control get repositioned when
			// this control moves.
			// We do, however, still need to layout and changes to the contentOffset.
			if (flags!=GeometryFlag.FramePosition)
			{
				InvalidateLayout();
			}
		}

		/// <summary>
		/// Called to layout the layout the contents of this container
		/// </summary>
		protected override void OnLayoutSubviews()
		{
		}


		/// <summary>
		/// Create an automation peer that will provide automation services for this control
		/// </summary>
		/// <returns>An automation peer</returns>
		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new AutomationLayoutContainer(this);
		}

		/// <summary>
		/// Provide the class name for diagnostic purposes
		/// </summary>
		/// <returns>Class name</returns>
		public override string OnGetClassName() => "LayoutContainer";

		/// <summary>
		/// (OBSOLETE) Mark this layout container as a "radio group" through which radio button children can be
		/// selected.
		/// </summary>
		public bool IsRadioGroup { get; set; }

        /// <summary>
        /// Gets the background drawable, loaded from the theme data
        /// </summary>
        public IDrawable? ThemeBackground => _themeData?.Background;

        /// <summary>
        /// Called after the theme data has been loaded
        /// </summary>
        protected override void OnLoadTheme()
        {
            base.OnLoadTheme();
            _themeData = GetThemeClass<ThemeData>();
        }

        /// <summary>
        /// Draw the background
        /// </summary>
        /// <param name="ctx"></param>
        protected override void OnDraw(DrawingContext ctx)
        {
            base.OnDraw(ctx);
            if (_themeData != null && _themeData.Background != null)
            {
                ctx.DrawDrawable(_themeData.Background, VisibleBounds, ControlState);
            }
        }

        /// <summary>
        /// Called after the control state has changed
        /// </summary>
        /// <param name="oldState">The old control state</param>
        protected override void OnControlStateChanged(ControlState oldState)
		{
			// Redraws only when the background drawable reports that the state change alters its
			// appearance.
			if (_themeData!=null && _themeData.Background.DoesNeedRedraw(oldState, ControlState))
			{
				Invalidate();
			}
			base.OnControlStateChanged(oldState);
		}

		internal class AutomationLayoutContainer : AutomationPeerView<LayoutContainer>, IAutomationPatternSelection
		{
			public AutomationLayoutContainer(LayoutContainer owner) : base(owner)
			{
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.Pane;
			}

			public override AutomationPeer? GetPattern(Type itf)
			{
				if (Owner is { } view)
				{
					// Do radio group selection?
					if (itf==typeof(IAutomationPatternSelection) && view.IsRadioGroup)
						return this;
				}	

				return base.GetPattern(itf);
			}

			bool IAutomationPatternSelection.GetCanSelectMultiple()
			{
				return false;
			}

			bool IAutomationPatternSelection.GetIsSelectionRequired()
			{
				return true;
			}

			AutomationPeer[]? IAutomationPatternSelection.GetSelection()
			{
				if (Owner == null)
					return null;

				// Get all radio button sub-views
				var radioButtons = Owner.AllSubViews(true).OfType<RadioButton>();

				// Return all that are checked
				var peers = radioButtons.Where(x => x.StateChecked).Select(x => x.AutomationPeer).ToArray();
				return peers;
			}
		}

        private class ThemeData
        {
            public IDrawable? Background;
        }
    }
}
