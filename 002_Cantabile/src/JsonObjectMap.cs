/*
 * Maps names to ValueDictionary entries, with a current name that every write targets. While the
 * current name is null, CopyEntry and all three setters do nothing. SetValue and SetTypedValue
 * create the current entry on demand. UpdateTypedValue only changes an entry that already exists.
 */
using System.Collections.Generic;
using Topten.JsonKit;

public sealed class JsonObjectMap : Dictionary<string, ValueDictionary>
{
    private string? _currentSong;

    public JsonObjectMap()
    {
    }

    public string? GetCurrentName() => _currentSong;
    public void SetCurrentName(string? name)
    {
        _currentSong = name;
    }

    public bool HasKey(string songName)
    {
        return ContainsKey(songName);
    }

    public void CopyEntry(string songName)
    {
        if (_currentSong == null || songName == null)
            return;

        // Copies only when the current name has no entry and the source does. For example, with
        // current "B" and only "A" present, CopyEntry("A") gives B a JSON clone of A, and a second
        // call does nothing. The clone keeps later writes to B from changing A.
        if (!ContainsKey(_currentSong) && ContainsKey(songName))
        {
            this[_currentSong] = Json.Clone<ValueDictionary>(this[songName]);
        }
    }

    public void SetValue(string patchName, object? value)
    {
        if (_currentSong == null)
            return;

        if (!TryGetValue(_currentSong, out ValueDictionary? values))
        {
            values = new();
            this[_currentSong] = values;
        }
        values.SetValue(patchName, value);
    }

    public void SetTypedValue<T>(string patchName, T value)
    {
        if (_currentSong == null)
            return;

        if (!TryGetValue(_currentSong, out ValueDictionary? values))
        {
            values = new();
            this[_currentSong] = values;
        }
        values.SetSerialized<T>(patchName, value);
    }

    public void UpdateTypedValue<T>(string patchName, T value)
    {
        if (_currentSong == null)
            return;

        // Unlike the setters above, a missing entry is not created.
        if (!TryGetValue(_currentSong, out ValueDictionary? values))
            return;

        values.UpdateSerialized<T>(patchName, value);
    }
}
