/*
 * Builds a lookup table from integer ids to dispatch entries by pairing each of 205 registry items
 * with a handler method. BuildTable reads one ItemKey property per entry from the supplied
 * Registry and asks each key for its integer id. It stores the key and its handler together under
 * that id. A caller holding an id then gets both the key and the handler to run from one
 * dictionary lookup. Registration is one straight run of calls through a local helper, so the
 * table is either fully built or never returned.
 */
using System.Collections.Generic;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;
using Topten.JsonKit;

internal sealed partial class DispatchTableBuilder
{
    /// <summary>
    /// Static and keeps no state between calls: each call reads the registry again and returns a
    /// new dictionary, so a caller that wants one shared table must keep the result itself. The
    /// registry supplies the keys, and the handlers are the method groups Handle001 to Handle205
    /// named below.
    /// </summary>
    private static Dictionary<int, DispatchEntry> BuildTable(Registry registry)
    {
        // The initial capacity of 256 covers the 205 entries added below, so the dictionary does
        // not have to grow while it is filled. Adding more than 51 further entries would only cost
        // a resize, not change behaviour.
        var table = new Dictionary<int, DispatchEntry>(256);

        // A local function keeps each registration to a single call. It captures table from the
        // enclosing method, so it only exists inside BuildTable and always writes to the
        // dictionary being built.
        void Add(ItemKey key, DispatchHandler handler)
        {
            // Dictionary.Add throws ArgumentException if the id is already present. So if two keys
            // return the same GetId() value, the build stops at the second of them and no table is
            // returned. The entry keeps the key as well as the handler, so a lookup by id also
            // gives back the key that produced that id.
            table.Add(key.GetId(), new DispatchEntry(key, handler));
        }

        // Each handler name here is a method group converted to a DispatchHandler delegate, so its
        // signature must match that delegate. A mismatch fails at compile time rather than at
        // dispatch.
        Add(registry.Item001, Handle001);
        Add(registry.Item002, Handle002);
        Add(registry.Item003, Handle003);
        Add(registry.Item004, Handle004);
        Add(registry.Item005, Handle005);
        Add(registry.Item006, Handle006);
        Add(registry.Item007, Handle007);
        Add(registry.Item008, Handle008);
        Add(registry.Item009, Handle009);
        Add(registry.Item010, Handle010);
        Add(registry.Item011, Handle011);
        Add(registry.Item012, Handle012);
        Add(registry.Item013, Handle013);
        Add(registry.Item014, Handle014);
        Add(registry.Item015, Handle015);
        Add(registry.Item016, Handle016);
        Add(registry.Item017, Handle017);
        Add(registry.Item018, Handle018);
        Add(registry.Item019, Handle019);
        Add(registry.Item020, Handle020);
        Add(registry.Item021, Handle021);
        Add(registry.Item022, Handle022);
        Add(registry.Item023, Handle023);
        Add(registry.Item024, Handle024);
        Add(registry.Item025, Handle025);
        Add(registry.Item026, Handle026);
        Add(registry.Item027, Handle027);
        Add(registry.Item028, Handle028);
        Add(registry.Item029, Handle029);
        Add(registry.Item030, Handle030);
        Add(registry.Item031, Handle031);
        Add(registry.Item032, Handle032);
        Add(registry.Item033, Handle033);
        Add(registry.Item034, Handle034);
        Add(registry.Item035, Handle035);
        Add(registry.Item036, Handle036);
        Add(registry.Item037, Handle037);
        Add(registry.Item038, Handle038);
        Add(registry.Item039, Handle039);
        Add(registry.Item040, Handle040);
        Add(registry.Item041, Handle041);
        Add(registry.Item042, Handle042);
        Add(registry.Item043, Handle043);
        Add(registry.Item044, Handle044);
        Add(registry.Item045, Handle045);
        Add(registry.Item046, Handle046);
        Add(registry.Item047, Handle047);
        Add(registry.Item048, Handle048);
        Add(registry.Item049, Handle049);
        Add(registry.Item050, Handle050);
        Add(registry.Item051, Handle051);
        Add(registry.Item052, Handle052);
        Add(registry.Item053, Handle053);
        Add(registry.Item054, Handle054);
        Add(registry.Item055, Handle055);
        Add(registry.Item056, Handle056);
        Add(registry.Item057, Handle057);
        Add(registry.Item058, Handle058);
        Add(registry.Item059, Handle059);
        Add(registry.Item060, Handle060);
        Add(registry.Item061, Handle061);
        Add(registry.Item062, Handle062);
        Add(registry.Item063, Handle063);
        Add(registry.Item064, Handle064);
        Add(registry.Item065, Handle065);
        Add(registry.Item066, Handle066);
        Add(registry.Item067, Handle067);
        Add(registry.Item068, Handle068);
        Add(registry.Item069, Handle069);
        Add(registry.Item070, Handle070);
        Add(registry.Item071, Handle071);
        Add(registry.Item072, Handle072);
        Add(registry.Item073, Handle073);
        Add(registry.Item074, Handle074);
        Add(registry.Item075, Handle075);
        Add(registry.Item076, Handle076);
        Add(registry.Item077, Handle077);
        Add(registry.Item078, Handle078);
        Add(registry.Item079, Handle079);
        Add(registry.Item080, Handle080);
        Add(registry.Item081, Handle081);
        Add(registry.Item082, Handle082);
        Add(registry.Item083, Handle083);
        Add(registry.Item084, Handle084);
        Add(registry.Item085, Handle085);
        Add(registry.Item086, Handle086);
        Add(registry.Item087, Handle087);
        Add(registry.Item088, Handle088);
        Add(registry.Item089, Handle089);
        Add(registry.Item090, Handle090);
        Add(registry.Item091, Handle091);
        Add(registry.Item092, Handle092);
        Add(registry.Item093, Handle093);
        Add(registry.Item094, Handle094);
        Add(registry.Item095, Handle095);
        Add(registry.Item096, Handle096);
        Add(registry.Item097, Handle097);
        Add(registry.Item098, Handle098);
        Add(registry.Item099, Handle099);
        // Keys and handlers are paired only by their place in these calls. Swapping two handler
        // names still compiles and silently sends those two ids to each other's handler, so the
        // item and handler numbers on a line should be checked together.
        Add(registry.Item100, Handle100);
        Add(registry.Item101, Handle101);
        Add(registry.Item102, Handle102);
        Add(registry.Item103, Handle103);
        Add(registry.Item104, Handle104);
        Add(registry.Item105, Handle105);
        Add(registry.Item106, Handle106);
        Add(registry.Item107, Handle107);
        Add(registry.Item108, Handle108);
        Add(registry.Item109, Handle109);
        Add(registry.Item110, Handle110);
        Add(registry.Item111, Handle111);
        Add(registry.Item112, Handle112);
        Add(registry.Item113, Handle113);
        Add(registry.Item114, Handle114);
        Add(registry.Item115, Handle115);
        Add(registry.Item116, Handle116);
        Add(registry.Item117, Handle117);
        Add(registry.Item118, Handle118);
        Add(registry.Item119, Handle119);
        Add(registry.Item120, Handle120);
        Add(registry.Item121, Handle121);
        Add(registry.Item122, Handle122);
        Add(registry.Item123, Handle123);
        Add(registry.Item124, Handle124);
        Add(registry.Item125, Handle125);
        Add(registry.Item126, Handle126);
        Add(registry.Item127, Handle127);
        Add(registry.Item128, Handle128);
        Add(registry.Item129, Handle129);
        Add(registry.Item130, Handle130);
        Add(registry.Item131, Handle131);
        Add(registry.Item132, Handle132);
        Add(registry.Item133, Handle133);
        Add(registry.Item134, Handle134);
        Add(registry.Item135, Handle135);
        Add(registry.Item136, Handle136);
        Add(registry.Item137, Handle137);
        Add(registry.Item138, Handle138);
        Add(registry.Item139, Handle139);
        Add(registry.Item140, Handle140);
        Add(registry.Item141, Handle141);
        Add(registry.Item142, Handle142);
        Add(registry.Item143, Handle143);
        Add(registry.Item144, Handle144);
        Add(registry.Item145, Handle145);
        Add(registry.Item146, Handle146);
        Add(registry.Item147, Handle147);
        Add(registry.Item148, Handle148);
        Add(registry.Item149, Handle149);
        Add(registry.Item150, Handle150);
        Add(registry.Item151, Handle151);
        Add(registry.Item152, Handle152);
        Add(registry.Item153, Handle153);
        Add(registry.Item154, Handle154);
        Add(registry.Item155, Handle155);
        Add(registry.Item156, Handle156);
        Add(registry.Item157, Handle157);
        Add(registry.Item158, Handle158);
        Add(registry.Item159, Handle159);
        Add(registry.Item160, Handle160);
        Add(registry.Item161, Handle161);
        Add(registry.Item162, Handle162);
        Add(registry.Item163, Handle163);
        Add(registry.Item164, Handle164);
        Add(registry.Item165, Handle165);
        Add(registry.Item166, Handle166);
        Add(registry.Item167, Handle167);
        Add(registry.Item168, Handle168);
        Add(registry.Item169, Handle169);
        Add(registry.Item170, Handle170);
        Add(registry.Item171, Handle171);
        Add(registry.Item172, Handle172);
        Add(registry.Item173, Handle173);
        Add(registry.Item174, Handle174);
        Add(registry.Item175, Handle175);
        Add(registry.Item176, Handle176);
        Add(registry.Item177, Handle177);
        Add(registry.Item178, Handle178);
        Add(registry.Item179, Handle179);
        Add(registry.Item180, Handle180);
        Add(registry.Item181, Handle181);
        Add(registry.Item182, Handle182);
        Add(registry.Item183, Handle183);
        Add(registry.Item184, Handle184);
        Add(registry.Item185, Handle185);
        Add(registry.Item186, Handle186);
        Add(registry.Item187, Handle187);
        Add(registry.Item188, Handle188);
        Add(registry.Item189, Handle189);
        Add(registry.Item190, Handle190);
        Add(registry.Item191, Handle191);
        Add(registry.Item192, Handle192);
        Add(registry.Item193, Handle193);
        Add(registry.Item194, Handle194);
        Add(registry.Item195, Handle195);
        Add(registry.Item196, Handle196);
        Add(registry.Item197, Handle197);
        Add(registry.Item198, Handle198);
        Add(registry.Item199, Handle199);
        Add(registry.Item200, Handle200);
        Add(registry.Item201, Handle201);
        Add(registry.Item202, Handle202);
        Add(registry.Item203, Handle203);
        Add(registry.Item204, Handle204);
        // This is the last of the 205 registrations. A new item needs one more Add call with its
        // key and handler, and its id must differ from every id already added or the duplicate
        // check in Add throws.
        Add(registry.Item205, Handle205);
        // The table is returned only after every registration has succeeded. A throw from GetId,
        // from the DispatchEntry constructor or from a duplicate id goes to the caller, and the
        // partly filled dictionary is dropped.
        return table;
    }
}
