/*
 * Element that sets aya and ayb to -1, measures through pm.din, and returns brx() from og.ddq.
 */
using System.Collections.Generic;

internal sealed class SizedElement : rr, og, Element
{
	public SizedElement() {
		this.aya(-1d);
		this.ayb(-1d);
	}

	protected override Size MeasureOverride(double x, double y) {
		return pm.din(this, x, y);
	}

	IEnumerable<Element> og.ddq() {
		return this.brx();
	}
}
