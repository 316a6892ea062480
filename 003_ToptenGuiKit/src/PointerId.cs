namespace Topten.GuiKit
{
	/// <summary>
	/// Classification of pointer ids used in <see cref="Pointer"/> variables.
	/// </summary>
	public static class PointerId
	{
		/// <summary>
		/// Device id for the system mouse.
		/// </summary>
		public const int Mouse = 0x10000000;

		/// <summary>
		/// Device id for the system pen/stylus.  Also used for all
		/// pen/stylus devices.
		/// </summary>
		public const int Pen = 0x10000002;

		/// <summary>
		/// Returns the classification of the pointer device.
		/// </summary>
		public static PointerKind GetPointerKind(int pointerId)
		{
			// Negative ids mean no pointer; every non-negative id that is neither the mouse nor
			// the pen is treated as a touch contact.
			if (pointerId < 0)
				return PointerKind.None;

			if (pointerId == Mouse)
				return PointerKind.Mouse;

			if (pointerId == Pen)
				return PointerKind.Pen;

			return PointerKind.Touch;
		}
	}
}
