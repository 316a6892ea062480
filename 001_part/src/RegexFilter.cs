/*
 * Builds a name filter from semicolon-separated regular expressions, each marked as an include or
 * an exclude. SplitPatterns cuts the text into segments, and the constructor sorts them into
 * compiled regex lists. IsMatch accepts a name when it matches some include, or when there are no
 * includes, and matches no exclude. For example, "\.cs$;-test" accepts "Main.CS" but rejects
 * "MainTest.cs", because matching ignores case. AreValidPatterns checks a pattern text the same
 * way without building a filter.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

internal sealed class RegexFilter : FilterBase
{
  private string patternText;
  private ArrayList includes;
  private ArrayList excludes;

  public RegexFilter(string patternText)
  {
    this.patternText = patternText;
    this.includes = new ArrayList();
    this.excludes = new ArrayList();
    this.BuildRegexes();
  }

  /// <summary>
  /// Checks one whole pattern with the same options, without splitting on semicolons or reading a
  /// sign.
  /// </summary>
  public static bool IsValidRegex(string pattern)
  {
    bool isValid = true;
    try
    {
      new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }
    catch (ArgumentException ex)
    {
      isValid = false;
    }
    return isValid;
  }

  /// <summary>
  /// This returns false instead of throwing when any segment fails to compile, and also when
  /// SplitPatterns throws on a trailing backslash, since both raise ArgumentException inside the
  /// try.
  /// </summary>
  public static bool AreValidPatterns(string patternText)
  {
    if (patternText == null)
      throw new ArgumentNullException(StringTable.GetString(-695673134));
    bool isValid = true;
    try
    {
      foreach (string segment in RegexFilter.SplitPatterns(patternText))
      {
        if (segment != null&&segment.Length>0)
        {
          string pattern;
          if (segment[0] == '+')
            pattern = segment.Substring(1, segment.Length - 1);
          else if (segment[0] == '-')
            pattern = segment.Substring(1, segment.Length - 1);
          else
            pattern = segment;
          new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
      }
    }
    catch (ArgumentException ex)
    {
      isValid = false;
    }
    return isValid;
  }

  /// <summary>
  /// Cuts the text at each unescaped ';'. A backslash before ';' yields a literal ';', while a
  /// backslash before any other character is kept so that regex escapes survive. For example,
  /// "a\;b;c\d" gives "a;b" and "c\d". Null or empty text gives an empty array, and a trailing ';'
  /// gives a final empty segment.
  /// </summary>
  public static string[] SplitPatterns(string text)
  {
    // Starting at -1 makes the first ++index land on 0; the pass where index reaches Length adds
    // the last segment.
    int index = -1;
    char escapeChar = '\\';
    var separators = new char[1] { ';' };
    var segments = new ArrayList();
    if (text != null && text.Length > 0)
    {
      var stringBuilder = new StringBuilder();
      while (index < text.Length)
      {
        ++index;
        if (index >= text.Length)
        {
          segments.Add(stringBuilder.ToString());
        }
        else
        {
          if (text[index] == escapeChar)
          {
            ++index;
            // A backslash as the last character has nothing to escape, so the text is rejected.
            if (index >= text.Length)
              throw new ArgumentException(StringTable.GetString(-695673051), StringTable.GetString(-695673064));
            if (Array.IndexOf<char>(separators, text[index]) < 0)
              stringBuilder.Append(escapeChar);
            stringBuilder.Append(text[index]);
          }
          else if (Array.IndexOf<char>(separators, text[index]) >= 0)
          {
            segments.Add(stringBuilder.ToString());
            stringBuilder.Length = 0;
          }
          else
            stringBuilder.Append(text[index]);
        }
      }
    }
    return (string[]) segments.ToArray(typeof (string));
  }

  public override string ToString() {
    return this.patternText;
  }

  public bool IsIncluded(string name)
  {
    bool isIncluded = false;
    // An empty include list means that every name counts as included, so a filter made only of
    // excludes still accepts other names.
    if (this.includes.Count == 0)
      isIncluded = true;
    else if (this.includes.Cast<Regex>().Any<Regex>(r => r.IsMatch(name)))
      isIncluded = true;
    return isIncluded;
  }

  public bool IsExcluded(string name)
  {
    bool isExcluded = false;
    if (this.excludes.Cast<Regex>().Any<Regex>(r => r.IsMatch(name)))
      isExcluded = true;
    return isExcluded;
  }

  public bool IsMatch(string name) {
        return this.IsIncluded(name) && !this.IsExcluded(name);
    }

    private void BuildRegexes()
  {
    // Null text leaves both lists empty, so IsMatch accepts every name.
    if (this.patternText == null)
      return;
    foreach (string segment in RegexFilter.SplitPatterns(this.patternText))
    {
      // Empty segments, such as the one left by a trailing ';', are skipped.
      if (segment != null&&segment.Length >0)
      {
        // Only a leading '-' makes an exclude; a leading '+' or no sign makes an include, and the
        // sign character is not part of the pattern.
        int isInclude = segment[0] != '-' ? 1 : 0;
        string pattern;
        if (segment[0] == '+')
          pattern = segment.Substring(1, segment.Length - 1);
        else if (segment[0] == '-')
          pattern = segment.Substring(1, segment.Length - 1);
        else
          pattern = segment;
        if (isInclude != 0)
          this.includes.Add(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline));
        else
          this.excludes.Add(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline));
      }
    }
  }
}
