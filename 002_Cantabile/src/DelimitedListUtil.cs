using System;
using System.Collections.Generic;
using System.Linq;

internal static class DelimitedListUtil
{
    // Clean, deduplicate & sort a collection of tags
    public static IEnumerable<string> Normalize(IEnumerable<string> tags)
    {
        // Trim runs before the blank check, so an entry of only spaces is dropped; duplicates
        // differing only in case keep the first one seen.
        return tags.Select(x => x.Trim())
            .Where(x => !string.IsNullOrEmpty(x))
            .Distinct(StringComparer.InvariantCultureIgnoreCase)
            .OrderBy(x => x, StringComparer.InvariantCultureIgnoreCase);
    }

    // Split and clean a tag list string
    public static string NormalizeString(string tags)
    {
        return Join(Split(tags));
    }

    // Split a tag list (also removes blanks)
    public static IEnumerable<string> Split(string tags)
    {
        if (string.IsNullOrEmpty(tags))
            return Enumerable.Empty<string>();

        // Both ';' and ',' split entries, so "a;b, c" gives a, b and c.
        return Normalize(tags.Split(new char[] { ';', ',' }));
    }

    // Join tags using separator
    public static string Join(IEnumerable<string> tags)
    {
        return string.Join(", ", Normalize(tags));
    }

    // Check if a tag string contains a specific tag
    public static bool Contains(string tags, string tag)
    {
        return Split(tags).Contains(tag, StringComparer.InvariantCultureIgnoreCase);
    }

    // Add tags to a tag list
    public static IEnumerable<string> Union(IEnumerable<string> tags, IEnumerable<string> tagsToAdd)
    {
        return Normalize(tags.Concat(tagsToAdd));
    }

    // Remove tags from a tag list
    public static IEnumerable<string> Except(IEnumerable<string> tags, IEnumerable<string> tagsToRemove)
    {
        // Matching is case sensitive here, unlike Normalize and Contains, and the result is not
        // normalized.
        return tags.Where(x => !tagsToRemove.Contains(x, StringComparer.InvariantCulture));
    }

    // Merge a set of tag lists into a state dictionary.
    // Returns a dictionary of tag names to parent states indicating:
    //   true = all parents have the tag
    //   null = some parents have the tag
    public static Dictionary<string, bool?> BuildTriState(IEnumerable<IEnumerable<string>> mergeItems)
    {
        // Get the union of tags on each of the parents
        var allParentTags = new HashSet<string>(StringComparer.InvariantCulture);

        // Check which tags are on all of the parents
        var allTags = new List<string>();
        // One set is reused for every parent and cleared each pass; its contents only last until
        // the next parent is read.
        var setTags = new HashSet<string>(StringComparer.InvariantCulture);

        bool first = true;
        foreach (var parentTags in mergeItems)
        {
            // Build set of tags for this parent
            setTags.Clear();
            foreach (var tag in parentTags)
            {
                // Add to set for this parent
                setTags.Add(tag);

                // Add to the union of all parent tags
                allParentTags.Add(tag);
            }

            // First time setup the current set of all tags
            if (first)
            {
                // ToList copies the set, so clearing setTags later does not empty allTags.
                allTags = setTags.ToList();
                first = false;
            }
            else
            {
                // Remove any tags from allTags that aren't in this parent's tags
                for (int i = allTags.Count - 1; i >= 0; i--)
                {
                    if (!setTags.Contains(allTags[i]))
                    {
                        // Walking backwards keeps the indexes of unvisited items valid during
                        // RemoveAt.
                        allTags.RemoveAt(i);
                    }
                }
            }
        }

        // Build the result dictionary
        var result = new Dictionary<string, bool?>(StringComparer.InvariantCultureIgnoreCase);

        // Populate all the known tags
        foreach (var tag in allParentTags)
            result[tag] = null;

        // Set checked state for all entries
        foreach (var tag in allTags)
            result[tag] = true;

        // Done!
        return result;
    }

}
