using System;
using System.Collections.Generic;
using System.Linq;

namespace Topten.GuiKit
{
    /// <summary>
    /// Shortcut keys of more than one keystroke: the keystrokes are written one after the other,
    /// separated by ", " (eg: "Ctrl+K, Ctrl+C")
    /// </summary>
    public partial class ShortcutKey
    {
        const uint KEYEVENTF_KEYUP = 0x0002;
        const uint KEYEVENTF_UNICODE = 0x0004;

        const string SequenceSeparator = ", ";

        /// <summary>
        /// The token of one keystroke (see <see cref="FormatToken"/>); letters count as upper case
        /// </summary>
        public static int EncodeToken(KeyModifier modifiers, char ch)
        {
            return FormatToken(modifiers, char.ToUpperInvariant(ch));
        }

        /// <summary>
        /// The name of one keystroke
        /// </summary>
        public static string FormatDisplay(KeyModifier modifiers, char ch)
        {
            return impl_Format(modifiers, ch);
        }

        /// <summary>
        /// The name of a sequence of keystrokes
        /// </summary>
        public static string Format(IEnumerable<ValueTuple<KeyModifier, char>> sequence)
        {
            return string.Join(SequenceSeparator, sequence.Select(x => impl_Format(x.Item1, x.Item2)));
        }

        /// <summary>
        /// The name of a sequence of keystrokes, for display
        /// </summary>
        public static string FormatDisplay(IEnumerable<ValueTuple<KeyModifier, char>> sequence)
        {
            return Format(sequence);
        }

        /// <summary>
        /// The name of the keystrokes a key names, for display; null if it doesn't parse
        /// </summary>
        public static string FormatDisplay(string key)
        {
            return Parse(key, out var sequence) ? FormatDisplay(sequence) : null;
        }

        /// <summary>
        /// The name of a sequence of keystroke tokens
        /// </summary>
        public static string FormatTokensDisplay(int[] tokens)
        {
            return string.Join(SequenceSeparator, tokens.Select(t => impl_Format((KeyModifier)(t >> 16), (char)(t & 0xFFFF))));
        }

        /// <summary>
        /// Reads a sequence of keystrokes; false if any of them isn't a valid key
        /// </summary>
        public static bool Parse(string key, out List<ValueTuple<KeyModifier, char>> sequence)
        {
            sequence = new List<ValueTuple<KeyModifier, char>>();
            if (string.IsNullOrEmpty(key))
                return false;

            foreach (var part in key.Split(SequenceSeparator))
            {
                if (!impl_Parse(part, out var modifiers, out var ch))
                {
                    sequence = null;
                    return false;
                }
                sequence.Add((modifiers, ch));
            }
            return true;
        }

        /// <summary>
        /// The tokens of the keystrokes a key names (empty if it doesn't parse)
        /// </summary>
        public static int[] ParseKeyToTokens(string key)
        {
            if (!Parse(key, out var sequence))
                return Array.Empty<int>();
            return sequence.Select(x => FormatToken(x.Item1, x.Item2)).ToArray();
        }

        /// <summary>
        /// The tokens of this key's keystrokes (empty if it doesn't parse)
        /// </summary>
        internal int[] Tokens => ParseKeyToTokens(_key);

        /// <summary>
        /// The command part of the id (after the context)
        /// </summary>
        internal string Command
        {
            get
            {
                int pos = id.IndexOf('|');
                return pos < 0 ? id : id.Substring(pos + 1);
            }
        }
    }
}
