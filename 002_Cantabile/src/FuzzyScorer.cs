/*
 * Ranks how well a pattern matches a string, ignoring case, by scoring each occurrence of the
 * pattern's first character and keeping the highest. An empty pattern scores 0.
 */
using SkiaSharp;
using System;
using System.Linq;
using System.Security.Cryptography;

static class FuzzyScorer
{
	public static double ComputeSimilarity(string str, string pattern)
	{
		if (str == null)
			throw new ArgumentNullException(nameof(str));
		if (pattern == null)
			throw new ArgumentNullException(nameof(pattern));

		str = str.ToLower();
		pattern = pattern.ToLower();

		if (pattern.Length == 0)
		{
			return 0;
		}

		double best = 0;
		int pos = 0;
		while (true)
		{
			int i = str.IndexOf(pattern[0], pos);
			if (i < 0)
				break;

			best = Math.Max(ScoreAt(str, pattern, i), best);
			pos = i + 1;
		}
		return best;
	}

	/// <summary>
	/// Trace: "abc" with pattern "ab" at i=0 scores 5, then 'a' adds 5+1+1, then 'b' adds 1+1,
	/// giving 14. A character missing after the position makes the score 0.
	/// </summary>
	public static double ScoreAt(string str, string pattern, int i)
	{
		double score = i == 0 ? 5 : 0;

		bool isFirst = true;
		foreach (var ch in pattern)
		{
			int found = str.IndexOf(ch, i);
			if (found < 0)
				return 0;

			if (isFirst)
			{
				if (found == 0 || char.IsWhiteSpace(str[found - 1]))
					score += 5;
			}

			if (found == i)
				score += 1;
			score++;
			i = found + 1;
			isFirst = false;
		}

		return score;
	}
}
