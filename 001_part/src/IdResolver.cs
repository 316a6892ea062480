/*
 * Maps names to numeric ids. Three keywords, matched case-insensitively, get the fixed ids 1, 13
 * and 15, and any other name is hashed once and then served from a cache.
 */
using System.Collections.Generic;
using System;
internal static class IdResolver {
    private static Dictionary<string,uint> cache = new Dictionary<string,uint>();
    public static uint ResolveId(string name) {
        if (name.ToLower() == SpecialNames.Keywords.Primary) {
            return 1;
        }
        if (name.ToLower() == SpecialNames.Keywords.Secondary) {
            return 13;
        }
        if (name.ToLower() == SpecialNames.Keywords.Tertiary) {
            return 15;
        }
        uint id;
        // The cache is keyed by the exact name, so names that differ only in case get separate
        // entries.
        if (!cache.TryGetValue(name, out id)) {
            id = IdHasher.Hash(name);
            cache[name] = id;
        }
        return id;
    }
}
