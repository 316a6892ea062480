using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Codes plus modifiers / hot keys.
    /// </summary>
    public class Key
    {
		/// <summary>
		/// Key event kind
		/// </summary>
        public KeyEventKind EventKind;

		/// <summary>
		/// Raw keycode sent to GuiKit from operating system.
		/// </summary>
        public int OSKeyCode;

		/// <summary>
		/// The hardware device scan code from the keyboard.
		/// </summary>
        public int ScanCode;

		/// <summary>
		/// The device independent keycode (see <see cref="KeyCodes"/>)
		/// </summary>
        public int KeyCode;

		/// <summary>
		/// The character code.
		/// </summary>
        public char CharCode;

		/// <summary>
		/// Modifiers that are active at this moment
		/// </summary>
        public KeyModifier Modifiers;

		/// <summary>
		/// Characters typed, if event kind is KeyEventKind.Characters, otherwise will be null.
		/// </summary>
		/// <remarks>
		/// This will be a string if a key was normally pressed and characters typed as a result (eg: 
		/// a normal, non-command key).  The <see cref="KeyCode"/> property
		/// will be KeyCodes.Unknown in this case.  Strings will never contain 
		/// control characters like newline or tab.
		/// </remarks>
        public string Characters;

        /// <summary>
        /// True if this is a right-hand modifier key
        /// </summary>
        public bool IsRightModifier;

		/// <summary>
		/// True if this key event is an auto-repeat
		/// </summary>
		public bool IsRepeat;

		/// <summary>
		/// The view to whom the event was sent and which is providing first responder handling.
		/// </summary>
        public View TargetView;

		/// <summary>
		/// True if this key event has been handled.
		/// </summary>
		internal bool Handled;

		/// <summary>
		/// Quick check for a key press
		/// </summary>
        public bool IsPress => EventKind == KeyEventKind.Press;

		/// <summary>
		/// Quick check for a key release
		/// </summary>
        public bool IsRelease => EventKind == KeyEventKind.Release;

		/// <summary>
		/// Quick check for a character typed
		/// </summary>
        public bool IsCharacters => EventKind == KeyEventKind.Characters;

		/// <summary>
		/// Quick check if a key event has been cancelled
		/// </summary>
        public bool IsCancelled => EventKind == KeyEventKind.Cancelled;

		/// <summary>
		/// Converts this key to a key token
		/// </summary>
		public int Token => ShortcutKey.EncodeToken(Modifiers, CharCode);

		/// <summary>
		/// Gets a printable human readable display name for this key
		/// </summary>
		public string DisplayName
		{
			get
			{
				// A zero token means no modifiers and a null character code.
				if (Token == 0)
					return "<none>";

				// It would be nicer to use proper KeyCode and Modifier fields from this
				// key info, but unfortunately on some platforms when Ctrl or Cmd are 
				// pressed, the system translates weird control characters in the Characters
				// and KeyCode fields, so need to parse the key token back out.
				return ShortcutKey.FormatDisplay((KeyModifier)(Token>>16), (char)(Token & 0xFFFF));
			}
		}

		/// <summary>
		/// Cancels the current key event
		/// </summary>
		public void Cancel()
		{
			// Marking the event cancelled and clearing its data stops later handlers from acting
			// on the original key or characters.
			this.EventKind = KeyEventKind.Cancelled;
			this.Characters = null;
			this.KeyCode = 0;
			this.CharCode = '\0';
		}
	}
}
