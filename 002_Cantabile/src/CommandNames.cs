/*
 * Builds one lookup from command id to a user-facing label and exposes it as a script command
 * source. The private constructor registers context display names first, then merges several
 * command tables and skips commands that are not authorized. A label gets the context's name as
 * its prefix when the id maps to a registered context, and the table's group name otherwise.
 * Callers reach the single instance through GetInstance, which creates it on first use.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

internal sealed class CommandNames : ScriptCommands.ICommandSource
{
    static CommandNames _instance;
    Dictionary<string, string> _contextNames = new();
    public Dictionary<string, string> shortcutDescriptions = new();

    private CommandNames()
    {
        // Context display names
        AddContext("$*main", Localizer.Translate(StringDecoder.GetString(1410053617), null));
        AddContext("$*mdi", Localizer.Translate(StringDecoder.GetString(1410053137), null));
        AddContext("$*findreplace", Localizer.Translate(StringDecoder.GetString(1410053170), null));

        // Command tables
        AddCommands(Localizer.Translate(StringDecoder.GetString(1410052359), null), StringTable3.Translations);
        AddCommands(Localizer.Translate(StringDecoder.GetString(1410053188), null), Cantabile.EditCommands.CommandMap);
        AddCommands(Localizer.Translate(StringDecoder.GetString(1410059963), null), TextTable.Entries);
        AddCommands(Localizer.Translate(StringDecoder.GetString(1410053201), null), ControllerLabelTable.DisplayNames);
        AddCommands(Localizer.Translate(StringDecoder.GetString(1410053213), null), StringTable2.Translations);
        AddCommands(Localizer.Translate(StringDecoder.GetString(1410053226), null), Cantabile.LabelTable.Labels);
        AddCommands(Localizer.Translate(StringDecoder.GetString(1410053239), null), Cantabile.ControlCommands.CommandMap);
        AddCommands(Localizer.Translate(StringDecoder.GetString(1410044827), null), Labels.Labels2);
    }

    public static CommandNames GetInstance()
    {
        _instance ??= new();
        return _instance;
    }

    public string GetDisplayName(string id)
    {
        if (id == null)
        {
            return null;
        }

        if (shortcutDescriptions.TryGetValue(id, out var description))
        {
            return description;
        }
        // An id with no description still gets a label, formatted from the id itself.
        return string.Format(StringDecoder.GetString(1410053249), id);
    }

    public IEnumerable<string> GetOrderedKeys()
    {
        // Keys are sorted by label text rather than by id, so lists read alphabetically to the
        // user.
        return shortcutDescriptions.Keys.OrderBy(x => GetDisplayName(x));
    }

    public IEnumerable<object> EnumerateDescriptions()
    {
        foreach (var i in GetOrderedKeys())
        {
            yield return new Pair<string, string>(i, GetDisplayName(i));
        }
    }

    void AddContext(string context, string displayName)
    {
        _contextNames.Add(context, displayName);
    }

    void AddCommands(string groupName, Dictionary<string, string> source)
    {
        foreach (var kv in source)
        {
            // Unauthorized commands get no entry, so they are left out of ordered keys,
            // descriptions and GetCommandIds.
            if (!CommandAuth.IsCommandAuthorized(kv.Key))
                continue;

            var context = ShortcutKey.ContextFromID(kv.Key);
            if (context != null && _contextNames.ContainsKey(context))
            {
                // Dictionary.Add throws on a duplicate key, so an id may appear in only one of the
                // merged tables. For example, an id whose context is $*mdi is labelled with the
                // mdi display name, then ": ", then the table's text.
                shortcutDescriptions.Add(kv.Key, string.Format("{0}: {1}", _contextNames[context], kv.Value));
            }
            else
            {
                shortcutDescriptions.Add(kv.Key, string.Format("{0}: {1}", groupName, kv.Value));
            }
        }
    }

    public bool IsValid(string id)
    {
        // Validity depends on whether the main command target currently has the command enabled,
        // not on whether the id is in the table.
        return MainWindow2.Instance.GetMainCommandTarget().IsCommandEnabled(id);
    }

    string ScriptCommands.ICommandSource.CommandLabel(string id) => GetDisplayName(id);

    IEnumerable<string> ScriptCommands.ICommandSource.GetCommands() => GetCommandIds();

    public IEnumerable<string> GetCommandIds()
    {
        return shortcutDescriptions.Keys;
    }
}
