using System;

/// <summary>
/// Marker attribute with no members, applicable only to properties and fields.
/// </summary>
[AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
sealed class PropertyFieldAttribute : Attribute
{
}

static class FuzzyMatcher
{
    private const int StartWholeWordBonus = 5;
    private const int NewWordStartBonus = 5;
    private const int AdjacentFoundBonus = 1;
    private const int LetterFoundPoints = 1;

    #region Measurements
    /// <summary>
    /// Returns the best score of the pattern over all positions in the
    /// text where the first pattern character occurs, or 0.0 if none.
    /// </summary>
    public static double Similarity(string text, string pattern)
    {
        if (text == null)
        {
            throw new ArgumentNullException("text");
        }
        if (pattern == null)
        {
            throw new ArgumentNullException("pattern");
        }

        // Lower-casing both strings makes matching case-insensitive, using the current culture.
        text = text.ToLower();
        pattern = pattern.ToLower();

        if (pattern.Length == 0)
        {
            return 0.0;
        }

        int index = 0;
        double best = 0.0;
        while (true)
        {
            int found = text.IndexOf(pattern[0], index);
            if (found < 0)
            {
                return best;
            }
            best = Math.Max(ScoreAt(text, pattern, found), best);
            // Searching past found tries each occurrence once and guarantees the loop ends.
            index = found + 1;
        }
    }

    /// <summary>
    /// We add the following points.
    /// + 5 points for starting at the beginning of the text
    /// + 5 points for a first match on a new word start
    /// + 1 point per match directly after the previous one
    /// + 1 point per match
    /// </summary>
    public static double ScoreAt(string text, string pattern, int start)
    {
        // It's OK if it doesn't start at the beginning.
        int score = start == 0 ? StartWholeWordBonus : 0;

        bool newWord = true;
        foreach (char c in pattern)
        {
            int found = text.IndexOf(c, start);
            if (found < 0)
            {
                // Any character missing after the previous match gives 0.
                return 0.0;
            }

            // Only the first pattern character can earn the new-word bonus.
            if (newWord)
            {
                if (found == 0 || Char.IsWhiteSpace(text[found - 1]))
                {
                    score += NewWordStartBonus;
                }
            }

            if (found == start)
            {
                score += AdjacentFoundBonus;
            }
            score += LetterFoundPoints;
            start = found + 1;
            newWord = false;
        }

        return score;
    }
    #endregion
}
