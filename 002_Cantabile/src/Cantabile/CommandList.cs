/*
 * Builds a single, lazily created map from command IDs to display titles of the form "group -
 * title" and lists the commands sorted by title. The private constructor registers context names,
 * then walks each category's command map. It skips IDs that CommandAuth rejects and titles each
 * remaining ID with its context's name if that context is registered, otherwise with the category.
 */
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile
{
    class CommandList
    {
        static CommandList _instance;

        public static CommandList Instance
        {
            get
            {
                // Created on the first read of Instance, so the whole table is built then.
                if (_instance == null)
                    _instance = new CommandList();
                return _instance;
            }
        }

        Dictionary<string, string> _contextNames = new Dictionary<string, string>();

        private CommandList()
        {
            // Contexts must be registered before the commands, because RegisterCommands looks them
            // up in _contextNames.
            RegisterContext("timeline", Translation.T("Timeline"));
            RegisterContext("recordings", Translation.T("Recordings"));

            RegisterCommands(Translation.T("File"), FileCommands.CommandMap);
            RegisterCommands(Translation.T("Edit"), EditCommands.CommandMap);
            RegisterCommands(Translation.T("Insert"), InsertCommands.CommandMap);
            RegisterCommands(Translation.T("Tools"), ToolsCommands.CommandMap);
            RegisterCommands(Translation.T("View"), ViewCommands.CommandMap);
            RegisterCommands(Translation.T("Help"), HelpCommands.CommandMap);
            RegisterCommands(Translation.T("Control"), ControlCommands.CommandMap);
            RegisterCommands(Translation.T("State"), StateCommands.CommandMap);        
        }

        public Dictionary<string, string> _allCommands = new Dictionary<string, string>();

        private void RegisterContext(string context, string name)
        {
            // Dictionary.Add throws on a context key that is already registered.
            _contextNames.Add(context, name);
        }

        private void RegisterCommands(string category, Dictionary<string, string> commandMap)
        {
            foreach (var c in commandMap)
            {
                if (!Topten.GuiKit.CommandAuth.IsCommandAuthorized(c.Key))
                    continue;

                var context = ShortcutKey.ContextFromID(c.Key);
                // A registered context takes precedence over the category: a "timeline" command in
                // the Edit map is titled with the Timeline name.
                if (context != null && _contextNames.ContainsKey(context))
                {
                    // Add throws if the same ID appears in two maps, which aborts construction.
                    _allCommands.Add(c.Key, string.Format("{0} - {1}", _contextNames[context], c.Value));
                }
                else
                {
                    _allCommands.Add(c.Key, string.Format("{0} - {1}", category, c.Value));
                }
            }
        }

        public string NameOfCommand(string id)
        {
            if (id == null)
                return null;

            string s;
            if (_allCommands.TryGetValue(id, out s))
                return s;

            // Unknown IDs still get a label, e.g. "foo" gives "n/a (foo)".
            return string.Format("n/a ({0})", id);
        }

        public IEnumerable<string> CommandIDsSorted
        {
            get
            {
                // Sorted by the display title, not by the ID.
                return _allCommands.Keys.OrderBy(x => NameOfCommand(x));
            }
        }

        public IEnumerable<object> ProvideCommandList()
        {
            foreach (var x in CommandIDsSorted)
            {
                // Anonymous objects expose ID and FullTitle as properties.
                yield return new
                {
                    ID = x,
                    FullTitle = NameOfCommand(x)
                };
            }
        }
    }
}
