/*
 * Stores settings under string keys; Set removes a key when given null, so a stored value is never
 * null and Get returns null only for a missing key.
 */
using System.Collections.Generic;

public sealed class SettingsDictionary : Dictionary<string, object>
{
  public SettingsDictionary()
  {
  }

  public bool IsEmpty()
  {
    return Count == 0;
  }

  /// <summary>
  /// The key must not be null; keys with one prefix have their first 15 characters replaced before
  /// lookup.
  /// </summary>
  public object Get(string key)
  {
    if (key.StartsWith(StringDecoder.GetString(1409935934)))
    {
      key = StringDecoder.GetString(1409935952) + key.Substring(15);
    }

    object value = null;
    if (!TryGetValue(key, out value))
    {
      value = null;
    }

    return value;
  }

  public void Set(string key, object value)
  {
    if (value != null)
    {
      this[key] = value;
      return;
    }

    Remove(key);
  }
}
