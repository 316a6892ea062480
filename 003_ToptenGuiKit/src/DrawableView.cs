/*
 * Draws one drawable across the view. The drawable is an explicitly set image if there is one,
 * otherwise the image from the theme class loaded in OnLoadTheme. Measuring uses that drawable's
 * point size, and a control-state change triggers a redraw when the drawable reports that the
 * change alters it. The automation peer reports the view as an image.
 */
namespace Topten.GuiKit
{
	/// <summary>
	/// A simple view for showing an image
	/// </summary>
	public class DrawableView : View
	{
		private ThemeData _themeData;
		private IDrawable _image;

		/// <summary>
		/// Construct an instance of DrawableView
		/// </summary>
		public DrawableView()
		{
			TakesFocus = false;
			TabStop = false;
		}

		/// <summary>
		/// Set the image to be displayed
		/// </summary>
		/// <remarks>This supercedes the theme's 'Image' item</remarks>
		public IDrawable Image
		{
			get
			{
				return _image;
			}
			set
			{
				_image = value;
				Invalidate();
			}
		}

		/// <summary>
		/// The explicit Image takes priority over the theme image. The result is null when neither
		/// is set, including before the theme has loaded.
		/// </summary>
		private IDrawable ResolvedImage
		{
			get
			{
				if (_image != null)
					return _image;
				if (_themeData != null)
					return _themeData.Image;
				return null;
			}
		}

		protected override void OnLoadTheme()
		{
			base.OnLoadTheme();
			_themeData = GetThemeClass<ThemeData>();
		}

		private class ThemeData
		{
			public IDrawable Image;
		}

		protected override void OnControlStateChanged(ControlState oldState)
		{
			// Avoids a repaint when the drawable looks the same in both states.
			if (ResolvedImage.DoesNeedRedraw(oldState, ControlState))
			{
				Invalidate();
			}

			base.OnControlStateChanged(oldState);
		}

		protected override void OnDraw(DrawingContext ctx)
		{
			// Base draw
			base.OnDraw(ctx);

			// The current control state is passed so that state-aware drawables can render
			// differently.
			ctx.DrawDrawable(ResolvedImage, VisibleBounds, ControlState);
		}

		protected override SizeI OnMeasureContent(ScaleFactor dpi, MeasureKind measureKind, int parentWidth, int parentHeight)
		{
			// A drawable without a point size, or no drawable at all, falls back to 100 by 100
			// points scaled by dpi.
			var s = ResolvedImage?.PointSize;
			if (s!=null)
			{
				return dpi.ToPixels(s.Value);
			}
			else
			{
				return dpi.ToPixels(new Size(100, 100));
			}
		}

		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new AutomationDrawableView(this);
		}

		public override string OnGetClassName()
		{
			return "DrawableView";
		}

		public class AutomationDrawableView : AutomationPeerView<DrawableView>
		{
			public AutomationDrawableView(DrawableView owner) : base(owner)
			{
			}

			protected override AutomationControlType GetControlType()
			{
				return AutomationControlType.Image;
			}

			protected override bool GetIsContent()
			{
				return true;
			}

			protected override bool GetIsControl()
			{
				return true;
			}
		}
	}
}
