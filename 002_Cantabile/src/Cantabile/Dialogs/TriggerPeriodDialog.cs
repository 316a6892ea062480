/*
 * Modal dialog that shows a re-trigger period in milliseconds in an integer field and exposes the
 * edited value through TriggerPeriod.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class TriggerPeriodDialog : Dialog
    {
		/// <summary>
		/// Limited to zero and up by MinValue.
		/// </summary>
		private IntegerField _triggerPeriod;

		public TriggerPeriodDialog(int period)
		{
            Title = Translation.T("Set Binding Re-trigger Period");
			Content = new LinearLayout(Orientation.Vertical)
			{
				Padding = new EdgeInsets(10),
                Spacing = 8,
				InitSubViews = new View[]
				{
					new Label(string.Format(Translation.T("Re-trigger Period (milliseconds)"), Title)),
					_triggerPeriod = new IntegerField()
                    {
                        Value = period,
                        Width = 230,
                        MarginTop = -3,
                        MinValue = 0
                    },
                    new TextView("The re-trigger period controls how much time must\nelapse before this binding can be re-triggered"),
					new OKCancelButtons(),
				}
			};
		}

		/// <summary>
		/// Reads the field directly, so it returns whatever the field holds at the time of the
		/// call, whether or not OK was pressed.
		/// </summary>
		public int TriggerPeriod
		{
			get { return _triggerPeriod.Value; }
		}

    }
}
