using System;
using System.Collections.Generic;
using System.Text;

namespace Topten.GuiKit
{
    /// <summary>
    /// Implements support for mnemonics
    /// </summary>
    public static class Mnemonic
    {
        /// <summary>
        /// Removes all mnemonic prefixes from text.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>The text with all non escaped single ampersands removed.</returns>
        public static string CleanText(string text)
        {
            // Null passes through unchanged.
            if (text == null)
                return text;

            var i = text.IndexOf('&');
            if (i < 0)
                return text;

            // Text before the first ampersand is copied unchanged.
            var sb = new StringBuilder(text.Substring(0, i));
            for (; i < text.Length; i++)
            {
                var ch = text[i];
                if (text[i] == '&')
                {
                    // A trailing lone ampersand is dropped, not kept as a literal.
                    if (i + 1 < text.Length)
                    {
                        // "&&" becomes one literal ampersand; for "&File", the ampersand is
                        // dropped and 'F' is kept by the next pass.
                        if (text[i + 1] == '&')
                        {
                            sb.Append('&');
                            i++;
                        }
                        continue;
                    }
                    continue;
                }

                sb.Append(ch);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the shortcut key from some text with mnemonics
        /// </summary>
        /// <param name="text">The text with mnemonics</param>
        /// <returns>The shortcut key</returns>
        public static char FromText(string text)
        {
            if (text == null)
                return '\0';

            // Upper-cased here so the returned key is upper-case, e.g. "&save" gives 'S'.
            text = text.ToUpper();
            int i = 0;
            while ((i = text.IndexOf('&', i)) >= 0)
            {
                // A trailing ampersand has no key after it, so the result is no key.
                if (i + 1 >= text.Length)
                    return '\0';
                if (text[i + 1] != '&')
                    return char.ToUpper(text[i + 1]);
                // Skips an escaped "&&" pair so it is not taken as a marker.
                i += 2;
            }

            return '\0';
        }

        /// <summary>
        /// Enumerates the parts of the string
        /// </summary>
        /// <param name="text">The text with mnemonics</param>
        /// <returns>An enumerable sequence of tuples (text to display, is underNote)</returns>
        public static IEnumerable<Tuple<string,bool>> GetParts(string text)
        {
            // Unlike the other methods, a null text throws here.
            int pos = 0;
            int start = 0;
            while (pos < text.Length)
            {
                var ch = text[pos];
                if (ch == '&')
                {
                    // decode preceeding text
                    if (pos > start)
                        yield return new Tuple <string,bool>(text.Substring(start, pos - start), false);

                    // For "&File", yields ("F", true) then ("ile", false).
                    if (pos + 1 < text.Length)
                    {
                        if (text[pos + 1] == '&')
                            yield return new Tuple<string, bool>("&", false);
                        else
                            yield return new Tuple<string, bool>(new string(text[pos + 1], 1), true);
                        pos += 2;
                        start = pos;
                        continue;
                    }
                    else
                    {
                        // A trailing lone ampersand is shown literally, unlike CleanText, which
                        // drops it.
                        yield return new Tuple<string, bool>("&", false);
                        pos++;
                        start = pos;
                        continue;
                    }
                }
                pos++;
            }

            // Output the last part
            if (pos > start)
                yield return new Tuple<string, bool>(text.Substring(start, pos - start), false);
        }
    }
}
