/*
 * Stores objects per type T under string keys. Each T gets its own static dictionary. Get returns
 * null for an unknown key, and Add replaces any existing entry.
 */
using System.Collections.Generic;

namespace Topten.GuiKit
{
    internal static class ResourceCache<T> where T : class
    {
        internal static T Get(string key)
        {
            if (_objects.TryGetValue(key, out var target))
                return target;
            else
                return null;
        }

        public static void Add(string key, T target)
        {
            _objects[key] = target;
        }

        internal static Dictionary<string, T> _objects = new Dictionary<string, T>();
    }
}
