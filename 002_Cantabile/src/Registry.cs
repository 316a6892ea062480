/*
 * Builds a lookup table from integer keyword IDs to entries. Each entry pairs a keyword object
 * read from a ParserInput with a callback that wraps a handler method. BuildTokenTable reads each
 * keyword property off its argument and calls GetId on it, then adds an entry under that ID. The
 * callbacks are created lazily and kept in slots reached through CallbackCache, outside the table.
 * The first build creates each delegate, and later builds reuse whatever each slot already holds.
 * Each call returns a new dictionary, but the delegates inside it are shared with every other
 * table this method builds.
 */
using System.Collections.Generic;

internal sealed partial class Registry
{
    /// <summary>
    /// Fills the dictionary in one straight pass of Add calls with no branches. It reads properties
    /// of a and CallbackCache slots, and the slots are the only thing it writes besides its own
    /// local dictionary. If a is null, reading a.Keyword50 fails before anything is added. If any
    /// Add throws, the exception propagates and the partly built dictionary is never returned.
    /// </summary>
    private static Dictionary<int, TableEntry> BuildTokenTable(ParserInput a)
    {
        // Capacity 256 is above the 205 entries added below, so the dictionary is sized to take
        // all of them without growing while it is filled.
        Dictionary<int, TableEntry> o = new Dictionary<int, TableEntry>(256);
        // The arguments in each line are evaluated left to right. The key comes first, then the
        // keyword argument, then the ?? expression, and only then does Add run. So the slot is
        // assigned even when Add then throws. On the first call Slot181 is null, so a delegate
        // over Handler316 is stored there and used. On later calls the stored delegate is used and
        // no new one is made.
        o.Add(a.Keyword50.GetId(), new TableEntry(a.Keyword50, CallbackCache.Slot181 ?? (CallbackCache.Slot181 = new Callback(Handler316))));
        // Add is used throughout, not the indexer. If two keywords return the same value from
        // GetId, the second Add throws ArgumentException instead of replacing the first entry.
        // Each ID in the finished table therefore maps to exactly one keyword and callback.
        o.Add(a.Keyword2.GetId(), new TableEntry(a.Keyword2, CallbackCache.Slot145 ?? (CallbackCache.Slot145 = new Callback(Handler161))));
        // The three numbers in each line are independent: here Keyword197 goes with Slot35 and
        // Handler160. Nothing derives one from another, so when editing a line the keyword, slot
        // and handler have to be changed together by hand.
        o.Add(a.Keyword197.GetId(), new TableEntry(a.Keyword197, CallbackCache.Slot35 ?? (CallbackCache.Slot35 = new Callback(Handler160))));
        // Keyword0 has the lowest keyword number but is not added first. The lines follow no order
        // by keyword, slot or handler number. Lookups go by ID, so the order only decides which
        // line throws first if two IDs collide.
        o.Add(a.Keyword0.GetId(), new TableEntry(a.Keyword0, CallbackCache.Slot160 ?? (CallbackCache.Slot160 = new Callback(Handler247))));
        o.Add(a.Keyword141.GetId(), new TableEntry(a.Keyword141, CallbackCache.Slot74 ?? (CallbackCache.Slot74 = new Callback(Handler71))));
        // If Slot63 is already non-null when this line runs, its callback is used as it is and
        // Handler43 is not bound. The handler named in a line matters only while its slot is null.
        o.Add(a.Keyword193.GetId(), new TableEntry(a.Keyword193, CallbackCache.Slot63 ?? (CallbackCache.Slot63 = new Callback(Handler43))));
        o.Add(a.Keyword124.GetId(), new TableEntry(a.Keyword124, CallbackCache.Slot180 ?? (CallbackCache.Slot180 = new Callback(Handler193))));
        o.Add(a.Keyword187.GetId(), new TableEntry(a.Keyword187, CallbackCache.Slot158 ?? (CallbackCache.Slot158 = new Callback(Handler212))));
        // The entry keeps the keyword object as well as the callback. A lookup by ID therefore
        // returns the keyword itself alongside its handler, not just the callback.
        o.Add(a.Keyword175.GetId(), new TableEntry(a.Keyword175, CallbackCache.Slot115 ?? (CallbackCache.Slot115 = new Callback(Handler45))));
        o.Add(a.Keyword71.GetId(), new TableEntry(a.Keyword71, CallbackCache.Slot101 ?? (CallbackCache.Slot101 = new Callback(Handler110))));
        o.Add(a.Keyword54.GetId(), new TableEntry(a.Keyword54, CallbackCache.Slot43 ?? (CallbackCache.Slot43 = new Callback(Handler50))));
        // Handler312 is named with no type or instance, from inside a static method. So it, like
        // every handler named here, is a static method in scope. The cached delegate carries no
        // instance and can be shared by every table built.
        o.Add(a.Keyword154.GetId(), new TableEntry(a.Keyword154, CallbackCache.Slot82 ?? (CallbackCache.Slot82 = new Callback(Handler312))));
        o.Add(a.Keyword159.GetId(), new TableEntry(a.Keyword159, CallbackCache.Slot144 ?? (CallbackCache.Slot144 = new Callback(Handler170))));
        o.Add(a.Keyword170.GetId(), new TableEntry(a.Keyword170, CallbackCache.Slot134 ?? (CallbackCache.Slot134 = new Callback(Handler103))));
        o.Add(a.Keyword45.GetId(), new TableEntry(a.Keyword45, CallbackCache.Slot154 ?? (CallbackCache.Slot154 = new Callback(Handler340))));
        o.Add(a.Keyword110.GetId(), new TableEntry(a.Keyword110, CallbackCache.Slot56 ?? (CallbackCache.Slot56 = new Callback(Handler68))));
        // A new keyword needs a line like this one with a slot no other line uses. If two lines
        // shared a slot, the first to run would fill it. The second line would then get the first
        // line's callback, so both keywords would share one handler.
        o.Add(a.Keyword41.GetId(), new TableEntry(a.Keyword41, CallbackCache.Slot10 ?? (CallbackCache.Slot10 = new Callback(Handler262))));
        o.Add(a.Keyword20.GetId(), new TableEntry(a.Keyword20, CallbackCache.Slot70 ?? (CallbackCache.Slot70 = new Callback(Handler311))));
        o.Add(a.Keyword93.GetId(), new TableEntry(a.Keyword93, CallbackCache.Slot97 ?? (CallbackCache.Slot97 = new Callback(Handler211))));
        o.Add(a.Keyword188.GetId(), new TableEntry(a.Keyword188, CallbackCache.Slot190 ?? (CallbackCache.Slot190 = new Callback(Handler14))));
        o.Add(a.Keyword6.GetId(), new TableEntry(a.Keyword6, CallbackCache.Slot184 ?? (CallbackCache.Slot184 = new Callback(Handler78))));
        // Trace of a first call: a.Keyword104.GetId() gives the key. Slot93 is null, so a Callback
        // over Handler125 is made and stored. Then TableEntry(a.Keyword104, that callback) is
        // added under the key. A second call repeats these steps but keeps Slot93, so both tables
        // hold the same delegate instance for this keyword.
        o.Add(a.Keyword104.GetId(), new TableEntry(a.Keyword104, CallbackCache.Slot93 ?? (CallbackCache.Slot93 = new Callback(Handler125))));
        o.Add(a.Keyword3.GetId(), new TableEntry(a.Keyword3, CallbackCache.Slot201 ?? (CallbackCache.Slot201 = new Callback(Handler132))));
        o.Add(a.Keyword88.GetId(), new TableEntry(a.Keyword88, CallbackCache.Slot177 ?? (CallbackCache.Slot177 = new Callback(Handler330))));
        o.Add(a.Keyword150.GetId(), new TableEntry(a.Keyword150, CallbackCache.Slot124 ?? (CallbackCache.Slot124 = new Callback(Handler313))));
        o.Add(a.Keyword61.GetId(), new TableEntry(a.Keyword61, CallbackCache.Slot139 ?? (CallbackCache.Slot139 = new Callback(Handler334))));
        o.Add(a.Keyword115.GetId(), new TableEntry(a.Keyword115, CallbackCache.Slot66 ?? (CallbackCache.Slot66 = new Callback(Handler306))));
        o.Add(a.Keyword179.GetId(), new TableEntry(a.Keyword179, CallbackCache.Slot15 ?? (CallbackCache.Slot15 = new Callback(Handler342))));
        // If BuildTokenTable is called with two different ParserInput values, the keywords and IDs
        // come from each input, but the callbacks do not. Both tables get the one delegate in
        // Slot50 that wraps Handler127.
        o.Add(a.Keyword208.GetId(), new TableEntry(a.Keyword208, CallbackCache.Slot50 ?? (CallbackCache.Slot50 = new Callback(Handler127))));
        o.Add(a.Keyword33.GetId(), new TableEntry(a.Keyword33, CallbackCache.Slot171 ?? (CallbackCache.Slot171 = new Callback(Handler292))));
        o.Add(a.Keyword51.GetId(), new TableEntry(a.Keyword51, CallbackCache.Slot192 ?? (CallbackCache.Slot192 = new Callback(Handler244))));
        o.Add(a.Keyword106.GetId(), new TableEntry(a.Keyword106, CallbackCache.Slot59 ?? (CallbackCache.Slot59 = new Callback(Handler252))));
        o.Add(a.Keyword182.GetId(), new TableEntry(a.Keyword182, CallbackCache.Slot28 ?? (CallbackCache.Slot28 = new Callback(Handler87))));
        o.Add(a.Keyword21.GetId(), new TableEntry(a.Keyword21, CallbackCache.Slot146 ?? (CallbackCache.Slot146 = new Callback(Handler98))));
        o.Add(a.Keyword99.GetId(), new TableEntry(a.Keyword99, CallbackCache.Slot187 ?? (CallbackCache.Slot187 = new Callback(Handler272))));
        o.Add(a.Keyword7.GetId(), new TableEntry(a.Keyword7, CallbackCache.Slot72 ?? (CallbackCache.Slot72 = new Callback(Handler223))));
        // Only a.Keyword78 and its GetId feed the key. An int key of any value, zero and negatives
        // included, is accepted by the dictionary.
        o.Add(a.Keyword78.GetId(), new TableEntry(a.Keyword78, CallbackCache.Slot173 ?? (CallbackCache.Slot173 = new Callback(Handler77))));
        o.Add(a.Keyword215.GetId(), new TableEntry(a.Keyword215, CallbackCache.Slot83 ?? (CallbackCache.Slot83 = new Callback(Handler218))));
        o.Add(a.Keyword15.GetId(), new TableEntry(a.Keyword15, CallbackCache.Slot163 ?? (CallbackCache.Slot163 = new Callback(Handler150))));
        o.Add(a.Keyword5.GetId(), new TableEntry(a.Keyword5, CallbackCache.Slot29 ?? (CallbackCache.Slot29 = new Callback(Handler180))));
        o.Add(a.Keyword13.GetId(), new TableEntry(a.Keyword13, CallbackCache.Slot62 ?? (CallbackCache.Slot62 = new Callback(Handler261))));
        o.Add(a.Keyword168.GetId(), new TableEntry(a.Keyword168, CallbackCache.Slot77 ?? (CallbackCache.Slot77 = new Callback(Handler322))));
        o.Add(a.Keyword186.GetId(), new TableEntry(a.Keyword186, CallbackCache.Slot169 ?? (CallbackCache.Slot169 = new Callback(Handler74))));
        o.Add(a.Keyword213.GetId(), new TableEntry(a.Keyword213, CallbackCache.Slot53 ?? (CallbackCache.Slot53 = new Callback(Handler174))));
        // Keyword136 and Slot136 share a number here, yet most lines pair unequal numbers. No rule
        // ties a slot number to a keyword number.
        o.Add(a.Keyword136.GetId(), new TableEntry(a.Keyword136, CallbackCache.Slot136 ?? (CallbackCache.Slot136 = new Callback(Handler283))));
        o.Add(a.Keyword153.GetId(), new TableEntry(a.Keyword153, CallbackCache.Slot80 ?? (CallbackCache.Slot80 = new Callback(Handler286))));
        o.Add(a.Keyword105.GetId(), new TableEntry(a.Keyword105, CallbackCache.Slot149 ?? (CallbackCache.Slot149 = new Callback(Handler190))));
        o.Add(a.Keyword92.GetId(), new TableEntry(a.Keyword92, CallbackCache.Slot130 ?? (CallbackCache.Slot130 = new Callback(Handler288))));
        o.Add(a.Keyword120.GetId(), new TableEntry(a.Keyword120, CallbackCache.Slot135 ?? (CallbackCache.Slot135 = new Callback(Handler97))));
        o.Add(a.Keyword24.GetId(), new TableEntry(a.Keyword24, CallbackCache.Slot26 ?? (CallbackCache.Slot26 = new Callback(Handler256))));
        o.Add(a.Keyword17.GetId(), new TableEntry(a.Keyword17, CallbackCache.Slot7 ?? (CallbackCache.Slot7 = new Callback(Handler207))));
        // Trace of a duplicate: suppose a.Keyword116.GetId() returned the same number as a keyword
        // added earlier. Slot19 would still be filled with the Handler216 callback, and then Add
        // would throw. The lines after this one would not run, and their slots would stay as they
        // were.
        o.Add(a.Keyword116.GetId(), new TableEntry(a.Keyword116, CallbackCache.Slot19 ?? (CallbackCache.Slot19 = new Callback(Handler216))));
        o.Add(a.Keyword53.GetId(), new TableEntry(a.Keyword53, CallbackCache.Slot25 ?? (CallbackCache.Slot25 = new Callback(Handler56))));
        o.Add(a.Keyword147.GetId(), new TableEntry(a.Keyword147, CallbackCache.Slot98 ?? (CallbackCache.Slot98 = new Callback(Handler235))));
        o.Add(a.Keyword81.GetId(), new TableEntry(a.Keyword81, CallbackCache.Slot117 ?? (CallbackCache.Slot117 = new Callback(Handler94))));
        o.Add(a.Keyword37.GetId(), new TableEntry(a.Keyword37, CallbackCache.Slot81 ?? (CallbackCache.Slot81 = new Callback(Handler300))));
        o.Add(a.Keyword184.GetId(), new TableEntry(a.Keyword184, CallbackCache.Slot87 ?? (CallbackCache.Slot87 = new Callback(Handler326))));
        o.Add(a.Keyword162.GetId(), new TableEntry(a.Keyword162, CallbackCache.Slot68 ?? (CallbackCache.Slot68 = new Callback(Handler339))));
        o.Add(a.Keyword121.GetId(), new TableEntry(a.Keyword121, CallbackCache.Slot110 ?? (CallbackCache.Slot110 = new Callback(Handler156))));
        o.Add(a.Keyword118.GetId(), new TableEntry(a.Keyword118, CallbackCache.Slot21 ?? (CallbackCache.Slot21 = new Callback(Handler52))));
        o.Add(a.Keyword171.GetId(), new TableEntry(a.Keyword171, CallbackCache.Slot23 ?? (CallbackCache.Slot23 = new Callback(Handler297))));
        // The ?? operator reads Slot52 once, and the assignment expression yields the delegate it
        // just stored. The value placed in the entry is therefore exactly the one the slot now
        // holds, with no second read of the slot.
        o.Add(a.Keyword65.GetId(), new TableEntry(a.Keyword65, CallbackCache.Slot52 ?? (CallbackCache.Slot52 = new Callback(Handler359))));
        o.Add(a.Keyword9.GetId(), new TableEntry(a.Keyword9, CallbackCache.Slot161 ?? (CallbackCache.Slot161 = new Callback(Handler267))));
        o.Add(a.Keyword204.GetId(), new TableEntry(a.Keyword204, CallbackCache.Slot186 ?? (CallbackCache.Slot186 = new Callback(Handler264))));
        o.Add(a.Keyword52.GetId(), new TableEntry(a.Keyword52, CallbackCache.Slot193 ?? (CallbackCache.Slot193 = new Callback(Handler39))));
        o.Add(a.Keyword156.GetId(), new TableEntry(a.Keyword156, CallbackCache.Slot2 ?? (CallbackCache.Slot2 = new Callback(Handler362))));
        o.Add(a.Keyword62.GetId(), new TableEntry(a.Keyword62, CallbackCache.Slot128 ?? (CallbackCache.Slot128 = new Callback(Handler328))));
        o.Add(a.Keyword57.GetId(), new TableEntry(a.Keyword57, CallbackCache.Slot32 ?? (CallbackCache.Slot32 = new Callback(Handler229))));
        o.Add(a.Keyword4.GetId(), new TableEntry(a.Keyword4, CallbackCache.Slot113 ?? (CallbackCache.Slot113 = new Callback(Handler13))));
        o.Add(a.Keyword28.GetId(), new TableEntry(a.Keyword28, CallbackCache.Slot11 ?? (CallbackCache.Slot11 = new Callback(Handler308))));
        o.Add(a.Keyword100.GetId(), new TableEntry(a.Keyword100, CallbackCache.Slot40 ?? (CallbackCache.Slot40 = new Callback(Handler166))));
        // Handler numbers go above the keyword numbers, as Handler353 here shows, and they are not
        // contiguous in this table. A handler that no line names cannot be reached through this
        // table.
        o.Add(a.Keyword142.GetId(), new TableEntry(a.Keyword142, CallbackCache.Slot147 ?? (CallbackCache.Slot147 = new Callback(Handler353))));
        o.Add(a.Keyword30.GetId(), new TableEntry(a.Keyword30, CallbackCache.Slot45 ?? (CallbackCache.Slot45 = new Callback(Handler63))));
        o.Add(a.Keyword26.GetId(), new TableEntry(a.Keyword26, CallbackCache.Slot150 ?? (CallbackCache.Slot150 = new Callback(Handler10))));
        o.Add(a.Keyword167.GetId(), new TableEntry(a.Keyword167, CallbackCache.Slot46 ?? (CallbackCache.Slot46 = new Callback(Handler329))));
        o.Add(a.Keyword173.GetId(), new TableEntry(a.Keyword173, CallbackCache.Slot108 ?? (CallbackCache.Slot108 = new Callback(Handler345))));
        o.Add(a.Keyword126.GetId(), new TableEntry(a.Keyword126, CallbackCache.Slot118 ?? (CallbackCache.Slot118 = new Callback(Handler137))));
        o.Add(a.Keyword70.GetId(), new TableEntry(a.Keyword70, CallbackCache.Slot133 ?? (CallbackCache.Slot133 = new Callback(Handler206))));
        o.Add(a.Keyword190.GetId(), new TableEntry(a.Keyword190, CallbackCache.Slot86 ?? (CallbackCache.Slot86 = new Callback(Handler108))));
        o.Add(a.Keyword111.GetId(), new TableEntry(a.Keyword111, CallbackCache.Slot102 ?? (CallbackCache.Slot102 = new Callback(Handler289))));
        o.Add(a.Keyword74.GetId(), new TableEntry(a.Keyword74, CallbackCache.Slot122 ?? (CallbackCache.Slot122 = new Callback(Handler175))));
        // The line reads a.Keyword198 twice, once for the key and once for the entry. Both are
        // plain property reads on a, so the entry holds whatever the second read returns.
        o.Add(a.Keyword198.GetId(), new TableEntry(a.Keyword198, CallbackCache.Slot188 ?? (CallbackCache.Slot188 = new Callback(Handler95))));
        o.Add(a.Keyword202.GetId(), new TableEntry(a.Keyword202, CallbackCache.Slot196 ?? (CallbackCache.Slot196 = new Callback(Handler159))));
        o.Add(a.Keyword39.GetId(), new TableEntry(a.Keyword39, CallbackCache.Slot30 ?? (CallbackCache.Slot30 = new Callback(Handler185))));
        o.Add(a.Keyword163.GetId(), new TableEntry(a.Keyword163, CallbackCache.Slot37 ?? (CallbackCache.Slot37 = new Callback(Handler251))));
        o.Add(a.Keyword103.GetId(), new TableEntry(a.Keyword103, CallbackCache.Slot20 ?? (CallbackCache.Slot20 = new Callback(Handler34))));
        o.Add(a.Keyword47.GetId(), new TableEntry(a.Keyword47, CallbackCache.Slot116 ?? (CallbackCache.Slot116 = new Callback(Handler8))));
        o.Add(a.Keyword211.GetId(), new TableEntry(a.Keyword211, CallbackCache.Slot179 ?? (CallbackCache.Slot179 = new Callback(Handler276))));
        o.Add(a.Keyword133.GetId(), new TableEntry(a.Keyword133, CallbackCache.Slot203 ?? (CallbackCache.Slot203 = new Callback(Handler65))));
        o.Add(a.Keyword214.GetId(), new TableEntry(a.Keyword214, CallbackCache.Slot123 ?? (CallbackCache.Slot123 = new Callback(Handler114))));
        o.Add(a.Keyword176.GetId(), new TableEntry(a.Keyword176, CallbackCache.Slot36 ?? (CallbackCache.Slot36 = new Callback(Handler101))));
        // The key is the value GetId returns while the table is being built. If a keyword's ID
        // changed afterwards, its entry would stay under the old key, because this method does not
        // rebuild or rekey the table.
        o.Add(a.Keyword195.GetId(), new TableEntry(a.Keyword195, CallbackCache.Slot119 ?? (CallbackCache.Slot119 = new Callback(Handler38))));
        o.Add(a.Keyword89.GetId(), new TableEntry(a.Keyword89, CallbackCache.Slot194 ?? (CallbackCache.Slot194 = new Callback(Handler240))));
        o.Add(a.Keyword174.GetId(), new TableEntry(a.Keyword174, CallbackCache.Slot79 ?? (CallbackCache.Slot79 = new Callback(Handler356))));
        o.Add(a.Keyword23.GetId(), new TableEntry(a.Keyword23, CallbackCache.Slot107 ?? (CallbackCache.Slot107 = new Callback(Handler224))));
        o.Add(a.Keyword200.GetId(), new TableEntry(a.Keyword200, CallbackCache.Slot157 ?? (CallbackCache.Slot157 = new Callback(Handler151))));
        o.Add(a.Keyword86.GetId(), new TableEntry(a.Keyword86, CallbackCache.Slot41 ?? (CallbackCache.Slot41 = new Callback(Handler315))));
        o.Add(a.Keyword91.GetId(), new TableEntry(a.Keyword91, CallbackCache.Slot9 ?? (CallbackCache.Slot9 = new Callback(Handler177))));
        // Each Callback is made from a method group with new Callback(...). For a static method
        // this gives a delegate whose target is null. Keeping it in Slot168 means later builds
        // skip that allocation and reuse the same instance.
        o.Add(a.Keyword18.GetId(), new TableEntry(a.Keyword18, CallbackCache.Slot168 ?? (CallbackCache.Slot168 = new Callback(Handler278))));
        o.Add(a.Keyword112.GetId(), new TableEntry(a.Keyword112, CallbackCache.Slot142 ?? (CallbackCache.Slot142 = new Callback(Handler202))));
        o.Add(a.Keyword191.GetId(), new TableEntry(a.Keyword191, CallbackCache.Slot12 ?? (CallbackCache.Slot12 = new Callback(Handler305))));
        o.Add(a.Keyword119.GetId(), new TableEntry(a.Keyword119, CallbackCache.Slot200 ?? (CallbackCache.Slot200 = new Callback(Handler92))));
        o.Add(a.Keyword207.GetId(), new TableEntry(a.Keyword207, CallbackCache.Slot125 ?? (CallbackCache.Slot125 = new Callback(Handler147))));
        o.Add(a.Keyword38.GetId(), new TableEntry(a.Keyword38, CallbackCache.Slot132 ?? (CallbackCache.Slot132 = new Callback(Handler72))));
        o.Add(a.Keyword203.GetId(), new TableEntry(a.Keyword203, CallbackCache.Slot148 ?? (CallbackCache.Slot148 = new Callback(Handler273))));
        o.Add(a.Keyword58.GetId(), new TableEntry(a.Keyword58, CallbackCache.Slot54 ?? (CallbackCache.Slot54 = new Callback(Handler351))));
        o.Add(a.Keyword34.GetId(), new TableEntry(a.Keyword34, CallbackCache.Slot155 ?? (CallbackCache.Slot155 = new Callback(Handler225))));
        o.Add(a.Keyword67.GetId(), new TableEntry(a.Keyword67, CallbackCache.Slot71 ?? (CallbackCache.Slot71 = new Callback(Handler296))));
        o.Add(a.Keyword40.GetId(), new TableEntry(a.Keyword40, CallbackCache.Slot202 ?? (CallbackCache.Slot202 = new Callback(Handler204))));
        o.Add(a.Keyword125.GetId(), new TableEntry(a.Keyword125, CallbackCache.Slot121 ?? (CallbackCache.Slot121 = new Callback(Handler234))));
        o.Add(a.Keyword189.GetId(), new TableEntry(a.Keyword189, CallbackCache.Slot92 ?? (CallbackCache.Slot92 = new Callback(Handler266))));
        // Entries added so far stay in o if a later Add throws. But o is local and the exception
        // propagates, so the caller never sees a partly built table.
        o.Add(a.Keyword56.GetId(), new TableEntry(a.Keyword56, CallbackCache.Slot76 ?? (CallbackCache.Slot76 = new Callback(Handler129))));
        o.Add(a.Keyword210.GetId(), new TableEntry(a.Keyword210, CallbackCache.Slot156 ?? (CallbackCache.Slot156 = new Callback(Handler236))));
        o.Add(a.Keyword160.GetId(), new TableEntry(a.Keyword160, CallbackCache.Slot176 ?? (CallbackCache.Slot176 = new Callback(Handler75))));
        o.Add(a.Keyword122.GetId(), new TableEntry(a.Keyword122, CallbackCache.Slot27 ?? (CallbackCache.Slot27 = new Callback(Handler64))));
        o.Add(a.Keyword77.GetId(), new TableEntry(a.Keyword77, CallbackCache.Slot42 ?? (CallbackCache.Slot42 = new Callback(Handler128))));
        o.Add(a.Keyword36.GetId(), new TableEntry(a.Keyword36, CallbackCache.Slot16 ?? (CallbackCache.Slot16 = new Callback(Handler165))));
        o.Add(a.Keyword59.GetId(), new TableEntry(a.Keyword59, CallbackCache.Slot94 ?? (CallbackCache.Slot94 = new Callback(Handler230))));
        o.Add(a.Keyword152.GetId(), new TableEntry(a.Keyword152, CallbackCache.Slot64 ?? (CallbackCache.Slot64 = new Callback(Handler17))));
        o.Add(a.Keyword76.GetId(), new TableEntry(a.Keyword76, CallbackCache.Slot138 ?? (CallbackCache.Slot138 = new Callback(Handler109))));
        o.Add(a.Keyword64.GetId(), new TableEntry(a.Keyword64, CallbackCache.Slot162 ?? (CallbackCache.Slot162 = new Callback(Handler275))));
        // Looking up the ID of a.Keyword31 in the returned table gives the entry holding Keyword31
        // and the Slot129 callback, which invokes Handler173. Every handler here must match the
        // signature Callback declares, or its line does not compile.
        o.Add(a.Keyword31.GetId(), new TableEntry(a.Keyword31, CallbackCache.Slot129 ?? (CallbackCache.Slot129 = new Callback(Handler173))));
        o.Add(a.Keyword75.GetId(), new TableEntry(a.Keyword75, CallbackCache.Slot141 ?? (CallbackCache.Slot141 = new Callback(Handler337))));
        o.Add(a.Keyword102.GetId(), new TableEntry(a.Keyword102, CallbackCache.Slot58 ?? (CallbackCache.Slot58 = new Callback(Handler192))));
        o.Add(a.Keyword10.GetId(), new TableEntry(a.Keyword10, CallbackCache.Slot85 ?? (CallbackCache.Slot85 = new Callback(Handler31))));
        o.Add(a.Keyword199.GetId(), new TableEntry(a.Keyword199, CallbackCache.Slot131 ?? (CallbackCache.Slot131 = new Callback(Handler169))));
        o.Add(a.Keyword192.GetId(), new TableEntry(a.Keyword192, CallbackCache.Slot143 ?? (CallbackCache.Slot143 = new Callback(Handler37))));
        o.Add(a.Keyword149.GetId(), new TableEntry(a.Keyword149, CallbackCache.Slot112 ?? (CallbackCache.Slot112 = new Callback(Handler274))));
        o.Add(a.Keyword72.GetId(), new TableEntry(a.Keyword72, CallbackCache.Slot178 ?? (CallbackCache.Slot178 = new Callback(Handler361))));
        o.Add(a.Keyword127.GetId(), new TableEntry(a.Keyword127, CallbackCache.Slot103 ?? (CallbackCache.Slot103 = new Callback(Handler184))));
        o.Add(a.Keyword178.GetId(), new TableEntry(a.Keyword178, CallbackCache.Slot205 ?? (CallbackCache.Slot205 = new Callback(Handler164))));
        // Removing a line like this one drops Keyword73 from the table. Slot47 keeps its delegate
        // if an earlier call filled it, because this method never clears a slot.
        o.Add(a.Keyword73.GetId(), new TableEntry(a.Keyword73, CallbackCache.Slot47 ?? (CallbackCache.Slot47 = new Callback(Handler186))));
        o.Add(a.Keyword14.GetId(), new TableEntry(a.Keyword14, CallbackCache.Slot182 ?? (CallbackCache.Slot182 = new Callback(Handler47))));
        o.Add(a.Keyword164.GetId(), new TableEntry(a.Keyword164, CallbackCache.Slot185 ?? (CallbackCache.Slot185 = new Callback(Handler70))));
        o.Add(a.Keyword44.GetId(), new TableEntry(a.Keyword44, CallbackCache.Slot198 ?? (CallbackCache.Slot198 = new Callback(Handler54))));
        o.Add(a.Keyword101.GetId(), new TableEntry(a.Keyword101, CallbackCache.Slot95 ?? (CallbackCache.Slot95 = new Callback(Handler257))));
        o.Add(a.Keyword205.GetId(), new TableEntry(a.Keyword205, CallbackCache.Slot4 ?? (CallbackCache.Slot4 = new Callback(Handler171))));
        o.Add(a.Keyword98.GetId(), new TableEntry(a.Keyword98, CallbackCache.Slot151 ?? (CallbackCache.Slot151 = new Callback(Handler323))));
        o.Add(a.Keyword46.GetId(), new TableEntry(a.Keyword46, CallbackCache.Slot34 ?? (CallbackCache.Slot34 = new Callback(Handler258))));
        // o is local, so no other code can read it while it is being filled. It becomes visible
        // only through the return at the end.
        o.Add(a.Keyword1.GetId(), new TableEntry(a.Keyword1, CallbackCache.Slot51 ?? (CallbackCache.Slot51 = new Callback(Handler215))));
        o.Add(a.Keyword166.GetId(), new TableEntry(a.Keyword166, CallbackCache.Slot22 ?? (CallbackCache.Slot22 = new Callback(Handler155))));
        o.Add(a.Keyword183.GetId(), new TableEntry(a.Keyword183, CallbackCache.Slot189 ?? (CallbackCache.Slot189 = new Callback(Handler88))));
        o.Add(a.Keyword165.GetId(), new TableEntry(a.Keyword165, CallbackCache.Slot67 ?? (CallbackCache.Slot67 = new Callback(Handler24))));
        o.Add(a.Keyword135.GetId(), new TableEntry(a.Keyword135, CallbackCache.Slot61 ?? (CallbackCache.Slot61 = new Callback(Handler269))));
        o.Add(a.Keyword146.GetId(), new TableEntry(a.Keyword146, CallbackCache.Slot170 ?? (CallbackCache.Slot170 = new Callback(Handler222))));
        o.Add(a.Keyword25.GetId(), new TableEntry(a.Keyword25, CallbackCache.Slot3 ?? (CallbackCache.Slot3 = new Callback(Handler36))));
        o.Add(a.Keyword169.GetId(), new TableEntry(a.Keyword169, CallbackCache.Slot14 ?? (CallbackCache.Slot14 = new Callback(Handler32))));
        o.Add(a.Keyword22.GetId(), new TableEntry(a.Keyword22, CallbackCache.Slot105 ?? (CallbackCache.Slot105 = new Callback(Handler22))));
        o.Add(a.Keyword148.GetId(), new TableEntry(a.Keyword148, CallbackCache.Slot17 ?? (CallbackCache.Slot17 = new Callback(Handler310))));
        o.Add(a.Keyword96.GetId(), new TableEntry(a.Keyword96, CallbackCache.Slot31 ?? (CallbackCache.Slot31 = new Callback(Handler119))));
        o.Add(a.Keyword209.GetId(), new TableEntry(a.Keyword209, CallbackCache.Slot91 ?? (CallbackCache.Slot91 = new Callback(Handler194))));
        // By this point more than half of the 205 entries are in. The initial capacity of 256
        // still covers them, so the table has not been resized.
        o.Add(a.Keyword66.GetId(), new TableEntry(a.Keyword66, CallbackCache.Slot33 ?? (CallbackCache.Slot33 = new Callback(Handler51))));
        o.Add(a.Keyword43.GetId(), new TableEntry(a.Keyword43, CallbackCache.Slot109 ?? (CallbackCache.Slot109 = new Callback(Handler360))));
        o.Add(a.Keyword144.GetId(), new TableEntry(a.Keyword144, CallbackCache.Slot165 ?? (CallbackCache.Slot165 = new Callback(Handler333))));
        o.Add(a.Keyword60.GetId(), new TableEntry(a.Keyword60, CallbackCache.Slot204 ?? (CallbackCache.Slot204 = new Callback(Handler317))));
        o.Add(a.Keyword94.GetId(), new TableEntry(a.Keyword94, CallbackCache.Slot172 ?? (CallbackCache.Slot172 = new Callback(Handler9))));
        o.Add(a.Keyword48.GetId(), new TableEntry(a.Keyword48, CallbackCache.Slot197 ?? (CallbackCache.Slot197 = new Callback(Handler214))));
        o.Add(a.Keyword29.GetId(), new TableEntry(a.Keyword29, CallbackCache.Slot159 ?? (CallbackCache.Slot159 = new Callback(Handler197))));
        o.Add(a.Keyword42.GetId(), new TableEntry(a.Keyword42, CallbackCache.Slot73 ?? (CallbackCache.Slot73 = new Callback(Handler284))));
        o.Add(a.Keyword143.GetId(), new TableEntry(a.Keyword143, CallbackCache.Slot55 ?? (CallbackCache.Slot55 = new Callback(Handler352))));
        o.Add(a.Keyword131.GetId(), new TableEntry(a.Keyword131, CallbackCache.Slot199 ?? (CallbackCache.Slot199 = new Callback(Handler282))));
        // The ID from GetId is used as it is, with no range check or offset. The key set is
        // whatever those IDs are, not the numbers in the property names: Keyword180's entry sits
        // under a.Keyword180.GetId(), which need not be 180.
        o.Add(a.Keyword180.GetId(), new TableEntry(a.Keyword180, CallbackCache.Slot137 ?? (CallbackCache.Slot137 = new Callback(Handler354))));
        o.Add(a.Keyword194.GetId(), new TableEntry(a.Keyword194, CallbackCache.Slot60 ?? (CallbackCache.Slot60 = new Callback(Handler249))));
        o.Add(a.Keyword158.GetId(), new TableEntry(a.Keyword158, CallbackCache.Slot84 ?? (CallbackCache.Slot84 = new Callback(Handler314))));
        o.Add(a.Keyword97.GetId(), new TableEntry(a.Keyword97, CallbackCache.Slot153 ?? (CallbackCache.Slot153 = new Callback(Handler66))));
        o.Add(a.Keyword35.GetId(), new TableEntry(a.Keyword35, CallbackCache.Slot120 ?? (CallbackCache.Slot120 = new Callback(Handler217))));
        o.Add(a.Keyword108.GetId(), new TableEntry(a.Keyword108, CallbackCache.Slot39 ?? (CallbackCache.Slot39 = new Callback(Handler299))));
        o.Add(a.Keyword155.GetId(), new TableEntry(a.Keyword155, CallbackCache.Slot69 ?? (CallbackCache.Slot69 = new Callback(Handler89))));
        o.Add(a.Keyword87.GetId(), new TableEntry(a.Keyword87, CallbackCache.Slot6 ?? (CallbackCache.Slot6 = new Callback(Handler291))));
        o.Add(a.Keyword139.GetId(), new TableEntry(a.Keyword139, CallbackCache.Slot44 ?? (CallbackCache.Slot44 = new Callback(Handler280))));
        o.Add(a.Keyword117.GetId(), new TableEntry(a.Keyword117, CallbackCache.Slot195 ?? (CallbackCache.Slot195 = new Callback(Handler271))));
        // The slot tests and assignments act on CallbackCache, which outlives this call. The first
        // build pays for creating each delegate, and later builds only read the slots, for as long
        // as those slots keep their values.
        o.Add(a.Keyword19.GetId(), new TableEntry(a.Keyword19, CallbackCache.Slot75 ?? (CallbackCache.Slot75 = new Callback(Handler232))));
        o.Add(a.Keyword63.GetId(), new TableEntry(a.Keyword63, CallbackCache.Slot8 ?? (CallbackCache.Slot8 = new Callback(Handler81))));
        o.Add(a.Keyword128.GetId(), new TableEntry(a.Keyword128, CallbackCache.Slot152 ?? (CallbackCache.Slot152 = new Callback(Handler321))));
        o.Add(a.Keyword49.GetId(), new TableEntry(a.Keyword49, CallbackCache.Slot48 ?? (CallbackCache.Slot48 = new Callback(Handler144))));
        o.Add(a.Keyword107.GetId(), new TableEntry(a.Keyword107, CallbackCache.Slot24 ?? (CallbackCache.Slot24 = new Callback(Handler113))));
        o.Add(a.Keyword212.GetId(), new TableEntry(a.Keyword212, CallbackCache.Slot164 ?? (CallbackCache.Slot164 = new Callback(Handler121))));
        o.Add(a.Keyword151.GetId(), new TableEntry(a.Keyword151, CallbackCache.Slot49 ?? (CallbackCache.Slot49 = new Callback(Handler239))));
        o.Add(a.Keyword68.GetId(), new TableEntry(a.Keyword68, CallbackCache.Slot175 ?? (CallbackCache.Slot175 = new Callback(Handler99))));
        o.Add(a.Keyword130.GetId(), new TableEntry(a.Keyword130, CallbackCache.Slot96 ?? (CallbackCache.Slot96 = new Callback(Handler198))));
        o.Add(a.Keyword185.GetId(), new TableEntry(a.Keyword185, CallbackCache.Slot167 ?? (CallbackCache.Slot167 = new Callback(Handler163))));
        o.Add(a.Keyword12.GetId(), new TableEntry(a.Keyword12, CallbackCache.Slot13 ?? (CallbackCache.Slot13 = new Callback(Handler152))));
        o.Add(a.Keyword114.GetId(), new TableEntry(a.Keyword114, CallbackCache.Slot114 ?? (CallbackCache.Slot114 = new Callback(Handler79))));
        o.Add(a.Keyword132.GetId(), new TableEntry(a.Keyword132, CallbackCache.Slot174 ?? (CallbackCache.Slot174 = new Callback(Handler58))));
        o.Add(a.Keyword55.GetId(), new TableEntry(a.Keyword55, CallbackCache.Slot18 ?? (CallbackCache.Slot18 = new Callback(Handler135))));
        o.Add(a.Keyword177.GetId(), new TableEntry(a.Keyword177, CallbackCache.Slot99 ?? (CallbackCache.Slot99 = new Callback(Handler139))));
        o.Add(a.Keyword84.GetId(), new TableEntry(a.Keyword84, CallbackCache.Slot78 ?? (CallbackCache.Slot78 = new Callback(Handler116))));
        o.Add(a.Keyword113.GetId(), new TableEntry(a.Keyword113, CallbackCache.Slot183 ?? (CallbackCache.Slot183 = new Callback(Handler53))));
        // Slot1 is the lowest slot used, yet it appears near the end. Slot numbers, like keyword
        // numbers, follow no order, so a free slot for a new line has to be found by searching the
        // listing.
        o.Add(a.Keyword109.GetId(), new TableEntry(a.Keyword109, CallbackCache.Slot1 ?? (CallbackCache.Slot1 = new Callback(Handler20))));
        o.Add(a.Keyword90.GetId(), new TableEntry(a.Keyword90, CallbackCache.Slot38 ?? (CallbackCache.Slot38 = new Callback(Handler42))));
        o.Add(a.Keyword157.GetId(), new TableEntry(a.Keyword157, CallbackCache.Slot88 ?? (CallbackCache.Slot88 = new Callback(Handler178))));
        o.Add(a.Keyword69.GetId(), new TableEntry(a.Keyword69, CallbackCache.Slot191 ?? (CallbackCache.Slot191 = new Callback(Handler35))));
        o.Add(a.Keyword95.GetId(), new TableEntry(a.Keyword95, CallbackCache.Slot5 ?? (CallbackCache.Slot5 = new Callback(Handler200))));
        o.Add(a.Keyword79.GetId(), new TableEntry(a.Keyword79, CallbackCache.Slot166 ?? (CallbackCache.Slot166 = new Callback(Handler93))));
        o.Add(a.Keyword181.GetId(), new TableEntry(a.Keyword181, CallbackCache.Slot106 ?? (CallbackCache.Slot106 = new Callback(Handler238))));
        o.Add(a.Keyword172.GetId(), new TableEntry(a.Keyword172, CallbackCache.Slot127 ?? (CallbackCache.Slot127 = new Callback(Handler16))));
        // The delegate built here calls Handler140 directly, with nothing that adapts arguments or
        // catches exceptions. Whatever Handler140 throws reaches the code that invokes the
        // callback unchanged.
        o.Add(a.Keyword32.GetId(), new TableEntry(a.Keyword32, CallbackCache.Slot126 ?? (CallbackCache.Slot126 = new Callback(Handler140))));
        o.Add(a.Keyword129.GetId(), new TableEntry(a.Keyword129, CallbackCache.Slot90 ?? (CallbackCache.Slot90 = new Callback(Handler295))));
        o.Add(a.Keyword137.GetId(), new TableEntry(a.Keyword137, CallbackCache.Slot57 ?? (CallbackCache.Slot57 = new Callback(Handler157))));
        o.Add(a.Keyword123.GetId(), new TableEntry(a.Keyword123, CallbackCache.Slot65 ?? (CallbackCache.Slot65 = new Callback(Handler208))));
        o.Add(a.Keyword145.GetId(), new TableEntry(a.Keyword145, CallbackCache.Slot104 ?? (CallbackCache.Slot104 = new Callback(Handler250))));
        o.Add(a.Keyword206.GetId(), new TableEntry(a.Keyword206, CallbackCache.Slot100 ?? (CallbackCache.Slot100 = new Callback(Handler304))));
        o.Add(a.Keyword201.GetId(), new TableEntry(a.Keyword201, CallbackCache.Slot89 ?? (CallbackCache.Slot89 = new Callback(Handler246))));
        o.Add(a.Keyword85.GetId(), new TableEntry(a.Keyword85, CallbackCache.Slot111 ?? (CallbackCache.Slot111 = new Callback(Handler349))));
        // Keyword8 is the last entry added. If any earlier Add throws, this line never runs, and
        // Slot140 stays null unless a previous call already filled it.
        o.Add(a.Keyword8.GetId(), new TableEntry(a.Keyword8, CallbackCache.Slot140 ?? (CallbackCache.Slot140 = new Callback(Handler290))));
        // On success this returns the dictionary itself, holding 205 entries. It is a mutable
        // Dictionary, so entries the caller adds or removes change only that table, while the
        // CallbackCache slots stay as this method left them.
        return o;
    }
}
