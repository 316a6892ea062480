/*
 * Builds a lookup from an integer message type id to a Handler that pairs each message descriptor
 * from the given MessageCatalog with the method that handles that message. A local Register
 * function captures the new dictionary, asks each descriptor for its id and stores the pair under
 * that id. The static builder then calls Register once for each of the 205 catalog entries, from
 * Message001 to Message205, and returns the filled dictionary. The method reads no instance state,
 * so each call builds a separate table. The order of the registrations matters only for which
 * duplicate id, if any, is reported first.
 */
using System.Collections.Generic;

internal sealed partial class MessageDispatcher
{
    // Builds the table that maps each message type id onto its descriptor and handler
    private static Dictionary<int, Handler> CreateHandlerTable(MessageCatalog messages)
    {
        // The capacity of 256 is above the 205 entries added below, so the dictionary does not
        // have to grow and rehash while it is being filled. If more registrations push the count
        // past that capacity, the dictionary still grows on its own, and the only cost is one
        // resize.
        var table = new Dictionary<int, Handler>(256);

        // A local function, not a lambda stored in a variable, keeps the many calls below short
        // and shares the single table they fill. The HandlerCallback parameter lets each
        // HandleMessage method group convert to a delegate at its call site, so a handler whose
        // signature does not fit fails to compile rather than failing at run time.
        void Register(MessageDescriptor descriptor, HandlerCallback callback)
        {
            // The key comes from the descriptor's own GetTypeId, not from its position in the
            // list, so Message001 need not have id 1. Add is used rather than the indexer, so a
            // repeated id throws an ArgumentException instead of silently replacing the earlier
            // handler. For example, if Message010 and Message011 both reported id 42, the
            // Message011 call would throw and the whole build would stop.
            table.Add(descriptor.GetTypeId(), new Handler(descriptor, callback));
        }

        // Each line pairs a catalog property with the handler of the same number. Supporting a new
        // message takes a descriptor, a handler and a line here. If the line is left out, that id
        // has no entry, and a lookup by that id finds nothing.
        Register(messages.Message001, HandleMessage001);
        Register(messages.Message002, HandleMessage002);
        Register(messages.Message003, HandleMessage003);
        Register(messages.Message004, HandleMessage004);
        Register(messages.Message005, HandleMessage005);
        Register(messages.Message006, HandleMessage006);
        Register(messages.Message007, HandleMessage007);
        Register(messages.Message008, HandleMessage008);
        Register(messages.Message009, HandleMessage009);
        Register(messages.Message010, HandleMessage010);
        Register(messages.Message011, HandleMessage011);
        Register(messages.Message012, HandleMessage012);
        Register(messages.Message013, HandleMessage013);
        Register(messages.Message014, HandleMessage014);
        Register(messages.Message015, HandleMessage015);
        Register(messages.Message016, HandleMessage016);
        Register(messages.Message017, HandleMessage017);
        Register(messages.Message018, HandleMessage018);
        Register(messages.Message019, HandleMessage019);
        Register(messages.Message020, HandleMessage020);
        Register(messages.Message021, HandleMessage021);
        Register(messages.Message022, HandleMessage022);
        Register(messages.Message023, HandleMessage023);
        Register(messages.Message024, HandleMessage024);
        Register(messages.Message025, HandleMessage025);
        Register(messages.Message026, HandleMessage026);
        Register(messages.Message027, HandleMessage027);
        Register(messages.Message028, HandleMessage028);
        Register(messages.Message029, HandleMessage029);
        Register(messages.Message030, HandleMessage030);
        Register(messages.Message031, HandleMessage031);
        Register(messages.Message032, HandleMessage032);
        Register(messages.Message033, HandleMessage033);
        Register(messages.Message034, HandleMessage034);
        Register(messages.Message035, HandleMessage035);
        Register(messages.Message036, HandleMessage036);
        Register(messages.Message037, HandleMessage037);
        Register(messages.Message038, HandleMessage038);
        Register(messages.Message039, HandleMessage039);
        Register(messages.Message040, HandleMessage040);
        Register(messages.Message041, HandleMessage041);
        Register(messages.Message042, HandleMessage042);
        Register(messages.Message043, HandleMessage043);
        Register(messages.Message044, HandleMessage044);
        Register(messages.Message045, HandleMessage045);
        Register(messages.Message046, HandleMessage046);
        Register(messages.Message047, HandleMessage047);
        Register(messages.Message048, HandleMessage048);
        Register(messages.Message049, HandleMessage049);
        Register(messages.Message050, HandleMessage050);
        Register(messages.Message051, HandleMessage051);
        Register(messages.Message052, HandleMessage052);
        Register(messages.Message053, HandleMessage053);
        Register(messages.Message054, HandleMessage054);
        Register(messages.Message055, HandleMessage055);
        Register(messages.Message056, HandleMessage056);
        Register(messages.Message057, HandleMessage057);
        Register(messages.Message058, HandleMessage058);
        Register(messages.Message059, HandleMessage059);
        Register(messages.Message060, HandleMessage060);
        Register(messages.Message061, HandleMessage061);
        Register(messages.Message062, HandleMessage062);
        Register(messages.Message063, HandleMessage063);
        Register(messages.Message064, HandleMessage064);
        Register(messages.Message065, HandleMessage065);
        Register(messages.Message066, HandleMessage066);
        Register(messages.Message067, HandleMessage067);
        Register(messages.Message068, HandleMessage068);
        Register(messages.Message069, HandleMessage069);
        Register(messages.Message070, HandleMessage070);
        Register(messages.Message071, HandleMessage071);
        Register(messages.Message072, HandleMessage072);
        Register(messages.Message073, HandleMessage073);
        Register(messages.Message074, HandleMessage074);
        Register(messages.Message075, HandleMessage075);
        Register(messages.Message076, HandleMessage076);
        Register(messages.Message077, HandleMessage077);
        Register(messages.Message078, HandleMessage078);
        Register(messages.Message079, HandleMessage079);
        Register(messages.Message080, HandleMessage080);
        Register(messages.Message081, HandleMessage081);
        Register(messages.Message082, HandleMessage082);
        Register(messages.Message083, HandleMessage083);
        Register(messages.Message084, HandleMessage084);
        Register(messages.Message085, HandleMessage085);
        Register(messages.Message086, HandleMessage086);
        Register(messages.Message087, HandleMessage087);
        Register(messages.Message088, HandleMessage088);
        Register(messages.Message089, HandleMessage089);
        Register(messages.Message090, HandleMessage090);
        Register(messages.Message091, HandleMessage091);
        Register(messages.Message092, HandleMessage092);
        Register(messages.Message093, HandleMessage093);
        Register(messages.Message094, HandleMessage094);
        Register(messages.Message095, HandleMessage095);
        Register(messages.Message096, HandleMessage096);
        Register(messages.Message097, HandleMessage097);
        Register(messages.Message098, HandleMessage098);
        Register(messages.Message099, HandleMessage099);
        // The list continues in strict numeric order, which makes a skipped or repeated number
        // easy to spot when reading down the calls. The compiler does not check this pairing, so a
        // handler paired with the wrong descriptor still builds and runs against the wrong
        // message.
        Register(messages.Message100, HandleMessage100);
        Register(messages.Message101, HandleMessage101);
        Register(messages.Message102, HandleMessage102);
        Register(messages.Message103, HandleMessage103);
        Register(messages.Message104, HandleMessage104);
        Register(messages.Message105, HandleMessage105);
        Register(messages.Message106, HandleMessage106);
        Register(messages.Message107, HandleMessage107);
        Register(messages.Message108, HandleMessage108);
        Register(messages.Message109, HandleMessage109);
        Register(messages.Message110, HandleMessage110);
        Register(messages.Message111, HandleMessage111);
        Register(messages.Message112, HandleMessage112);
        Register(messages.Message113, HandleMessage113);
        Register(messages.Message114, HandleMessage114);
        Register(messages.Message115, HandleMessage115);
        Register(messages.Message116, HandleMessage116);
        Register(messages.Message117, HandleMessage117);
        Register(messages.Message118, HandleMessage118);
        Register(messages.Message119, HandleMessage119);
        Register(messages.Message120, HandleMessage120);
        Register(messages.Message121, HandleMessage121);
        Register(messages.Message122, HandleMessage122);
        Register(messages.Message123, HandleMessage123);
        Register(messages.Message124, HandleMessage124);
        Register(messages.Message125, HandleMessage125);
        Register(messages.Message126, HandleMessage126);
        Register(messages.Message127, HandleMessage127);
        Register(messages.Message128, HandleMessage128);
        Register(messages.Message129, HandleMessage129);
        Register(messages.Message130, HandleMessage130);
        Register(messages.Message131, HandleMessage131);
        Register(messages.Message132, HandleMessage132);
        Register(messages.Message133, HandleMessage133);
        Register(messages.Message134, HandleMessage134);
        Register(messages.Message135, HandleMessage135);
        Register(messages.Message136, HandleMessage136);
        Register(messages.Message137, HandleMessage137);
        Register(messages.Message138, HandleMessage138);
        Register(messages.Message139, HandleMessage139);
        Register(messages.Message140, HandleMessage140);
        Register(messages.Message141, HandleMessage141);
        Register(messages.Message142, HandleMessage142);
        Register(messages.Message143, HandleMessage143);
        Register(messages.Message144, HandleMessage144);
        Register(messages.Message145, HandleMessage145);
        Register(messages.Message146, HandleMessage146);
        Register(messages.Message147, HandleMessage147);
        Register(messages.Message148, HandleMessage148);
        Register(messages.Message149, HandleMessage149);
        Register(messages.Message150, HandleMessage150);
        Register(messages.Message151, HandleMessage151);
        Register(messages.Message152, HandleMessage152);
        Register(messages.Message153, HandleMessage153);
        Register(messages.Message154, HandleMessage154);
        Register(messages.Message155, HandleMessage155);
        Register(messages.Message156, HandleMessage156);
        Register(messages.Message157, HandleMessage157);
        Register(messages.Message158, HandleMessage158);
        Register(messages.Message159, HandleMessage159);
        Register(messages.Message160, HandleMessage160);
        Register(messages.Message161, HandleMessage161);
        Register(messages.Message162, HandleMessage162);
        Register(messages.Message163, HandleMessage163);
        Register(messages.Message164, HandleMessage164);
        Register(messages.Message165, HandleMessage165);
        Register(messages.Message166, HandleMessage166);
        Register(messages.Message167, HandleMessage167);
        Register(messages.Message168, HandleMessage168);
        Register(messages.Message169, HandleMessage169);
        Register(messages.Message170, HandleMessage170);
        Register(messages.Message171, HandleMessage171);
        Register(messages.Message172, HandleMessage172);
        Register(messages.Message173, HandleMessage173);
        Register(messages.Message174, HandleMessage174);
        Register(messages.Message175, HandleMessage175);
        Register(messages.Message176, HandleMessage176);
        Register(messages.Message177, HandleMessage177);
        Register(messages.Message178, HandleMessage178);
        Register(messages.Message179, HandleMessage179);
        Register(messages.Message180, HandleMessage180);
        Register(messages.Message181, HandleMessage181);
        Register(messages.Message182, HandleMessage182);
        Register(messages.Message183, HandleMessage183);
        Register(messages.Message184, HandleMessage184);
        Register(messages.Message185, HandleMessage185);
        Register(messages.Message186, HandleMessage186);
        Register(messages.Message187, HandleMessage187);
        Register(messages.Message188, HandleMessage188);
        Register(messages.Message189, HandleMessage189);
        Register(messages.Message190, HandleMessage190);
        Register(messages.Message191, HandleMessage191);
        Register(messages.Message192, HandleMessage192);
        Register(messages.Message193, HandleMessage193);
        Register(messages.Message194, HandleMessage194);
        Register(messages.Message195, HandleMessage195);
        Register(messages.Message196, HandleMessage196);
        Register(messages.Message197, HandleMessage197);
        Register(messages.Message198, HandleMessage198);
        Register(messages.Message199, HandleMessage199);
        Register(messages.Message200, HandleMessage200);
        Register(messages.Message201, HandleMessage201);
        Register(messages.Message202, HandleMessage202);
        Register(messages.Message203, HandleMessage203);
        Register(messages.Message204, HandleMessage204);
        // This is the last of the 205 registrations. Adding entries after it needs no other change
        // to the builder, apart from the resize cost noted at the capacity once the count passes
        // 256.
        Register(messages.Message205, HandleMessage205);

        // The table is held only in a local variable until this point. An exception from any
        // registration therefore discards the partly filled dictionary, and callers either get
        // every entry or no table at all.
        return table;
    }
}
