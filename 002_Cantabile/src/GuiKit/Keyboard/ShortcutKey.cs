/*
 * Stores one keyboard shortcut as a key code, modifier set and id, where the id's text before the
 * first '|' names its context. Equality and hashing use those three fields only, so shortcut sets
 * can be compared through hash sets. FindDifferences reduces a user set to what differs from the
 * defaults, and MergeDifferences replays that list onto the defaults to rebuild the full set.
 */
using System.Windows.Input;

using Cantabile.Tools;

using System.Collections.Generic;

using System.Linq;

namespace GuiKit.Keyboard
{
    // Object used to store user defined shortcut keys in configuration

    public class ShortcutKey
    {
        public ShortcutKey()
        {
        }

        // Copy constructor
        public ShortcutKey(ShortcutKey other)
        {
            KeyCode = other.KeyCode;
            Modifiers = other.Modifiers;
            id = other.id;
        }

        public ShortcutKey(KeyModifier modifiers, int keyCode, string id)
        {
            KeyCode = keyCode;
            Modifiers = modifiers;
            this.id = id;
        }

        public static string ContextFromID(string id)
        {
            var i=id.IndexOf('|');
            // A missing '|' gives -1 and a leading '|' gives 0; both yield null, so "Edit|Copy"
            // gives "Edit" but "|Copy" gives no context.
            if (i<1)
                return null;
            return id.Substring(0, i);
        }

        public string Context
        {
            get
            {
                return ContextFromID(id);
            }
        }

        public string FormatDisplayText()
        {
            // A key code of 0 means no key is assigned, so modifiers are ignored here.
            if (KeyCode==0)
                return "None";

            return Modifiers.ModifierText() + KeyCode.KeyCodeText();
        }

        public int KeyCode
        {
            get;
            set;
        }

        public KeyModifier Modifiers
        {
            get;
            set;
        }

        public string id
        {
            get;
            set;
        }

        // Link back from execution engine to the config object
        internal ShortcutKeys Owner
        {
            get;
            set;
        }

        public bool deleted
        {
            get;
            set;
        }

        // Comparison
        public override int GetHashCode()
        {
            // Combines exactly the fields that operator== compares, so equal shortcuts hash alike;
            // deleted and Owner take no part in either.
            return KeyCode.GetHashCode() ^
                Modifiers.GetHashCode() ^
                id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            var other = obj as ShortcutKey;
            if (other==null)
                return false;

            return other == this;
        }

        public static bool operator==(ShortcutKey a, ShortcutKey b)
        {
            // The casts force reference comparison, which keeps this operator from calling itself.
            if (a==(object)null)
                return b == (object)null;

            if (b==(object)null)
                return false;

            return a.KeyCode == b.KeyCode && a.Modifiers == b.Modifiers && a.id == b.id;
        }

        public static bool operator!=(ShortcutKey a, ShortcutKey b)
        {
            return !(a == b);
        }

        // Work out the differences between a complete set and a user set
        public static List<ShortcutKey> FindDifferences(IEnumerable<ShortcutKey> defaults, IEnumerable<ShortcutKey> user)
        {
            var defaultsList = defaults.ToList();
            var userList = user.ToList();

            // Both hash sets are built before either RemoveAll, so removing matches from one list
            // cannot hide them from the other.
            var defaultsHash=new HashSet<ShortcutKey>(defaultsList);
            var userHash = new HashSet<ShortcutKey>(userList);

            // Remove items in other - that just means the user has reverted back
            userList.RemoveAll(a => 
                {
                    return defaultsHash.Contains(a);
                });

            defaultsList.RemoveAll(a =>
                {
                    return userHash.Contains(a);
                });

            // Mark all remaining as non-deleted
            userList.ForEach(a => a.deleted = false);

            // Mark all remaining in differences as deleted
            defaultsList.ForEach(a => a.deleted = true);

            // Combine lists
            defaultsList.AddRange(userList);

            return defaultsList;
        }

        // Merge a list of defaults with a set of changes/differences to produce a complete set
        public static List<ShortcutKey> MergeDifferences(IEnumerable<ShortcutKey> defaults, IEnumerable<ShortcutKey> differences)
        {
            var list = defaults.ToList();

            foreach (var di in differences)
            {
                // Because equality ignores deleted, a deleted entry removes every default with the
                // same key, modifiers and id, including duplicates.
                if (di.deleted)
                    list.RemoveAll(a => a == di);
                else
                    list.Add(di);
            }

            return list;
        }

    }
}
