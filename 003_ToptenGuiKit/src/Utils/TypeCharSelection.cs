using System;

namespace Topten.GuiKit.Utils
{
    /// <summary>
    /// Jumps a list's selection to the next item whose text starts with the letters typed so far,
    /// resetting the typed text after a pause or an outside selection change.
    /// </summary>
    internal class TypeCharSelection
    {
        public interface ISite
        {
            int Count { get; }
            int SelectedIndex { get; }
            string GetItemText(int index);
        }

        public TypeCharSelection(ISite site)
        {
            _site = site;
        }

        /// <summary>
        /// Returns the index to select, -1 when the list is empty, or null when a space starts a
        /// search so the caller can treat it as "move to next".
        /// </summary>
        public int? GetSelection(char ch)
        {
            // If no characters within 1 second, reset the search.
            var now = Timer.TickCount;
            // Ticks are compared as unsigned, so the subtraction still gives the elapsed time
            // across a counter wraparound.
            if (now - _lastTick > 1000)
                _typedText = "";
            _lastTick = now;

            // If the selection has changed since last time we did a search, reset the search
            if (_lastSelection != _site.SelectedIndex)
                _typedText = "";

            // Any items at all?
            int count = _site.Count;
            if (count == 0)
                return -1;

            // Space only permitted if not the first character in the search
            if (ch == ' ')
            {
                if (_typedText == "")
                {
                    // Starting with a space = move to next
                    return null;
                }
            }

            // Build the string to search for
            string ss = new string(ch, 1);
            // Repeating the same single letter ("a", "a") keeps the text at "a", so each press
            // cycles to the next item starting with "a" instead of searching for "aa".
            if (string.Compare(_typedText, ss, true) != 0)
            {
                _typedText += ss;
            }

            // Find currently selected item
            int sel = _site.SelectedIndex;
            if (sel < 0)
            {
                sel = 0;
            }
            else
            {
                // If we're only on char 1 of the search text, we can move to the next
                if (_typedText.Length == 1)
                 sel++;
            }

            // Find next match
            for (int i = 0; i < count; i++)
            {
                // Wraps around, e.g. with 5 items and sel 4, the search checks 4, 0, 1, 2, 3; sel
                // can equal count after the increment, which the modulo also handles.
                var next = (sel+i) % count;
                if (_site.GetItemText(next).StartsWith(_typedText, StringComparison.InvariantCultureIgnoreCase))
                    return _lastSelection = next;
            }

            // Didn't find a match, keep the current selection
            return _lastSelection = _site.SelectedIndex;
        }


        private ISite _site;
        private uint _lastTick;
        private int _lastSelection;
        private string _typedText = "";
    }
}
