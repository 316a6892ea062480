/*
 * Shows a color as its hex text plus a swatch square, letting the user pick a new one. OnClick
 * seeds a ColorDialog with the current color and, if accepted, routes through SetValueAndFire,
 * which the automation peer also uses, so both paths update Text and raise Click. OnDraw needs
 * _themeData, which OnLoadTheme fills.
 */
namespace Topten.GuiKit
{
	/// <summary>
	/// Control for displaying and changing a color value.
	/// </summary>
	public class ColorButton : Button
	{
		public ColorButton()
			: base("#000000")
		{
			ThemeClass = "ColorButton";
			Value = Color.Black;
			Padding = new EdgeInsets(20, 0, 20, 0);
		}

		private
        ThemeData _themeData;

		private
		Color _value;

		public Color Value
		{
			get { return _value; }
			set
			{
				// Text and redraw change only on a real change; for example R=255, G=128, B=0
				// gives the text "#FF8000".
				if (_value != value)
				{
					_value = value;
					Text = $"#{Value.R:X2}{Value.G:X2}{Value.B:X2}";
					Invalidate();
				}
			}
		}

		public override void OnClick()
		{
			var dlg = new ColorDialog();
			dlg.Value = _value;
			// Cancelling the dialog leaves the value untouched and raises no Click.
			if (dlg.Prompt())
				SetValueAndFire(dlg.Value);
		}

		void SetValueAndFire(Color value)
		{
			Value = value;

			// Standard behaviour is to fire click event
			var click = Click;
			if (click != null)
				click();
		}

		protected override void OnDraw(DrawingContext ctx)
		{
			base.OnDraw(ctx);

			// Draw the color bar
			var rcPixel = VisibleBounds;
			// A square as tall as the bounds at the left edge; it shrinks by a snapped 4 points
			// for the outline, then 1 more for the color, leaving a thin outline ring.
			var rcInner = new Rectangle(0, rcPixel.Top, rcPixel.Height, rcPixel.Height);
			rcInner = rcInner.Inflate(
				SnapExtensions.Snap(-4, DpiContent), 
                SnapExtensions.Snap(-4, DpiContent));

			ctx.FillRectangle(rcInner, _themeData.OutlineColor.Resolve(ControlState));

            rcInner = rcInner.Inflate(
				SnapExtensions.Snap(-1, DpiContent), 
                SnapExtensions.Snap(-1, DpiContent));

			ctx.FillRectangle(rcInner, _value);
		}


		private
		class ThemeData
		{
			public IColor OutlineColor = Color.Black;
		}

		protected override void OnLoadTheme()
		{
			base.OnLoadTheme();
			_themeData = this.GetThemeClass<ThemeData>();
		}

		protected override AutomationPeerView OnCreateAutomationPeer()
		{
			return new AutomationColorButton(this);
		}

		class AutomationColorButton : AutomationButton, IAutomationPatternValue
		{
			public AutomationColorButton(ColorButton owner) : base(owner)
			{
			}

			ColorButton Owner => (ColorButton)base.Owner;

			string IAutomationPatternValue.GetValue()
			{
				return Owner.Text;
			}

			void IAutomationPatternValue.SetValue(string value)
			{
				if (Owner.IsInteractive)
				{
					Owner.SetValueAndFire(Color.Parse(value));
				}
			}

			bool IAutomationPatternValue.GetIsReadOnly()
			{
				return false;
			}
		}
	}
}
