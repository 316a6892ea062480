#pragma warning disable CS1591
using System.Collections.Generic;
using Cantabile.Tools;

namespace Cantabile.Generated
{
    sealed partial class OscHost
    {
        /// <summary>
        /// Takes the symbol table as its only input and reads or writes no fields, so two calls
        /// produce two independent dictionaries. symbols must not be null, because the first
        /// access, symbols.Symbol001, would throw NullReferenceException before any entry exists.
        /// </summary>
        static Dictionary<int, Binding> GenerateLookup(SymbolTable symbols)
        {
            // Capacity 256 is reserved up front for the 205 entries added below, which leaves 51
            // spare, so the dictionary never has to grow while it is being filled. Keys use the
            // default int equality, so two ids are the same key exactly when their values are
            // equal.
            Dictionary<int, Binding> m = new Dictionary<int, Binding>(256);
            // Each row computes the key from the same symbol it stores in the Binding, so a lookup
            // by that id returns a Binding that holds the symbol that produced it. Add throws
            // ArgumentException when the key is already present, while the indexer setter would
            // overwrite without warning. A repeated id therefore stops the build at the second row
            // that produces it, instead of leaving the first handler unreachable.
            m.Add(symbols.Symbol001.GetId(), new Binding(symbols.Symbol001, Invoke001));
            // Invoke002 and the other handler names are method groups converted to the delegate
            // type that the Binding constructor takes. GenerateLookup is static, so C# accepts
            // them here only if they are static methods, and no handler reached through this table
            // can depend on an OscHost instance. A handler whose signature does not fit that
            // delegate type is a compile error at its own row.
            m.Add(symbols.Symbol002.GetId(), new Binding(symbols.Symbol002, Invoke002));
            m.Add(symbols.Symbol003.GetId(), new Binding(symbols.Symbol003, Invoke003));
            m.Add(symbols.Symbol004.GetId(), new Binding(symbols.Symbol004, Invoke004));
            m.Add(symbols.Symbol005.GetId(), new Binding(symbols.Symbol005, Invoke005));
            m.Add(symbols.Symbol006.GetId(), new Binding(symbols.Symbol006, Invoke006));
            m.Add(symbols.Symbol007.GetId(), new Binding(symbols.Symbol007, Invoke007));
            m.Add(symbols.Symbol008.GetId(), new Binding(symbols.Symbol008, Invoke008));
            m.Add(symbols.Symbol009.GetId(), new Binding(symbols.Symbol009, Invoke009));
            m.Add(symbols.Symbol010.GetId(), new Binding(symbols.Symbol010, Invoke010));
            m.Add(symbols.Symbol011.GetId(), new Binding(symbols.Symbol011, Invoke011));
            m.Add(symbols.Symbol012.GetId(), new Binding(symbols.Symbol012, Invoke012));
            m.Add(symbols.Symbol013.GetId(), new Binding(symbols.Symbol013, Invoke013));
            m.Add(symbols.Symbol014.GetId(), new Binding(symbols.Symbol014, Invoke014));
            m.Add(symbols.Symbol015.GetId(), new Binding(symbols.Symbol015, Invoke015));
            m.Add(symbols.Symbol016.GetId(), new Binding(symbols.Symbol016, Invoke016));
            m.Add(symbols.Symbol017.GetId(), new Binding(symbols.Symbol017, Invoke017));
            m.Add(symbols.Symbol018.GetId(), new Binding(symbols.Symbol018, Invoke018));
            m.Add(symbols.Symbol019.GetId(), new Binding(symbols.Symbol019, Invoke019));
            m.Add(symbols.Symbol020.GetId(), new Binding(symbols.Symbol020, Invoke020));
            m.Add(symbols.Symbol021.GetId(), new Binding(symbols.Symbol021, Invoke021));
            m.Add(symbols.Symbol022.GetId(), new Binding(symbols.Symbol022, Invoke022));
            m.Add(symbols.Symbol023.GetId(), new Binding(symbols.Symbol023, Invoke023));
            m.Add(symbols.Symbol024.GetId(), new Binding(symbols.Symbol024, Invoke024));
            m.Add(symbols.Symbol025.GetId(), new Binding(symbols.Symbol025, Invoke025));
            m.Add(symbols.Symbol026.GetId(), new Binding(symbols.Symbol026, Invoke026));
            m.Add(symbols.Symbol027.GetId(), new Binding(symbols.Symbol027, Invoke027));
            m.Add(symbols.Symbol028.GetId(), new Binding(symbols.Symbol028, Invoke028));
            m.Add(symbols.Symbol029.GetId(), new Binding(symbols.Symbol029, Invoke029));
            m.Add(symbols.Symbol030.GetId(), new Binding(symbols.Symbol030, Invoke030));
            m.Add(symbols.Symbol031.GetId(), new Binding(symbols.Symbol031, Invoke031));
            m.Add(symbols.Symbol032.GetId(), new Binding(symbols.Symbol032, Invoke032));
            m.Add(symbols.Symbol033.GetId(), new Binding(symbols.Symbol033, Invoke033));
            m.Add(symbols.Symbol034.GetId(), new Binding(symbols.Symbol034, Invoke034));
            m.Add(symbols.Symbol035.GetId(), new Binding(symbols.Symbol035, Invoke035));
            m.Add(symbols.Symbol036.GetId(), new Binding(symbols.Symbol036, Invoke036));
            m.Add(symbols.Symbol037.GetId(), new Binding(symbols.Symbol037, Invoke037));
            m.Add(symbols.Symbol038.GetId(), new Binding(symbols.Symbol038, Invoke038));
            m.Add(symbols.Symbol039.GetId(), new Binding(symbols.Symbol039, Invoke039));
            m.Add(symbols.Symbol040.GetId(), new Binding(symbols.Symbol040, Invoke040));
            m.Add(symbols.Symbol041.GetId(), new Binding(symbols.Symbol041, Invoke041));
            m.Add(symbols.Symbol042.GetId(), new Binding(symbols.Symbol042, Invoke042));
            m.Add(symbols.Symbol043.GetId(), new Binding(symbols.Symbol043, Invoke043));
            m.Add(symbols.Symbol044.GetId(), new Binding(symbols.Symbol044, Invoke044));
            m.Add(symbols.Symbol045.GetId(), new Binding(symbols.Symbol045, Invoke045));
            m.Add(symbols.Symbol046.GetId(), new Binding(symbols.Symbol046, Invoke046));
            m.Add(symbols.Symbol047.GetId(), new Binding(symbols.Symbol047, Invoke047));
            // The digits are the only thing that ties a symbol to its handler: Symbol048 goes with
            // Invoke048. Suppose a row paired Symbol048 with Invoke049. It would still compile if
            // both handlers share a signature. Lookups by Symbol048's id would then run
            // Invoke049's code, and Invoke048 would become unreachable from this table.
            m.Add(symbols.Symbol048.GetId(), new Binding(symbols.Symbol048, Invoke048));
            m.Add(symbols.Symbol049.GetId(), new Binding(symbols.Symbol049, Invoke049));
            m.Add(symbols.Symbol050.GetId(), new Binding(symbols.Symbol050, Invoke050));
            m.Add(symbols.Symbol051.GetId(), new Binding(symbols.Symbol051, Invoke051));
            m.Add(symbols.Symbol052.GetId(), new Binding(symbols.Symbol052, Invoke052));
            m.Add(symbols.Symbol053.GetId(), new Binding(symbols.Symbol053, Invoke053));
            m.Add(symbols.Symbol054.GetId(), new Binding(symbols.Symbol054, Invoke054));
            m.Add(symbols.Symbol055.GetId(), new Binding(symbols.Symbol055, Invoke055));
            m.Add(symbols.Symbol056.GetId(), new Binding(symbols.Symbol056, Invoke056));
            m.Add(symbols.Symbol057.GetId(), new Binding(symbols.Symbol057, Invoke057));
            m.Add(symbols.Symbol058.GetId(), new Binding(symbols.Symbol058, Invoke058));
            m.Add(symbols.Symbol059.GetId(), new Binding(symbols.Symbol059, Invoke059));
            m.Add(symbols.Symbol060.GetId(), new Binding(symbols.Symbol060, Invoke060));
            m.Add(symbols.Symbol061.GetId(), new Binding(symbols.Symbol061, Invoke061));
            m.Add(symbols.Symbol062.GetId(), new Binding(symbols.Symbol062, Invoke062));
            m.Add(symbols.Symbol063.GetId(), new Binding(symbols.Symbol063, Invoke063));
            m.Add(symbols.Symbol064.GetId(), new Binding(symbols.Symbol064, Invoke064));
            m.Add(symbols.Symbol065.GetId(), new Binding(symbols.Symbol065, Invoke065));
            m.Add(symbols.Symbol066.GetId(), new Binding(symbols.Symbol066, Invoke066));
            m.Add(symbols.Symbol067.GetId(), new Binding(symbols.Symbol067, Invoke067));
            m.Add(symbols.Symbol068.GetId(), new Binding(symbols.Symbol068, Invoke068));
            m.Add(symbols.Symbol069.GetId(), new Binding(symbols.Symbol069, Invoke069));
            m.Add(symbols.Symbol070.GetId(), new Binding(symbols.Symbol070, Invoke070));
            m.Add(symbols.Symbol071.GetId(), new Binding(symbols.Symbol071, Invoke071));
            m.Add(symbols.Symbol072.GetId(), new Binding(symbols.Symbol072, Invoke072));
            m.Add(symbols.Symbol073.GetId(), new Binding(symbols.Symbol073, Invoke073));
            m.Add(symbols.Symbol074.GetId(), new Binding(symbols.Symbol074, Invoke074));
            m.Add(symbols.Symbol075.GetId(), new Binding(symbols.Symbol075, Invoke075));
            m.Add(symbols.Symbol076.GetId(), new Binding(symbols.Symbol076, Invoke076));
            m.Add(symbols.Symbol077.GetId(), new Binding(symbols.Symbol077, Invoke077));
            m.Add(symbols.Symbol078.GetId(), new Binding(symbols.Symbol078, Invoke078));
            m.Add(symbols.Symbol079.GetId(), new Binding(symbols.Symbol079, Invoke079));
            m.Add(symbols.Symbol080.GetId(), new Binding(symbols.Symbol080, Invoke080));
            m.Add(symbols.Symbol081.GetId(), new Binding(symbols.Symbol081, Invoke081));
            m.Add(symbols.Symbol082.GetId(), new Binding(symbols.Symbol082, Invoke082));
            m.Add(symbols.Symbol083.GetId(), new Binding(symbols.Symbol083, Invoke083));
            m.Add(symbols.Symbol084.GetId(), new Binding(symbols.Symbol084, Invoke084));
            m.Add(symbols.Symbol085.GetId(), new Binding(symbols.Symbol085, Invoke085));
            m.Add(symbols.Symbol086.GetId(), new Binding(symbols.Symbol086, Invoke086));
            m.Add(symbols.Symbol087.GetId(), new Binding(symbols.Symbol087, Invoke087));
            // An exception from any row, whether from GetId or from a duplicate key in Add,
            // propagates out and leaves the half-filled dictionary in the local m. Since m is
            // returned only at the end, a caller never receives a partial table. For example, a
            // clash at this row would throw after 87 entries had been added, and those 87 would be
            // discarded along with m.
            m.Add(symbols.Symbol088.GetId(), new Binding(symbols.Symbol088, Invoke088));
            m.Add(symbols.Symbol089.GetId(), new Binding(symbols.Symbol089, Invoke089));
            m.Add(symbols.Symbol090.GetId(), new Binding(symbols.Symbol090, Invoke090));
            m.Add(symbols.Symbol091.GetId(), new Binding(symbols.Symbol091, Invoke091));
            m.Add(symbols.Symbol092.GetId(), new Binding(symbols.Symbol092, Invoke092));
            m.Add(symbols.Symbol093.GetId(), new Binding(symbols.Symbol093, Invoke093));
            m.Add(symbols.Symbol094.GetId(), new Binding(symbols.Symbol094, Invoke094));
            m.Add(symbols.Symbol095.GetId(), new Binding(symbols.Symbol095, Invoke095));
            m.Add(symbols.Symbol096.GetId(), new Binding(symbols.Symbol096, Invoke096));
            m.Add(symbols.Symbol097.GetId(), new Binding(symbols.Symbol097, Invoke097));
            m.Add(symbols.Symbol098.GetId(), new Binding(symbols.Symbol098, Invoke098));
            m.Add(symbols.Symbol099.GetId(), new Binding(symbols.Symbol099, Invoke099));
            m.Add(symbols.Symbol100.GetId(), new Binding(symbols.Symbol100, Invoke100));
            m.Add(symbols.Symbol101.GetId(), new Binding(symbols.Symbol101, Invoke101));
            m.Add(symbols.Symbol102.GetId(), new Binding(symbols.Symbol102, Invoke102));
            m.Add(symbols.Symbol103.GetId(), new Binding(symbols.Symbol103, Invoke103));
            m.Add(symbols.Symbol104.GetId(), new Binding(symbols.Symbol104, Invoke104));
            m.Add(symbols.Symbol105.GetId(), new Binding(symbols.Symbol105, Invoke105));
            m.Add(symbols.Symbol106.GetId(), new Binding(symbols.Symbol106, Invoke106));
            m.Add(symbols.Symbol107.GetId(), new Binding(symbols.Symbol107, Invoke107));
            m.Add(symbols.Symbol108.GetId(), new Binding(symbols.Symbol108, Invoke108));
            m.Add(symbols.Symbol109.GetId(), new Binding(symbols.Symbol109, Invoke109));
            m.Add(symbols.Symbol110.GetId(), new Binding(symbols.Symbol110, Invoke110));
            m.Add(symbols.Symbol111.GetId(), new Binding(symbols.Symbol111, Invoke111));
            m.Add(symbols.Symbol112.GetId(), new Binding(symbols.Symbol112, Invoke112));
            m.Add(symbols.Symbol113.GetId(), new Binding(symbols.Symbol113, Invoke113));
            m.Add(symbols.Symbol114.GetId(), new Binding(symbols.Symbol114, Invoke114));
            m.Add(symbols.Symbol115.GetId(), new Binding(symbols.Symbol115, Invoke115));
            m.Add(symbols.Symbol116.GetId(), new Binding(symbols.Symbol116, Invoke116));
            m.Add(symbols.Symbol117.GetId(), new Binding(symbols.Symbol117, Invoke117));
            // Rows can be moved without changing what a lookup by key returns, since every key is
            // distinct. Row order does decide which row reports a duplicate: the earlier of two
            // clashing rows succeeds and the later one throws. Callers should not rely on
            // enumerating the result in this order, because Dictionary does not promise any
            // enumeration order.
            m.Add(symbols.Symbol118.GetId(), new Binding(symbols.Symbol118, Invoke118));
            m.Add(symbols.Symbol119.GetId(), new Binding(symbols.Symbol119, Invoke119));
            m.Add(symbols.Symbol120.GetId(), new Binding(symbols.Symbol120, Invoke120));
            m.Add(symbols.Symbol121.GetId(), new Binding(symbols.Symbol121, Invoke121));
            m.Add(symbols.Symbol122.GetId(), new Binding(symbols.Symbol122, Invoke122));
            m.Add(symbols.Symbol123.GetId(), new Binding(symbols.Symbol123, Invoke123));
            m.Add(symbols.Symbol124.GetId(), new Binding(symbols.Symbol124, Invoke124));
            m.Add(symbols.Symbol125.GetId(), new Binding(symbols.Symbol125, Invoke125));
            m.Add(symbols.Symbol126.GetId(), new Binding(symbols.Symbol126, Invoke126));
            m.Add(symbols.Symbol127.GetId(), new Binding(symbols.Symbol127, Invoke127));
            m.Add(symbols.Symbol128.GetId(), new Binding(symbols.Symbol128, Invoke128));
            m.Add(symbols.Symbol129.GetId(), new Binding(symbols.Symbol129, Invoke129));
            m.Add(symbols.Symbol130.GetId(), new Binding(symbols.Symbol130, Invoke130));
            m.Add(symbols.Symbol131.GetId(), new Binding(symbols.Symbol131, Invoke131));
            m.Add(symbols.Symbol132.GetId(), new Binding(symbols.Symbol132, Invoke132));
            m.Add(symbols.Symbol133.GetId(), new Binding(symbols.Symbol133, Invoke133));
            m.Add(symbols.Symbol134.GetId(), new Binding(symbols.Symbol134, Invoke134));
            m.Add(symbols.Symbol135.GetId(), new Binding(symbols.Symbol135, Invoke135));
            m.Add(symbols.Symbol136.GetId(), new Binding(symbols.Symbol136, Invoke136));
            m.Add(symbols.Symbol137.GetId(), new Binding(symbols.Symbol137, Invoke137));
            m.Add(symbols.Symbol138.GetId(), new Binding(symbols.Symbol138, Invoke138));
            m.Add(symbols.Symbol139.GetId(), new Binding(symbols.Symbol139, Invoke139));
            m.Add(symbols.Symbol140.GetId(), new Binding(symbols.Symbol140, Invoke140));
            m.Add(symbols.Symbol141.GetId(), new Binding(symbols.Symbol141, Invoke141));
            m.Add(symbols.Symbol142.GetId(), new Binding(symbols.Symbol142, Invoke142));
            m.Add(symbols.Symbol143.GetId(), new Binding(symbols.Symbol143, Invoke143));
            m.Add(symbols.Symbol144.GetId(), new Binding(symbols.Symbol144, Invoke144));
            m.Add(symbols.Symbol145.GetId(), new Binding(symbols.Symbol145, Invoke145));
            m.Add(symbols.Symbol146.GetId(), new Binding(symbols.Symbol146, Invoke146));
            m.Add(symbols.Symbol147.GetId(), new Binding(symbols.Symbol147, Invoke147));
            m.Add(symbols.Symbol148.GetId(), new Binding(symbols.Symbol148, Invoke148));
            m.Add(symbols.Symbol149.GetId(), new Binding(symbols.Symbol149, Invoke149));
            m.Add(symbols.Symbol150.GetId(), new Binding(symbols.Symbol150, Invoke150));
            m.Add(symbols.Symbol151.GetId(), new Binding(symbols.Symbol151, Invoke151));
            m.Add(symbols.Symbol152.GetId(), new Binding(symbols.Symbol152, Invoke152));
            m.Add(symbols.Symbol153.GetId(), new Binding(symbols.Symbol153, Invoke153));
            m.Add(symbols.Symbol154.GetId(), new Binding(symbols.Symbol154, Invoke154));
            m.Add(symbols.Symbol155.GetId(), new Binding(symbols.Symbol155, Invoke155));
            m.Add(symbols.Symbol156.GetId(), new Binding(symbols.Symbol156, Invoke156));
            m.Add(symbols.Symbol157.GetId(), new Binding(symbols.Symbol157, Invoke157));
            // GetId is called exactly once per symbol during the build, here as in every other
            // row, and the key is fixed at that moment. If the id a symbol reports changed
            // afterwards, the stored key would no longer match it, and a lookup with the new value
            // would miss.
            m.Add(symbols.Symbol158.GetId(), new Binding(symbols.Symbol158, Invoke158));
            m.Add(symbols.Symbol159.GetId(), new Binding(symbols.Symbol159, Invoke159));
            m.Add(symbols.Symbol160.GetId(), new Binding(symbols.Symbol160, Invoke160));
            m.Add(symbols.Symbol161.GetId(), new Binding(symbols.Symbol161, Invoke161));
            m.Add(symbols.Symbol162.GetId(), new Binding(symbols.Symbol162, Invoke162));
            m.Add(symbols.Symbol163.GetId(), new Binding(symbols.Symbol163, Invoke163));
            m.Add(symbols.Symbol164.GetId(), new Binding(symbols.Symbol164, Invoke164));
            m.Add(symbols.Symbol165.GetId(), new Binding(symbols.Symbol165, Invoke165));
            m.Add(symbols.Symbol166.GetId(), new Binding(symbols.Symbol166, Invoke166));
            m.Add(symbols.Symbol167.GetId(), new Binding(symbols.Symbol167, Invoke167));
            m.Add(symbols.Symbol168.GetId(), new Binding(symbols.Symbol168, Invoke168));
            m.Add(symbols.Symbol169.GetId(), new Binding(symbols.Symbol169, Invoke169));
            m.Add(symbols.Symbol170.GetId(), new Binding(symbols.Symbol170, Invoke170));
            m.Add(symbols.Symbol171.GetId(), new Binding(symbols.Symbol171, Invoke171));
            m.Add(symbols.Symbol172.GetId(), new Binding(symbols.Symbol172, Invoke172));
            m.Add(symbols.Symbol173.GetId(), new Binding(symbols.Symbol173, Invoke173));
            m.Add(symbols.Symbol174.GetId(), new Binding(symbols.Symbol174, Invoke174));
            m.Add(symbols.Symbol175.GetId(), new Binding(symbols.Symbol175, Invoke175));
            m.Add(symbols.Symbol176.GetId(), new Binding(symbols.Symbol176, Invoke176));
            m.Add(symbols.Symbol177.GetId(), new Binding(symbols.Symbol177, Invoke177));
            // Every row constructs one Binding, so a single call performs 205 Binding
            // constructions and 205 GetId calls. Calling GenerateLookup for each lookup would
            // repeat all of that work, while keeping the returned dictionary and querying it does
            // not.
            m.Add(symbols.Symbol178.GetId(), new Binding(symbols.Symbol178, Invoke178));
            m.Add(symbols.Symbol179.GetId(), new Binding(symbols.Symbol179, Invoke179));
            m.Add(symbols.Symbol180.GetId(), new Binding(symbols.Symbol180, Invoke180));
            m.Add(symbols.Symbol181.GetId(), new Binding(symbols.Symbol181, Invoke181));
            m.Add(symbols.Symbol182.GetId(), new Binding(symbols.Symbol182, Invoke182));
            m.Add(symbols.Symbol183.GetId(), new Binding(symbols.Symbol183, Invoke183));
            m.Add(symbols.Symbol184.GetId(), new Binding(symbols.Symbol184, Invoke184));
            m.Add(symbols.Symbol185.GetId(), new Binding(symbols.Symbol185, Invoke185));
            m.Add(symbols.Symbol186.GetId(), new Binding(symbols.Symbol186, Invoke186));
            m.Add(symbols.Symbol187.GetId(), new Binding(symbols.Symbol187, Invoke187));
            m.Add(symbols.Symbol188.GetId(), new Binding(symbols.Symbol188, Invoke188));
            m.Add(symbols.Symbol189.GetId(), new Binding(symbols.Symbol189, Invoke189));
            m.Add(symbols.Symbol190.GetId(), new Binding(symbols.Symbol190, Invoke190));
            m.Add(symbols.Symbol191.GetId(), new Binding(symbols.Symbol191, Invoke191));
            m.Add(symbols.Symbol192.GetId(), new Binding(symbols.Symbol192, Invoke192));
            m.Add(symbols.Symbol193.GetId(), new Binding(symbols.Symbol193, Invoke193));
            m.Add(symbols.Symbol194.GetId(), new Binding(symbols.Symbol194, Invoke194));
            m.Add(symbols.Symbol195.GetId(), new Binding(symbols.Symbol195, Invoke195));
            m.Add(symbols.Symbol196.GetId(), new Binding(symbols.Symbol196, Invoke196));
            m.Add(symbols.Symbol197.GetId(), new Binding(symbols.Symbol197, Invoke197));
            m.Add(symbols.Symbol198.GetId(), new Binding(symbols.Symbol198, Invoke198));
            m.Add(symbols.Symbol199.GetId(), new Binding(symbols.Symbol199, Invoke199));
            m.Add(symbols.Symbol200.GetId(), new Binding(symbols.Symbol200, Invoke200));
            m.Add(symbols.Symbol201.GetId(), new Binding(symbols.Symbol201, Invoke201));
            m.Add(symbols.Symbol202.GetId(), new Binding(symbols.Symbol202, Invoke202));
            m.Add(symbols.Symbol203.GetId(), new Binding(symbols.Symbol203, Invoke203));
            m.Add(symbols.Symbol204.GetId(), new Binding(symbols.Symbol204, Invoke204));
            // This is the 205th and final row, so a successful call returns a dictionary whose
            // Count is 205. A new entry needs a new symbol member on SymbolTable, a static handler
            // whose signature fits the Binding delegate parameter, and an id distinct from the
            // existing 205. Once the row count passes 256, the capacity reserved above no longer
            // prevents resizing, though the dictionary still grows correctly.
            m.Add(symbols.Symbol205.GetId(), new Binding(symbols.Symbol205, Invoke205));
            // The dictionary is returned as is, not wrapped as read-only, and the method keeps no
            // reference to it. The caller owns it from here, and any Add or Remove the caller
            // makes changes only that instance.
            return m;
        }
    }
}
#pragma warning restore CS1591
