/*
 * Turns a route template into a case-insensitive regex anchored at the start and matches request
 * paths against it. Letters and digits are copied literally, a parenthesised group is copied as
 * raw regex, a colon followed by a name becomes a named parameter with an optional pattern, and
 * any other character is escaped. MatchRoute copies the named parameters into an ExportJob's
 * options and splits the path into Source and Destination.
 */
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

internal static class RouteTemplate
{
    public static Regex BuildRegex(string template)
    {
        var sb = new StringBuilder();
        sb.Append('^');
        for (int i = 0; i < template.Length; i++)
        {
            char ch = template[i];
            if (char.IsLetterOrDigit(ch))
            {
                sb.Append(ch);
                continue;
            }

            // Explicit regex group?
            string group = ExtractGroup(template, ref i);
            if (group != null)
            {
                sb.AppendFormat(StringDecoder.GetString(1409860222), group);
                // ExtractGroup leaves the index just past the closing parenthesis, so stepping
                // back one keeps the loop's increment from skipping a character; the parameter
                // branch does the same.
                i--;
                continue;
            }

            // Named parameter?
            if (ch == ':')
            {
                i++;
                int start = i;
                while (i < template.Length && char.IsLetterOrDigit(template[i]))
                    i++;

                if (i > start)
                {
                    string name = template.Substring(start, i - start);
                    string pattern = ExtractGroup(template, ref i);
                    if (pattern == null)
                        pattern = StringDecoder.GetString(1409860234);
                    sb.AppendFormat(StringDecoder.GetString(1409860246), name, pattern);
                    i--;
                    continue;
                }
                // A colon not followed by a letter or digit steps back to itself and is escaped as
                // a literal.
                i--;
            }

            sb.Append(Regex.Escape(ch.ToString()));
        }

        // Only the start is anchored; MatchRoute checks where the match ends.
        return new Regex(sb.ToString(), RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    }

    private static string ExtractGroup(string template, ref int position)
    {
        // Returns null and leaves position unchanged when there is no '(' there or the parentheses
        // never balance; a backslash skips the character after it. For "(a(b)c)x" at 0 it returns
        // "a(b)c" and moves position to 7.
        if (position >= template.Length)
            return null;
        if (template[position] != '(')
            return null;

        int i = position;
        int depth = 0;
        while (i < template.Length)
        {
            if (template[i] == '\\')
            {
                i += 2;
                continue;
            }

            if (template[i] == '(')
                depth++;

            if (template[i] == ')')
            {
                depth--;
                if (depth == 0)
                    break;
            }
            i++;
        }

        if (i < template.Length)
        {
            string group = template.Substring(position + 1, i - position - 1);
            position = i + 1;
            return group;
        }

        return null;
    }

    public static ExportJob MatchRoute(string template, string path)
    {
        var regex = BuildRegex(template);
        var match = regex.Match(path);
        if (!match.Success)
            return null;

        int length = match.ToString().Length;
        // The match must end at the end of the path or just before a '/', so template "song"
        // rejects "songs" but accepts "song/x".
        if (length < path.Length && path[length] != '/')
            return null;

        var job = new ExportJob();
        var groups = match.Groups;
        // Numbered groups have digit names such as "0", so this keeps only named parameters.
        foreach (var name in regex.GetGroupNames().Where(x => !char.IsDigit(x[0])))
        {
            job.Options.Set<string>(name, groups[name].ToString());
        }
        // The matched part becomes Source and the remainder, starting at its '/', becomes
        // Destination.
        job.Source = path.Substring(0, length);
        job.Destination = path.Substring(length);
        return job;
    }
}
