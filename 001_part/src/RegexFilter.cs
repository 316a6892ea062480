using System;
using System.Collections;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

/// <summary>
/// Reads semicolon-separated patterns. A leading '-' marks an exclude, and a leading '+' or no mark
/// an include.
/// </summary>
internal sealed class RegexFilter : FilterBase
{
  private string patternText;
  private ArrayList includes;
  private ArrayList excludes;

  public RegexFilter(string a)
  {
    this.patternText = a;
    this.includes = new ArrayList();
    this.excludes = new ArrayList();
    this.BuildRegexes();
  }

  public static bool IsValidRegex(string a)
  {
    bool flag = true;
    try
    {
      new Regex(a, RegexOptions.IgnoreCase | RegexOptions.Singleline);
    }
    catch (ArgumentException ex)
    {
      flag = false;
    }
    return flag;
  }

  /// <summary>
  /// Null throws before the try. A trailing lone backslash is rejected by SplitPatterns and caught
  /// here, so it gives false.
  /// </summary>
  public static bool AreValidPatterns(string a)
  {
    if (a == null)
      throw new ArgumentNullException(StringTable.GetString(-695673134));
    bool flag = true;
    try
    {
      foreach (string a1 in RegexFilter.SplitPatterns(a))
      {
        if (a1 != null&&a1.Length>0)
        {
          string a2;
          if (a1[0] == '+')
            a2 = a1.Substring(1, a1.Length - 1);
          else if (a1[0] == '-')
            a2 = a1.Substring(1, a1.Length - 1);
          else
            a2 = a1;
          new Regex(a2, RegexOptions.IgnoreCase | RegexOptions.Singleline);
        }
      }
    }
    catch (ArgumentException ex)
    {
      flag = false;
    }
    return flag;
  }

  /// <summary>
  /// A backslash before ';' yields a literal ';'. Any other escape keeps its backslash, so "\d"
  /// survives. For example "a\;b;-c\d" gives ["a;b", "-c\d"], and "a;" gives ["a", ""]. Null or
  /// empty input gives an empty array.
  /// </summary>
  public static string[] SplitPatterns(string a)
  {
    int index1 = -1;
    char ch = '\\';
    var chArray = new char[1] { ';' };
    var arrayList = new ArrayList();
    if (a != null && a.Length > 0)
    {
      var stringBuilder = new StringBuilder();
      while (index1 < a.Length)
      {
        ++index1;
        if (index1 >= a.Length)
        {
          arrayList.Add(stringBuilder.ToString());
        }
        else
        {
          if (a[index1] == ch)
          {
            ++index1;
            if (index1 >= a.Length)
              throw new ArgumentException(StringTable.GetString(-695673051), StringTable.GetString(-695673064));
            if (Array.IndexOf<char>(chArray, a[index1]) < 0)
              stringBuilder.Append(ch);
            stringBuilder.Append(a[index1]);
          }
          else if (Array.IndexOf<char>(chArray, a[index1]) >= 0)
          {
            arrayList.Add(stringBuilder.ToString());
            stringBuilder.Length = 0;
          }
          else
            stringBuilder.Append(a[index1]);
        }
      }
    }
    return (string[]) arrayList.ToArray(typeof (string));
  }

  public override string ToString() {
    return this.patternText;
  }

  public bool IsIncluded(string a)
  {
    bool flag = false;
    // With no include patterns every string counts as included, so "-x" alone matches everything
    // except x.
    if (this.includes.Count == 0)
      flag = true;
    else if (this.includes.Cast<Regex>().Any<Regex>(r => r.IsMatch(a)))
      flag = true;
    return flag;
  }

  public bool IsExcluded(string a)
  {
    bool flag = false;
    if (this.excludes.Cast<Regex>().Any<Regex>(r => r.IsMatch(a)))
      flag = true;
    return flag;
  }

  public bool IsMatch(string a) {
        // An exclude wins over an include.
        return this.IsIncluded(a) && !this.IsExcluded(a);
    }

    private void BuildRegexes()
  {
    // Null text builds no regexes, so every string matches.
    if (this.patternText == null)
      return;
    foreach (string a1 in RegexFilter.SplitPatterns(this.patternText))
    {
      if (a1 != null&&a1.Length >0)
      {
        // Any segment not starting with '-' is an include. A bare "-" becomes an empty pattern
        // that excludes everything.
        int num = a1[0] != '-' ? 1 : 0;
        string pattern;
        if (a1[0] == '+')
          pattern = a1.Substring(1, a1.Length - 1);
        else if (a1[0] == '-')
          pattern = a1.Substring(1, a1.Length - 1);
        else
          pattern = a1;
        if (num != 0)
          this.includes.Add(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline));
        else
          this.excludes.Add(new Regex(pattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline));
      }
    }
  }
}
