using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// A window's table of shortcut keys, matching key presses to command ids
    /// </summary>
    public class ShortcutKeys : List<ShortcutKey>
    {
        public ShortcutKeys()
        {
        }

        public ShortcutKeys(IEnumerable<ShortcutKey> keys)
            : base(keys)
        {
        }

        /// <summary>
        /// Where a window is in a sequence of keystrokes: the keystrokes matched so far
        /// </summary>
        public class SequenceState
        {
            public int[] matchedTokens;
        }

        /// <summary>
        /// The keys by command id (the first key of each command)
        /// </summary>
        public Dictionary<string, ShortcutKey> BuildDictionary()
        {
            var dict = new Dictionary<string, ShortcutKey>();
            foreach (var k in this)
            {
                if (k.id != null && !k.deleted)
                    dict.TryAdd(k.id, k);
            }
            return dict;
        }

        /// <summary>
        /// Shows each key on the menu items of its command
        /// </summary>
        public void UpdateMenu(Menu menu, bool recursive = true)
        {
            var byCommand = new Dictionary<string, ShortcutKey>();
            foreach (var k in this)
            {
                if (k.id != null && !k.deleted)
                    byCommand.TryAdd(k.Command, k);
            }
            UpdateMenu(menu, byCommand, recursive);
        }

        static void UpdateMenu(Menu menu, Dictionary<string, ShortcutKey> byCommand, bool recursive)
        {
            foreach (var item in menu.Items)
            {
                if (item is Menu sub)
                {
                    if (recursive)
                        UpdateMenu(sub, byCommand, recursive);
                }
                else if (item is MenuItem mi && mi.Id != null)
                {
                    byCommand.TryGetValue(mi.Id, out var key);
                    if (mi.Shortcut != key)
                        mi.Shortcut = key;
                }
            }
        }

        /// <summary>
        /// Matches a key press, in a window's context, against the keys
        /// </summary>
        /// <remarks>
        /// A key with no context in its id works in every context. A press that starts (or
        /// continues) a sequence of keystrokes some key begins with is cancelled and noted in
        /// state, and matches once the sequence is complete; any other press ends the sequence.
        /// </remarks>
        /// <returns>The matched key, or null</returns>
        public ShortcutKey FindMatch(Key key, string context, ref SequenceState state)
        {
            if (!key.IsPress)
                return null;

            // Modifiers alone don't make a keystroke
            switch (key.KeyCode)
            {
                case KeyCode.Shift:
                case KeyCode.Control:
                case KeyCode.Alt:
                case KeyCode.LWin:
                case KeyCode.RWin:
                    return null;
            }

            var matched = (state?.matchedTokens ?? Array.Empty<int>()).Append(key.Token).ToArray();
            state = null;

            bool prefix = false;
            foreach (var k in this)
            {
                if (k.deleted || k.id == null)
                    continue;
                var keyContext = k.Context;
                if (keyContext != null && keyContext != context)
                    continue;

                var tokens = k.Tokens;
                if (tokens.Length < matched.Length || !tokens.Take(matched.Length).SequenceEqual(matched))
                    continue;

                if (tokens.Length == matched.Length)
                    return k;

                prefix = true;
            }

            if (prefix)
            {
                state = new SequenceState() { matchedTokens = matched };
                key.Cancel();
            }
            return null;
        }
    }
}
