#pragma warning disable CS8981 // Type name only contains lower-cased ascii characters. Such names may become reserved for the language.

internal sealed partial class dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd {

    /// <summary>
    /// Returns a new dictionary each time it is called, so callers can change their copy without
    /// affecting any other. It reads every listed member of source once, calls dyz on it once, and
    /// inserts one entry per member. If any step throws, the exception leaves the method and the
    /// half-filled local dictionary is never returned. The method is static, so every handler named
    /// below must be reachable without an instance, as static methods of this class.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk> ahpw(dm source) {

        // The capacity of 256 is above the 205 entries added below, so storage sized up front
        // holds them all and no rehash happens during the build. The number only sets the starting
        // size: adding more entries past 256 makes the dictionary grow on its own instead of
        // failing.
        System.Collections.Generic.Dictionary<int, dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk> handlers = new System.Collections.Generic.Dictionary<int, dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk>(capacity: 256);

        // The local key is reused for the first 30 entries. Each pair of lines stores the dyz
        // result and then uses it at once in the Add that follows. A null source fails here, on
        // the first member read, before anything has been added.
        int key = source.ejb.dyz();
        // First entry: the key comes from ejb and the ddk holds ejb too, so a lookup by that int
        // returns the member the key was taken from, together with the ddh made from aibi. Adding
        // an entry means keeping these two references to the same member, or the key would point
        // to an entry for a different member.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejb, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibi)));
        // Overwriting key here is safe: the Add above already stored its value as the dictionary
        // key, and that stored int does not change when the local changes.
        key = source.efo.dyz();
        // Add throws ArgumentException if efo's key equals a key already present. For example, if
        // ejb and efo both give 7, entry 1 goes in, this line throws, and the caller gets no table
        // at all.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efo, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwz)));
        key = source.ejv.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejv, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwg)));
        key = source.egh.dyz();
        // Entry 4. The first argument of every ddk is the member and the second is its ddh. All
        // entries below keep that order.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egh, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrf)));
        key = source.edc.dyz();
        // Entry 5, pairing edc with the ddh made from ahwu.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edc, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwu)));
        key = source.ehx.dyz();
        // An exception thrown by a ddk or ddh constructor also ends the build here, the same way a
        // duplicate key does, because nothing in this method catches it.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehx, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxm)));
        key = source.efy.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efy, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahys)));
        key = source.ekp.dyz();
        // Entry 8. The order of entries does not affect lookups by key. It only decides which of
        // two colliding members gets in first and which Add throws.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekp, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqw)));
        key = source.edz.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edz, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtx)));
        key = source.ejx.dyz();
        // Entry 10. The key reflects what dyz returned at this moment. A later change to what
        // ejx.dyz() would return does not move the entry, because the int is stored once here.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejx, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahug)));
        key = source.edh.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edh, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahus)));
        key = source.eki.dyz();
        // Entry 12, pairing eki with ahvv.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eki, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvv)));
        key = source.eek.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eek, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzz)));
        key = source.ehs.dyz();
        // Entry 14. At 14 of 256 slots, the dictionary is far below its starting size.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehs, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzu)));
        key = source.eiu.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eiu, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqk)));
        key = source.eds.dyz();
        // Entry 16. A missing entry would later show up as a failed lookup: the indexer throws
        // KeyNotFoundException and TryGetValue returns false for that int.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eds, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibp)));
        key = source.eeq.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eeq, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzl)));
        key = source.egs.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egs, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxw)));
        key = source.ejd.dyz();
        // Entry 19, built from ejd and aicj.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejd, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicj)));
        key = source.egl.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egl, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiav)));
        key = source.ejh.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejh, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aich)));
        key = source.eea.dyz();
        // Entry 22. Keys are plain ints, so two different members only collide when their dyz
        // results are numerically equal.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eea, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvi)));
        key = source.ejq.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejq, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwr)));
        key = source.ehp.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehp, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxs)));
        key = source.eid.dyz();
        // Entry 25, pairing eid with aicw.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eid, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicw)));
        key = source.ehf.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehf, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpu)));
        key = source.edn.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edn, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiba)));
        key = source.eft.dyz();
        // Entry 28, pairing eft with ahso.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eft, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahso)));
        key = source.ehj.dyz();
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehj, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsf)));
        key = source.eku.dyz();
        // Entry 30, the last one that goes through the local key. After this line the table holds
        // 30 entries.
        handlers.Add(key: key, value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eku, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtn)));

        // From here on the key expression is written inline. C# evaluates arguments left to right,
        // so dyz still runs before the ddk is built, which gives the same order as the two-line
        // form above. This is entry 31.
        handlers.Add(key: source.eei.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eei, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiaw)));
        // The named arguments key and value match Dictionary.Add's own parameter names. They are
        // written in the same order as the parameters, so they do not change evaluation order.
        handlers.Add(key: source.eey.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eey, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrc)));
        handlers.Add(key: source.ehb.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehb, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicx)));
        handlers.Add(key: source.ejc.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejc, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahva)));
        // Entry 35, pairing eem with the ddh made from ahxr.
        handlers.Add(key: source.eem.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eem, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxr)));
        handlers.Add(key: source.efs.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efs, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwq)));
        handlers.Add(key: source.eev.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eev, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiaz)));
        handlers.Add(key: source.eju.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eju, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxk)));
        handlers.Add(key: source.ekf.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekf, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwl)));
        // Entry 40. A duplicate anywhere from here down still throws only at the later of the two
        // colliding lines, so every entry above it has already been inserted when the exception
        // escapes.
        handlers.Add(key: source.elc.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.elc, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsz)));
        handlers.Add(key: source.eji.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eji, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiai)));
        handlers.Add(key: source.eit.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eit, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiao)));
        handlers.Add(key: source.ele.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ele, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicm)));
        handlers.Add(key: source.ejp.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejp, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyn)));
        // Entry 45, pairing egd with ahyg.
        handlers.Add(key: source.egd.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egd, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyg)));
        handlers.Add(key: source.efh.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efh, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxa)));
        handlers.Add(key: source.eiv.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eiv, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahup)));
        handlers.Add(key: source.egr.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egr, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiae)));
        handlers.Add(key: source.eie.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eie, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqb)));
        // Entry 50. About a fifth of the starting 256 slots are now in use.
        handlers.Add(key: source.ejl.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejl, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzf)));
        handlers.Add(key: source.ejn.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejn, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwk)));
        handlers.Add(key: source.ehh.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehh, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsr)));
        handlers.Add(key: source.efq.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efq, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiak)));
        handlers.Add(key: source.eed.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eed, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtu)));
        // Entry 55, from ehg and aibg.
        handlers.Add(key: source.ehg.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehg, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibg)));
        handlers.Add(key: source.eel.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eel, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiaa)));
        handlers.Add(key: source.ejf.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejf, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwt)));
        handlers.Add(key: source.ela.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ela, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrm)));
        handlers.Add(key: source.efc.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efc, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibn)));
        // Entry 60, pairing ekb with aidf.
        handlers.Add(key: source.ekb.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekb, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aidf)));
        handlers.Add(key: source.eip.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eip, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtq)));
        handlers.Add(key: source.eiw.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eiw, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiby)));
        handlers.Add(key: source.eew.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eew, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aica)));
        handlers.Add(key: source.edq.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edq, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahza)));
        // Entry 65. To remove an entry, delete the whole line: the key and the value are written
        // together, so nothing else in the method depends on it.
        handlers.Add(key: source.efj.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efj, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqz)));
        handlers.Add(key: source.ejy.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejy, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahym)));
        handlers.Add(key: source.ekn.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekn, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyp)));
        handlers.Add(key: source.egp.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egp, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpv)));
        handlers.Add(key: source.efb.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efb, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aida)));
        // Entry 70, pairing een with ahuz.
        handlers.Add(key: source.een.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.een, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahuz)));
        handlers.Add(key: source.ejz.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejz, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqq)));
        handlers.Add(key: source.egc.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egc, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahuo)));
        handlers.Add(key: source.ehz.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehz, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxl)));
        handlers.Add(key: source.egb.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egb, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqa)));
        // Entry 75, from ehm and ahuu.
        handlers.Add(key: source.ehm.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehm, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahuu)));
        handlers.Add(key: source.ehr.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehr, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsj)));
        handlers.Add(key: source.eif.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eif, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aidd)));
        handlers.Add(key: source.eio.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eio, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiam)));
        handlers.Add(key: source.efg.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efg, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahta)));
        // Entry 80. The handler named in each ddh has to match the delegate or parameter shape ddh
        // expects, or the file will not compile. That check applies to every handler on these
        // lines.
        handlers.Add(key: source.eig.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eig, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvc)));
        handlers.Add(key: source.eko.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eko, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibd)));
        handlers.Add(key: source.efn.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efn, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxd)));
        handlers.Add(key: source.ejj.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejj, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvk)));
        handlers.Add(key: source.egk.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egk, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqy)));
        // Entry 85, pairing eep with aiaf.
        handlers.Add(key: source.eep.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eep, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiaf)));
        handlers.Add(key: source.egf.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egf, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahto)));
        handlers.Add(key: source.ejk.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejk, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiau)));
        handlers.Add(key: source.efi.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efi, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyl)));
        handlers.Add(key: source.edd.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edd, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzv)));
        // Entry 90, from eho and aiab.
        handlers.Add(key: source.eho.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eho, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiab)));
        handlers.Add(key: source.egx.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egx, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsk)));
        handlers.Add(key: source.edy.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edy, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahri)));
        handlers.Add(key: source.efd.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efd, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtv)));
        handlers.Add(key: source.eke.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eke, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiah)));
        // Entry 95, pairing edu with aicy.
        handlers.Add(key: source.edu.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edu, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicy)));
        handlers.Add(key: source.eda.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eda, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicu)));
        handlers.Add(key: source.ejg.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejg, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiad)));
        handlers.Add(key: source.eld.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eld, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpo)));
        handlers.Add(key: source.egy.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egy, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahua)));
        handlers.Add(key: source.ejm.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejm, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtw)));
        handlers.Add(key: source.ecy.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ecy, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahub)));
        handlers.Add(key: source.edl.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edl, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtc)));
        handlers.Add(key: source.edb.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edb, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqn)));
        handlers.Add(key: source.ehn.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehn, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqd)));
        // Entry 105, from eja and aicc.
        handlers.Add(key: source.eja.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eja, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicc)));
        handlers.Add(key: source.eez.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eez, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrb)));
        handlers.Add(key: source.ekr.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekr, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyy)));
        handlers.Add(key: source.eje.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eje, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyo)));
        handlers.Add(key: source.ekm.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekm, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsm)));
        // Entry 110, pairing eha with ahpl.
        handlers.Add(key: source.eha.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eha, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpl)));
        handlers.Add(key: source.edx.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edx, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwe)));
        handlers.Add(key: source.ejr.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejr, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrx)));
        handlers.Add(key: source.eia.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eia, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqt)));
        handlers.Add(key: source.eer.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eer, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxe)));
        // Entry 115, from eii and ahur.
        handlers.Add(key: source.eii.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eii, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahur)));
        handlers.Add(key: source.ehw.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehw, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aias)));
        handlers.Add(key: source.edg.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edg, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahql)));
        handlers.Add(key: source.eex.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eex, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicq)));
        handlers.Add(key: source.ekw.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekw, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvm)));
        // Entry 120, pairing ees with ahzt.
        handlers.Add(key: source.ees.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ees, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzt)));
        handlers.Add(key: source.ega.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ega, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicv)));
        handlers.Add(key: source.ecx.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ecx, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtm)));
        handlers.Add(key: source.eks.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eks, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvl)));
        handlers.Add(key: source.eiy.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eiy, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahum)));
        // Entry 125, from egi and ahvf.
        handlers.Add(key: source.egi.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egi, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvf)));
        handlers.Add(key: source.eim.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eim, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyt)));
        handlers.Add(key: source.egg.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egg, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiay)));
        handlers.Add(key: source.edr.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edr, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyb)));
        handlers.Add(key: source.eef.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eef, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvh)));
        // Entry 130, pairing ein with aibe.
        handlers.Add(key: source.ein.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ein, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibe)));
        handlers.Add(key: source.ekx.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekx, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicz)));
        handlers.Add(key: source.ehd.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehd, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahty)));
        handlers.Add(key: source.efe.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efe, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvu)));
        handlers.Add(key: source.egu.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egu, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibj)));
        // Entry 135, from edj and ahwi.
        handlers.Add(key: source.edj.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edj, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwi)));
        handlers.Add(key: source.ehq.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehq, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsn)));
        handlers.Add(key: source.eff.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eff, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibx)));
        handlers.Add(key: source.eky.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eky, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicf)));
        handlers.Add(key: source.egm.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egm, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahru)));
        // Entry 140, pairing ehu with ahqv.
        handlers.Add(key: source.ehu.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehu, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqv)));
        handlers.Add(key: source.eiz.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eiz, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpn)));
        handlers.Add(key: source.edt.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edt, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtg)));
        handlers.Add(key: source.ekl.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekl, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahuq)));
        handlers.Add(key: source.ehk.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehk, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtj)));
        // Entry 145, from edf and aice.
        handlers.Add(key: source.edf.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edf, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aice)));
        handlers.Add(key: source.ehi.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehi, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsw)));
        handlers.Add(key: source.ekq.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekq, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvg)));
        handlers.Add(key: source.elb.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.elb, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsi)));
        handlers.Add(key: source.eic.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eic, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxp)));
        // Entry 150, pairing egw with ahqr.
        handlers.Add(key: source.egw.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egw, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqr)));
        handlers.Add(key: source.eht.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eht, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibm)));
        handlers.Add(key: source.ekk.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekk, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiag)));
        handlers.Add(key: source.edi.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edi, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrg)));
        handlers.Add(key: source.egz.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egz, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aibw)));
        // Entry 155, from efz and ahrz.
        handlers.Add(key: source.efz.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efz, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrz)));
        handlers.Add(key: source.eis.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eis, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicr)));
        handlers.Add(key: source.ejw.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejw, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpt)));
        handlers.Add(key: source.egt.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egt, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsu)));
        handlers.Add(key: source.eik.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eik, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxj)));
        // Entry 160. Each line from 71 to 245 adds exactly one entry, so line n here stands for
        // entry n minus 40.
        handlers.Add(key: source.eil.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eil, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxi)));
        handlers.Add(key: source.ehc.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehc, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqp)));
        handlers.Add(key: source.efr.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efr, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtr)));
        handlers.Add(key: source.efu.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efu, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aidb)));
        handlers.Add(key: source.ejo.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejo, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzq)));
        // Entry 165, pairing ecz with ahrs.
        handlers.Add(key: source.ecz.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ecz, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrs)));
        handlers.Add(key: source.eka.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eka, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahvb)));
        handlers.Add(key: source.eeh.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eeh, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyz)));
        handlers.Add(key: source.ego.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ego, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahps)));
        handlers.Add(key: source.edm.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edm, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicd)));
        // Entry 170, from eir and ahti.
        handlers.Add(key: source.eir.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eir, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahti)));
        handlers.Add(key: source.ege.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ege, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsl)));
        handlers.Add(key: source.efw.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efw, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aiax)));
        handlers.Add(key: source.eeu.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eeu, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyr)));
        handlers.Add(key: source.ede.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ede, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqh)));
        // Entry 175, pairing ekz with ahzo.
        handlers.Add(key: source.ekz.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekz, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzo)));
        handlers.Add(key: source.eet.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eet, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzn)));
        handlers.Add(key: source.ehy.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehy, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahud)));
        handlers.Add(key: source.ekg.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekg, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpx)));
        handlers.Add(key: source.ekv.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekv, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahra)));
        // Entry 180, from edv and ahpq.
        handlers.Add(key: source.edv.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edv, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpq)));
        handlers.Add(key: source.egv.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egv, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahuj)));
        handlers.Add(key: source.eih.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eih, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aicn)));
        handlers.Add(key: source.eej.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eej, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahww)));
        handlers.Add(key: source.efx.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efx, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahte)));
        handlers.Add(key: source.eee.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eee, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahyc)));
        // Entry 186, pairing ekj with ahwj.
        handlers.Add(key: source.ekj.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekj, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwj)));
        handlers.Add(key: source.efm.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efm, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahrp)));
        handlers.Add(key: source.ekh.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekh, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzs)));
        handlers.Add(key: source.eix.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eix, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahuf)));
        // Entry 190, from ekd and aick.
        handlers.Add(key: source.ekd.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekd, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aick)));
        handlers.Add(key: source.edp.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edp, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahxc)));
        handlers.Add(key: source.egq.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egq, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahtp)));
        handlers.Add(key: source.efk.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efk, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwo)));
        handlers.Add(key: source.eeo.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eeo, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahpy)));
        // Entry 195, pairing ejt with ahre.
        handlers.Add(key: source.ejt.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejt, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahre)));
        handlers.Add(key: source.egj.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.egj, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqi)));
        handlers.Add(key: source.ekt.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ekt, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqu)));
        handlers.Add(key: source.ehl.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehl, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzb)));
        handlers.Add(key: source.edw.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edw, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahzc)));
        // Entry 200, from ejs and aics.
        handlers.Add(key: source.ejs.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ejs, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(aics)));
        handlers.Add(key: source.efp.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efp, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahwn)));
        handlers.Add(key: source.ehe.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.ehe, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahsh)));
        handlers.Add(key: source.efv.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.efv, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahya)));
        handlers.Add(key: source.eec.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.eec, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahul)));
        // Entry 205, the last one. With every key distinct, the table now holds 205 entries, still
        // inside the starting capacity of 256.
        handlers.Add(key: source.edk.dyz(), value: new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddk(source.edk, new dje_qHUU632B232L79DP92QXQTU6CHFYBP8WRZAMB55YT5PK6RM6R8F6Q_ejd.ddh(ahqe)));

        // The method reaches this return only if all 205 Adds succeeded, so a returned table never
        // has entries missing because of a collision.
        return handlers;
    }

}
