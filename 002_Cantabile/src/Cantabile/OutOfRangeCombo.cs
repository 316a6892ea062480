/*
 * A combo box offering the Discard, Clamp and Slide out-of-range modes with translated labels;
 * FormatItem throws on any other mode value.
 */
using System;
using Cantabile;
using Topten.GuiKit;

namespace Cantabile
{
	class OutOfRangeCombo : ComboBox<Core.OutOfRangeMode>
	{
		public OutOfRangeCombo()
		{
			Width = 70;
			FormatItem = x => { switch (x)
					{
						case Core.OutOfRangeMode.Discard: return Translation.T("Discard");
						case Core.OutOfRangeMode.Clamp: return Translation.T("Clamp");
						case Core.OutOfRangeMode.Slide: return Translation.T("Slide");


						default: throw new NotImplementedException();
					}};
			LoadItems = new[] { Core.OutOfRangeMode.Discard, Core.OutOfRangeMode.Clamp, Core.OutOfRangeMode.Slide };
		}
	}
}
