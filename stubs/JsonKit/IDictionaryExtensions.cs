// Stand-in for the JSON library's dictionary helper (Topten.JsonKit, the maker's library, not
// available): GetPath reads a value from parsed JSON by a dotted path, written from the program's calls.
using System;
using System.Collections.Generic;

namespace Topten.JsonKit
{
    public static class IDictionaryExtensions
    {
        /// <summary>
        /// The value at a dotted path ("a.b.c") of nested dictionaries, converted to T; the default
        /// when any step of the path is missing or null.
        /// </summary>
        public static T GetPath<T>(this IDictionary<string, object> dict, string path, T def = default(T))
        {
            object value = dict;
            foreach (var part in path.Split('.'))
            {
                var d = value as IDictionary<string, object>;
                if (d == null || !d.TryGetValue(part, out value) || value == null)
                    return def;
            }
            if (value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T));
        }
    }
}
