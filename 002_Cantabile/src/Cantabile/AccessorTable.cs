/*
 * Builds a lookup table that maps the integer hash of each of 205 identifiers, Item001 through
 * Item205, read from an Identifiers instance, to an Entry. Each Entry holds that identifier and a
 * Getter delegate bound to the static GetItemNNN method with the same number. BuildGetterTable is
 * static and keeps no state of its own. Each call creates a new dictionary, new entries and new
 * delegates, and hands the filled dictionary to the caller. Entries are added one at a time in
 * numeric order. If a hash repeats, the first repeat throws and no table is returned. With
 * nullable annotations enabled, the symbols parameter is declared non-null, so callers that may
 * pass null get a compiler warning.
 */
#nullable enable
namespace Cantabile {
using System.Collections.Generic;

internal sealed partial class AccessorTable
{
    /// <summary>
    /// The pairing of each identifier with its getter is fixed in the source text. Supporting one
    /// more identifier therefore takes three things: a matching property on Identifiers, a matching
    /// static GetItemNNN method, and one more Add line here. The key is the int that GetHash
    /// returns, not the Identifier itself, so any lookup into the returned table has to use that
    /// same hash. If symbols is null, reading its first property throws NullReferenceException
    /// before any entry is added.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int, Entry> BuildGetterTable(Identifiers symbols)
    {
        // The requested capacity of 256 is larger than the 205 entries added below, so the
        // dictionary does not grow while it is filled. There is room for 51 more Add lines; a 52nd
        // would go past the requested size and force a resize.
        Dictionary<int, Entry> table  = new Dictionary<int, Entry>(256);
        // The local symbol is used only to compute the key for the first thirty entries. The Entry
        // on each of those lines reads the same property from symbols a second time, rather than
        // reusing the local.
        Identifier symbol = symbols.Item001;
        // Dictionary.Add throws ArgumentException if the key is already present. So if two
        // identifiers return the same GetHash value, the later Add fails and the exception leaves
        // the method, and the partly filled table is dropped. For example, if Item001 and Item002
        // hashed to the same int, the Add for Item002 would throw and the caller would get no
        // table at all.
        table.Add(symbol.GetHash(),  new Entry(symbols.Item001, new Getter(GetItem001)));
        // symbol is reassigned before each of these Adds, so the key on the next line comes from
        // the property of the same number. Moving one of these assignments out of place would file
        // an entry under another identifier's hash.
        symbol = symbols.Item002;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item002, new Getter(GetItem002)));
        symbol = symbols.Item003;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item003, new Getter(GetItem003)));
        symbol = symbols.Item004;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item004, new Getter(GetItem004)));
        symbol = symbols.Item005;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item005, new Getter(GetItem005)));
        symbol = symbols.Item006;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item006, new Getter(GetItem006)));
        symbol = symbols.Item007;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item007, new Getter(GetItem007)));
        symbol = symbols.Item008;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item008, new Getter(GetItem008)));
        symbol = symbols.Item009;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item009, new Getter(GetItem009)));
        symbol = symbols.Item010;
        // After this Add the table holds ten entries, leaving 246 of the requested 256 slots free.
        table.Add(symbol.GetHash(),  new Entry(symbols.Item010, new Getter(GetItem010)));
        symbol = symbols.Item011;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item011, new Getter(GetItem011)));
        symbol = symbols.Item012;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item012, new Getter(GetItem012)));
        symbol = symbols.Item013;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item013, new Getter(GetItem013)));
        symbol = symbols.Item014;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item014, new Getter(GetItem014)));
        symbol = symbols.Item015;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item015, new Getter(GetItem015)));
        symbol = symbols.Item016;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item016, new Getter(GetItem016)));
        symbol = symbols.Item017;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item017, new Getter(GetItem017)));
        symbol = symbols.Item018;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item018, new Getter(GetItem018)));
        symbol = symbols.Item019;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item019, new Getter(GetItem019)));
        symbol = symbols.Item020;
        // Twenty entries are stored after this line. Every pair up to here follows the same
        // two-step form: assign symbol, then Add with its hash.
        table.Add(symbol.GetHash(),  new Entry(symbols.Item020, new Getter(GetItem020)));
        symbol = symbols.Item021;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item021, new Getter(GetItem021)));
        symbol = symbols.Item022;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item022, new Getter(GetItem022)));
        symbol = symbols.Item023;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item023, new Getter(GetItem023)));
        symbol = symbols.Item024;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item024, new Getter(GetItem024)));
        symbol = symbols.Item025;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item025, new Getter(GetItem025)));
        symbol = symbols.Item026;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item026, new Getter(GetItem026)));
        symbol = symbols.Item027;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item027, new Getter(GetItem027)));
        symbol = symbols.Item028;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item028, new Getter(GetItem028)));
        symbol = symbols.Item029;
        table.Add(symbol.GetHash(),  new Entry(symbols.Item029, new Getter(GetItem029)));
        symbol = symbols.Item030;
        // This is the last entry keyed through the local symbol. Thirty entries are now in the
        // table, and 226 of the requested slots are still free.
        table.Add(symbol.GetHash(),  new Entry(symbols.Item030, new Getter(GetItem030)));
        // From Item031 on, the key is taken from the property directly. symbol is no longer
        // updated and keeps referring to Item030. The Entry and Getter are built the same way as
        // above.
        table.Add(symbols.Item031.GetHash(),  new Entry(symbols.Item031, new Getter(GetItem031)));
        table.Add(symbols.Item032.GetHash(),  new Entry(symbols.Item032, new Getter(GetItem032)));
        table.Add(symbols.Item033.GetHash(),  new Entry(symbols.Item033, new Getter(GetItem033)));
        table.Add(symbols.Item034.GetHash(),  new Entry(symbols.Item034, new Getter(GetItem034)));
        table.Add(symbols.Item035.GetHash(),  new Entry(symbols.Item035, new Getter(GetItem035)));
        table.Add(symbols.Item036.GetHash(),  new Entry(symbols.Item036, new Getter(GetItem036)));
        table.Add(symbols.Item037.GetHash(),  new Entry(symbols.Item037, new Getter(GetItem037)));
        table.Add(symbols.Item038.GetHash(),  new Entry(symbols.Item038, new Getter(GetItem038)));
        table.Add(symbols.Item039.GetHash(),  new Entry(symbols.Item039, new Getter(GetItem039)));
        table.Add(symbols.Item040.GetHash(),  new Entry(symbols.Item040, new Getter(GetItem040)));
        table.Add(symbols.Item041.GetHash(),  new Entry(symbols.Item041, new Getter(GetItem041)));
        table.Add(symbols.Item042.GetHash(),  new Entry(symbols.Item042, new Getter(GetItem042)));
        table.Add(symbols.Item043.GetHash(),  new Entry(symbols.Item043, new Getter(GetItem043)));
        table.Add(symbols.Item044.GetHash(),  new Entry(symbols.Item044, new Getter(GetItem044)));
        table.Add(symbols.Item045.GetHash(),  new Entry(symbols.Item045, new Getter(GetItem045)));
        table.Add(symbols.Item046.GetHash(),  new Entry(symbols.Item046, new Getter(GetItem046)));
        table.Add(symbols.Item047.GetHash(),  new Entry(symbols.Item047, new Getter(GetItem047)));
        table.Add(symbols.Item048.GetHash(),  new Entry(symbols.Item048, new Getter(GetItem048)));
        table.Add(symbols.Item049.GetHash(),  new Entry(symbols.Item049, new Getter(GetItem049)));
        // Fifty entries are now in the table. Since every Add either succeeds or throws, a table
        // that is returned always holds every identifier listed before and after this point.
        table.Add(symbols.Item050.GetHash(),  new Entry(symbols.Item050, new Getter(GetItem050)));
        table.Add(symbols.Item051.GetHash(),  new Entry(symbols.Item051, new Getter(GetItem051)));
        table.Add(symbols.Item052.GetHash(),  new Entry(symbols.Item052, new Getter(GetItem052)));
        table.Add(symbols.Item053.GetHash(),  new Entry(symbols.Item053, new Getter(GetItem053)));
        table.Add(symbols.Item054.GetHash(),  new Entry(symbols.Item054, new Getter(GetItem054)));
        table.Add(symbols.Item055.GetHash(),  new Entry(symbols.Item055, new Getter(GetItem055)));
        table.Add(symbols.Item056.GetHash(),  new Entry(symbols.Item056, new Getter(GetItem056)));
        table.Add(symbols.Item057.GetHash(),  new Entry(symbols.Item057, new Getter(GetItem057)));
        table.Add(symbols.Item058.GetHash(),  new Entry(symbols.Item058, new Getter(GetItem058)));
        table.Add(symbols.Item059.GetHash(),  new Entry(symbols.Item059, new Getter(GetItem059)));
        // new Getter(GetItem060) binds a delegate to a static method. The delegate therefore
        // carries no target object, and invoking it needs no AccessorTable instance.
        table.Add(symbols.Item060.GetHash(),  new Entry(symbols.Item060, new Getter(GetItem060)));
        table.Add(symbols.Item061.GetHash(),  new Entry(symbols.Item061, new Getter(GetItem061)));
        table.Add(symbols.Item062.GetHash(),  new Entry(symbols.Item062, new Getter(GetItem062)));
        table.Add(symbols.Item063.GetHash(),  new Entry(symbols.Item063, new Getter(GetItem063)));
        table.Add(symbols.Item064.GetHash(),  new Entry(symbols.Item064, new Getter(GetItem064)));
        table.Add(symbols.Item065.GetHash(),  new Entry(symbols.Item065, new Getter(GetItem065)));
        table.Add(symbols.Item066.GetHash(),  new Entry(symbols.Item066, new Getter(GetItem066)));
        table.Add(symbols.Item067.GetHash(),  new Entry(symbols.Item067, new Getter(GetItem067)));
        table.Add(symbols.Item068.GetHash(),  new Entry(symbols.Item068, new Getter(GetItem068)));
        table.Add(symbols.Item069.GetHash(),  new Entry(symbols.Item069, new Getter(GetItem069)));
        table.Add(symbols.Item070.GetHash(),  new Entry(symbols.Item070, new Getter(GetItem070)));
        table.Add(symbols.Item071.GetHash(),  new Entry(symbols.Item071, new Getter(GetItem071)));
        table.Add(symbols.Item072.GetHash(),  new Entry(symbols.Item072, new Getter(GetItem072)));
        table.Add(symbols.Item073.GetHash(),  new Entry(symbols.Item073, new Getter(GetItem073)));
        table.Add(symbols.Item074.GetHash(),  new Entry(symbols.Item074, new Getter(GetItem074)));
        table.Add(symbols.Item075.GetHash(),  new Entry(symbols.Item075, new Getter(GetItem075)));
        table.Add(symbols.Item076.GetHash(),  new Entry(symbols.Item076, new Getter(GetItem076)));
        table.Add(symbols.Item077.GetHash(),  new Entry(symbols.Item077, new Getter(GetItem077)));
        table.Add(symbols.Item078.GetHash(),  new Entry(symbols.Item078, new Getter(GetItem078)));
        table.Add(symbols.Item079.GetHash(),  new Entry(symbols.Item079, new Getter(GetItem079)));
        // Eighty entries so far. Each property and its getter must share the same number. A
        // mismatched pair, such as Item080 with GetItem081, would still compile, because both
        // exist and have the expected types, but the identifier would then be served by the wrong
        // getter.
        table.Add(symbols.Item080.GetHash(),  new Entry(symbols.Item080, new Getter(GetItem080)));
        table.Add(symbols.Item081.GetHash(),  new Entry(symbols.Item081, new Getter(GetItem081)));
        table.Add(symbols.Item082.GetHash(),  new Entry(symbols.Item082, new Getter(GetItem082)));
        table.Add(symbols.Item083.GetHash(),  new Entry(symbols.Item083, new Getter(GetItem083)));
        table.Add(symbols.Item084.GetHash(),  new Entry(symbols.Item084, new Getter(GetItem084)));
        table.Add(symbols.Item085.GetHash(),  new Entry(symbols.Item085, new Getter(GetItem085)));
        table.Add(symbols.Item086.GetHash(),  new Entry(symbols.Item086, new Getter(GetItem086)));
        table.Add(symbols.Item087.GetHash(),  new Entry(symbols.Item087, new Getter(GetItem087)));
        table.Add(symbols.Item088.GetHash(),  new Entry(symbols.Item088, new Getter(GetItem088)));
        table.Add(symbols.Item089.GetHash(),  new Entry(symbols.Item089, new Getter(GetItem089)));
        table.Add(symbols.Item090.GetHash(),  new Entry(symbols.Item090, new Getter(GetItem090)));
        table.Add(symbols.Item091.GetHash(),  new Entry(symbols.Item091, new Getter(GetItem091)));
        table.Add(symbols.Item092.GetHash(),  new Entry(symbols.Item092, new Getter(GetItem092)));
        table.Add(symbols.Item093.GetHash(),  new Entry(symbols.Item093, new Getter(GetItem093)));
        table.Add(symbols.Item094.GetHash(),  new Entry(symbols.Item094, new Getter(GetItem094)));
        table.Add(symbols.Item095.GetHash(),  new Entry(symbols.Item095, new Getter(GetItem095)));
        table.Add(symbols.Item096.GetHash(),  new Entry(symbols.Item096, new Getter(GetItem096)));
        table.Add(symbols.Item097.GetHash(),  new Entry(symbols.Item097, new Getter(GetItem097)));
        table.Add(symbols.Item098.GetHash(),  new Entry(symbols.Item098, new Getter(GetItem098)));
        table.Add(symbols.Item099.GetHash(),  new Entry(symbols.Item099, new Getter(GetItem099)));
        // After this Add one hundred entries are stored. The remaining 105, Item101 through
        // Item205, follow in the same numeric order.
        table.Add(symbols.Item100.GetHash(),  new Entry(symbols.Item100, new Getter(GetItem100)));
        table.Add(symbols.Item101.GetHash(),  new Entry(symbols.Item101, new Getter(GetItem101)));
        table.Add(symbols.Item102.GetHash(),  new Entry(symbols.Item102, new Getter(GetItem102)));
        table.Add(symbols.Item103.GetHash(),  new Entry(symbols.Item103, new Getter(GetItem103)));
        table.Add(symbols.Item104.GetHash(),  new Entry(symbols.Item104, new Getter(GetItem104)));
        table.Add(symbols.Item105.GetHash(),  new Entry(symbols.Item105, new Getter(GetItem105)));
        table.Add(symbols.Item106.GetHash(),  new Entry(symbols.Item106, new Getter(GetItem106)));
        table.Add(symbols.Item107.GetHash(),  new Entry(symbols.Item107, new Getter(GetItem107)));
        table.Add(symbols.Item108.GetHash(),  new Entry(symbols.Item108, new Getter(GetItem108)));
        table.Add(symbols.Item109.GetHash(),  new Entry(symbols.Item109, new Getter(GetItem109)));
        table.Add(symbols.Item110.GetHash(),  new Entry(symbols.Item110, new Getter(GetItem110)));
        table.Add(symbols.Item111.GetHash(),  new Entry(symbols.Item111, new Getter(GetItem111)));
        table.Add(symbols.Item112.GetHash(),  new Entry(symbols.Item112, new Getter(GetItem112)));
        table.Add(symbols.Item113.GetHash(),  new Entry(symbols.Item113, new Getter(GetItem113)));
        table.Add(symbols.Item114.GetHash(),  new Entry(symbols.Item114, new Getter(GetItem114)));
        table.Add(symbols.Item115.GetHash(),  new Entry(symbols.Item115, new Getter(GetItem115)));
        table.Add(symbols.Item116.GetHash(),  new Entry(symbols.Item116, new Getter(GetItem116)));
        table.Add(symbols.Item117.GetHash(),  new Entry(symbols.Item117, new Getter(GetItem117)));
        table.Add(symbols.Item118.GetHash(),  new Entry(symbols.Item118, new Getter(GetItem118)));
        table.Add(symbols.Item119.GetHash(),  new Entry(symbols.Item119, new Getter(GetItem119)));
        // The order of the Add calls only decides which call reports a repeated hash. A build that
        // succeeds holds the same set of keys whatever the order of these lines.
        table.Add(symbols.Item120.GetHash(),  new Entry(symbols.Item120, new Getter(GetItem120)));
        table.Add(symbols.Item121.GetHash(),  new Entry(symbols.Item121, new Getter(GetItem121)));
        table.Add(symbols.Item122.GetHash(),  new Entry(symbols.Item122, new Getter(GetItem122)));
        table.Add(symbols.Item123.GetHash(),  new Entry(symbols.Item123, new Getter(GetItem123)));
        table.Add(symbols.Item124.GetHash(),  new Entry(symbols.Item124, new Getter(GetItem124)));
        table.Add(symbols.Item125.GetHash(),  new Entry(symbols.Item125, new Getter(GetItem125)));
        table.Add(symbols.Item126.GetHash(),  new Entry(symbols.Item126, new Getter(GetItem126)));
        table.Add(symbols.Item127.GetHash(),  new Entry(symbols.Item127, new Getter(GetItem127)));
        table.Add(symbols.Item128.GetHash(),  new Entry(symbols.Item128, new Getter(GetItem128)));
        table.Add(symbols.Item129.GetHash(),  new Entry(symbols.Item129, new Getter(GetItem129)));
        table.Add(symbols.Item130.GetHash(),  new Entry(symbols.Item130, new Getter(GetItem130)));
        table.Add(symbols.Item131.GetHash(),  new Entry(symbols.Item131, new Getter(GetItem131)));
        table.Add(symbols.Item132.GetHash(),  new Entry(symbols.Item132, new Getter(GetItem132)));
        table.Add(symbols.Item133.GetHash(),  new Entry(symbols.Item133, new Getter(GetItem133)));
        table.Add(symbols.Item134.GetHash(),  new Entry(symbols.Item134, new Getter(GetItem134)));
        table.Add(symbols.Item135.GetHash(),  new Entry(symbols.Item135, new Getter(GetItem135)));
        table.Add(symbols.Item136.GetHash(),  new Entry(symbols.Item136, new Getter(GetItem136)));
        table.Add(symbols.Item137.GetHash(),  new Entry(symbols.Item137, new Getter(GetItem137)));
        table.Add(symbols.Item138.GetHash(),  new Entry(symbols.Item138, new Getter(GetItem138)));
        table.Add(symbols.Item139.GetHash(),  new Entry(symbols.Item139, new Getter(GetItem139)));
        // Each call to BuildGetterTable constructs 205 Entry values and 205 Getter delegates anew.
        // Two calls therefore return two separate dictionaries that share no delegate instances.
        table.Add(symbols.Item140.GetHash(),  new Entry(symbols.Item140, new Getter(GetItem140)));
        table.Add(symbols.Item141.GetHash(),  new Entry(symbols.Item141, new Getter(GetItem141)));
        table.Add(symbols.Item142.GetHash(),  new Entry(symbols.Item142, new Getter(GetItem142)));
        table.Add(symbols.Item143.GetHash(),  new Entry(symbols.Item143, new Getter(GetItem143)));
        table.Add(symbols.Item144.GetHash(),  new Entry(symbols.Item144, new Getter(GetItem144)));
        table.Add(symbols.Item145.GetHash(),  new Entry(symbols.Item145, new Getter(GetItem145)));
        table.Add(symbols.Item146.GetHash(),  new Entry(symbols.Item146, new Getter(GetItem146)));
        table.Add(symbols.Item147.GetHash(),  new Entry(symbols.Item147, new Getter(GetItem147)));
        table.Add(symbols.Item148.GetHash(),  new Entry(symbols.Item148, new Getter(GetItem148)));
        table.Add(symbols.Item149.GetHash(),  new Entry(symbols.Item149, new Getter(GetItem149)));
        table.Add(symbols.Item150.GetHash(),  new Entry(symbols.Item150, new Getter(GetItem150)));
        table.Add(symbols.Item151.GetHash(),  new Entry(symbols.Item151, new Getter(GetItem151)));
        table.Add(symbols.Item152.GetHash(),  new Entry(symbols.Item152, new Getter(GetItem152)));
        table.Add(symbols.Item153.GetHash(),  new Entry(symbols.Item153, new Getter(GetItem153)));
        table.Add(symbols.Item154.GetHash(),  new Entry(symbols.Item154, new Getter(GetItem154)));
        table.Add(symbols.Item155.GetHash(),  new Entry(symbols.Item155, new Getter(GetItem155)));
        table.Add(symbols.Item156.GetHash(),  new Entry(symbols.Item156, new Getter(GetItem156)));
        table.Add(symbols.Item157.GetHash(),  new Entry(symbols.Item157, new Getter(GetItem157)));
        table.Add(symbols.Item158.GetHash(),  new Entry(symbols.Item158, new Getter(GetItem158)));
        table.Add(symbols.Item159.GetHash(),  new Entry(symbols.Item159, new Getter(GetItem159)));
        // One hundred sixty entries are in the table at this point, with 96 of the requested 256
        // slots still free.
        table.Add(symbols.Item160.GetHash(),  new Entry(symbols.Item160, new Getter(GetItem160)));
        table.Add(symbols.Item161.GetHash(),  new Entry(symbols.Item161, new Getter(GetItem161)));
        table.Add(symbols.Item162.GetHash(),  new Entry(symbols.Item162, new Getter(GetItem162)));
        table.Add(symbols.Item163.GetHash(),  new Entry(symbols.Item163, new Getter(GetItem163)));
        table.Add(symbols.Item164.GetHash(),  new Entry(symbols.Item164, new Getter(GetItem164)));
        table.Add(symbols.Item165.GetHash(),  new Entry(symbols.Item165, new Getter(GetItem165)));
        table.Add(symbols.Item166.GetHash(),  new Entry(symbols.Item166, new Getter(GetItem166)));
        table.Add(symbols.Item167.GetHash(),  new Entry(symbols.Item167, new Getter(GetItem167)));
        table.Add(symbols.Item168.GetHash(),  new Entry(symbols.Item168, new Getter(GetItem168)));
        table.Add(symbols.Item169.GetHash(),  new Entry(symbols.Item169, new Getter(GetItem169)));
        table.Add(symbols.Item170.GetHash(),  new Entry(symbols.Item170, new Getter(GetItem170)));
        table.Add(symbols.Item171.GetHash(),  new Entry(symbols.Item171, new Getter(GetItem171)));
        table.Add(symbols.Item172.GetHash(),  new Entry(symbols.Item172, new Getter(GetItem172)));
        table.Add(symbols.Item173.GetHash(),  new Entry(symbols.Item173, new Getter(GetItem173)));
        table.Add(symbols.Item174.GetHash(),  new Entry(symbols.Item174, new Getter(GetItem174)));
        table.Add(symbols.Item175.GetHash(),  new Entry(symbols.Item175, new Getter(GetItem175)));
        table.Add(symbols.Item176.GetHash(),  new Entry(symbols.Item176, new Getter(GetItem176)));
        table.Add(symbols.Item177.GetHash(),  new Entry(symbols.Item177, new Getter(GetItem177)));
        table.Add(symbols.Item178.GetHash(),  new Entry(symbols.Item178, new Getter(GetItem178)));
        table.Add(symbols.Item179.GetHash(),  new Entry(symbols.Item179, new Getter(GetItem179)));
        // The Entry keeps the identifier next to its getter. So an entry reached by its int hash
        // still has the Identifier object at hand together with the delegate.
        table.Add(symbols.Item180.GetHash(),  new Entry(symbols.Item180, new Getter(GetItem180)));
        table.Add(symbols.Item181.GetHash(),  new Entry(symbols.Item181, new Getter(GetItem181)));
        table.Add(symbols.Item182.GetHash(),  new Entry(symbols.Item182, new Getter(GetItem182)));
        table.Add(symbols.Item183.GetHash(),  new Entry(symbols.Item183, new Getter(GetItem183)));
        table.Add(symbols.Item184.GetHash(),  new Entry(symbols.Item184, new Getter(GetItem184)));
        table.Add(symbols.Item185.GetHash(),  new Entry(symbols.Item185, new Getter(GetItem185)));
        table.Add(symbols.Item186.GetHash(),  new Entry(symbols.Item186, new Getter(GetItem186)));
        table.Add(symbols.Item187.GetHash(),  new Entry(symbols.Item187, new Getter(GetItem187)));
        table.Add(symbols.Item188.GetHash(),  new Entry(symbols.Item188, new Getter(GetItem188)));
        table.Add(symbols.Item189.GetHash(),  new Entry(symbols.Item189, new Getter(GetItem189)));
        table.Add(symbols.Item190.GetHash(),  new Entry(symbols.Item190, new Getter(GetItem190)));
        table.Add(symbols.Item191.GetHash(),  new Entry(symbols.Item191, new Getter(GetItem191)));
        table.Add(symbols.Item192.GetHash(),  new Entry(symbols.Item192, new Getter(GetItem192)));
        table.Add(symbols.Item193.GetHash(),  new Entry(symbols.Item193, new Getter(GetItem193)));
        table.Add(symbols.Item194.GetHash(),  new Entry(symbols.Item194, new Getter(GetItem194)));
        table.Add(symbols.Item195.GetHash(),  new Entry(symbols.Item195, new Getter(GetItem195)));
        table.Add(symbols.Item196.GetHash(),  new Entry(symbols.Item196, new Getter(GetItem196)));
        table.Add(symbols.Item197.GetHash(),  new Entry(symbols.Item197, new Getter(GetItem197)));
        table.Add(symbols.Item198.GetHash(),  new Entry(symbols.Item198, new Getter(GetItem198)));
        table.Add(symbols.Item199.GetHash(),  new Entry(symbols.Item199, new Getter(GetItem199)));
        // Item200 makes two hundred entries. The five lines left bring the count to its final 205.
        table.Add(symbols.Item200.GetHash(),  new Entry(symbols.Item200, new Getter(GetItem200)));
        table.Add(symbols.Item201.GetHash(),  new Entry(symbols.Item201, new Getter(GetItem201)));
        table.Add(symbols.Item202.GetHash(),  new Entry(symbols.Item202, new Getter(GetItem202)));
        table.Add(symbols.Item203.GetHash(),  new Entry(symbols.Item203, new Getter(GetItem203)));
        table.Add(symbols.Item204.GetHash(),  new Entry(symbols.Item204, new Getter(GetItem204)));
        // Item205 is the last and 205th entry. This count is what the requested capacity of 256
        // was sized against: 256 minus 205 leaves 51 unused slots.
        table.Add(symbols.Item205.GetHash(),  new Entry(symbols.Item205, new Getter(GetItem205)));
        // The caller gets the mutable Dictionary itself. When no Add threw, it holds exactly 205
        // entries, one for each of Item001 through Item205.
        return table;
    }
}
}
