/*
 * Builds a lookup table that maps an integer key to a TableEntry, and each entry pairs one field
 * of a RecordSchema with the handler assigned to it. BuildTable creates an empty dictionary and
 * passes each field and handler pair to a local Add function. Add asks the field for its key,
 * wraps the field and handler in a TableEntry and inserts it under that key. The method reads only
 * the schema it is given and the handlers it names, and it returns a new dictionary on every call.
 */
using System.Collections.Generic;

internal sealed partial class FieldTableBuilder
{
    /// <summary>
    /// Registers 205 field and handler pairs, one per Add call. The result holds exactly one entry
    /// per key, and the caller owns it, since no other reference to it is kept.
    /// </summary>
    private static Dictionary<int, TableEntry> BuildTable(RecordSchema schema)
    {
        // The starting capacity of 256 is above the 205 entries added below, so the dictionary
        // does not resize while it is filled. If more than 51 further pairs are added, it simply
        // grows as needed.
        var table = new Dictionary<int, TableEntry>(256);

        // The key always comes from the same field that is stored in the entry.
        void Add(FieldSource source, SlotItem handler)
        {
            // GetKey is called once per entry, when the entry is inserted. Lookups then use the
            // key computed at that moment.
            table.Add(source.GetKey(), new TableEntry(source, handler));
        }

        // The order of these calls has no effect on later lookups, because the dictionary is keyed
        // by value. Order only decides which Add reports a duplicate key if two fields collide.
        Add(schema.Field051, Handler357);
        // Field numbers and handler numbers do not follow each other. For example, Field003 goes
        // to Handler202, while the next line sends Field198 to Handler201. Each new pair must be
        // written out explicitly rather than worked out from a number.
        Add(schema.Field003, Handler202);
        Add(schema.Field198, Handler201);
        Add(schema.Field001, Handler288);
        Add(schema.Field142, Handler112);
        Add(schema.Field194, Handler084);
        Add(schema.Field125, Handler234);
        Add(schema.Field188, Handler253);
        Add(schema.Field176, Handler086);
        Add(schema.Field072, Handler151);
        Add(schema.Field055, Handler091);
        Add(schema.Field155, Handler353);
        Add(schema.Field160, Handler211);
        Add(schema.Field171, Handler144);
        Add(schema.Field046, Handler381);
        Add(schema.Field111, Handler109);
        Add(schema.Field042, Handler303);
        Add(schema.Field021, Handler352);
        Add(schema.Field094, Handler252);
        Add(schema.Field189, Handler055);
        Add(schema.Field007, Handler119);
        Add(schema.Field105, Handler166);
        Add(schema.Field004, Handler173);
        Add(schema.Field089, Handler371);
        Add(schema.Field151, Handler354);
        Add(schema.Field062, Handler375);
        Add(schema.Field116, Handler347);
        Add(schema.Field180, Handler383);
        Add(schema.Field209, Handler168);
        Add(schema.Field034, Handler333);
        Add(schema.Field052, Handler285);
        Add(schema.Field107, Handler293);
        Add(schema.Field183, Handler128);
        Add(schema.Field022, Handler139);
        Add(schema.Field100, Handler313);
        Add(schema.Field008, Handler264);
        Add(schema.Field079, Handler118);
        Add(schema.Field216, Handler259);
        Add(schema.Field016, Handler191);
        Add(schema.Field006, Handler221);
        Add(schema.Field014, Handler302);
        Add(schema.Field169, Handler363);
        Add(schema.Field187, Handler115);
        Add(schema.Field214, Handler215);
        Add(schema.Field137, Handler324);
        Add(schema.Field154, Handler327);
        Add(schema.Field106, Handler231);
        Add(schema.Field093, Handler329);
        Add(schema.Field121, Handler138);
        Add(schema.Field025, Handler297);
        Add(schema.Field018, Handler248);
        Add(schema.Field117, Handler257);
        Add(schema.Field054, Handler097);
        Add(schema.Field148, Handler276);
        Add(schema.Field082, Handler135);
        Add(schema.Field038, Handler341);
        Add(schema.Field185, Handler367);
        Add(schema.Field163, Handler380);
        Add(schema.Field122, Handler197);
        Add(schema.Field119, Handler093);
        Add(schema.Field172, Handler338);
        Add(schema.Field066, Handler400);
        Add(schema.Field010, Handler308);
        Add(schema.Field205, Handler305);
        Add(schema.Field053, Handler080);
        Add(schema.Field157, Handler403);
        Add(schema.Field063, Handler369);
        Add(schema.Field058, Handler270);
        Add(schema.Field005, Handler054);
        Add(schema.Field029, Handler349);
        Add(schema.Field101, Handler207);
        Add(schema.Field143, Handler394);
        Add(schema.Field031, Handler104);
        Add(schema.Field027, Handler051);
        Add(schema.Field168, Handler370);
        Add(schema.Field174, Handler386);
        Add(schema.Field127, Handler178);
        Add(schema.Field071, Handler247);
        Add(schema.Field191, Handler149);
        Add(schema.Field112, Handler330);
        Add(schema.Field075, Handler216);
        Add(schema.Field199, Handler136);
        Add(schema.Field203, Handler200);
        Add(schema.Field040, Handler226);
        Add(schema.Field164, Handler292);
        Add(schema.Field104, Handler075);
        Add(schema.Field048, Handler049);
        Add(schema.Field212, Handler317);
        Add(schema.Field134, Handler106);
        Add(schema.Field215, Handler155);
        Add(schema.Field177, Handler142);
        Add(schema.Field196, Handler079);
        Add(schema.Field090, Handler281);
        Add(schema.Field175, Handler397);
        Add(schema.Field024, Handler265);
        Add(schema.Field201, Handler192);
        Add(schema.Field087, Handler356);
        Add(schema.Field092, Handler218);
        Add(schema.Field019, Handler319);
        Add(schema.Field113, Handler243);
        Add(schema.Field192, Handler346);
        Add(schema.Field120, Handler133);
        // Each line is independent of its neighbours. Removing one drops that key from the table,
        // so a later lookup for it finds no entry instead of reaching a different handler.
        Add(schema.Field208, Handler188);
        Add(schema.Field039, Handler113);
        Add(schema.Field204, Handler314);
        Add(schema.Field059, Handler392);
        Add(schema.Field035, Handler266);
        Add(schema.Field068, Handler337);
        Add(schema.Field041, Handler245);
        Add(schema.Field126, Handler275);
        Add(schema.Field190, Handler307);
        Add(schema.Field057, Handler170);
        Add(schema.Field211, Handler277);
        Add(schema.Field161, Handler116);
        Add(schema.Field123, Handler105);
        Add(schema.Field078, Handler169);
        Add(schema.Field037, Handler206);
        Add(schema.Field060, Handler271);
        Add(schema.Field153, Handler058);
        Add(schema.Field077, Handler150);
        Add(schema.Field065, Handler316);
        Add(schema.Field032, Handler214);
        Add(schema.Field076, Handler378);
        Add(schema.Field103, Handler233);
        Add(schema.Field011, Handler072);
        Add(schema.Field200, Handler210);
        Add(schema.Field193, Handler078);
        Add(schema.Field150, Handler315);
        Add(schema.Field073, Handler402);
        Add(schema.Field128, Handler225);
        Add(schema.Field179, Handler205);
        Add(schema.Field074, Handler227);
        Add(schema.Field015, Handler088);
        Add(schema.Field165, Handler111);
        Add(schema.Field045, Handler095);
        Add(schema.Field102, Handler298);
        Add(schema.Field206, Handler212);
        Add(schema.Field099, Handler364);
        Add(schema.Field047, Handler299);
        Add(schema.Field002, Handler256);
        Add(schema.Field167, Handler196);
        Add(schema.Field184, Handler129);
        Add(schema.Field166, Handler065);
        Add(schema.Field136, Handler310);
        Add(schema.Field147, Handler263);
        Add(schema.Field026, Handler077);
        Add(schema.Field170, Handler073);
        Add(schema.Field023, Handler063);
        Add(schema.Field149, Handler351);
        Add(schema.Field097, Handler160);
        Add(schema.Field210, Handler235);
        Add(schema.Field067, Handler092);
        Add(schema.Field044, Handler401);
        Add(schema.Field145, Handler374);
        Add(schema.Field061, Handler358);
        Add(schema.Field095, Handler050);
        Add(schema.Field049, Handler255);
        Add(schema.Field030, Handler238);
        Add(schema.Field043, Handler325);
        Add(schema.Field144, Handler393);
        Add(schema.Field132, Handler323);
        Add(schema.Field181, Handler395);
        Add(schema.Field195, Handler290);
        Add(schema.Field159, Handler355);
        Add(schema.Field098, Handler107);
        Add(schema.Field036, Handler258);
        Add(schema.Field109, Handler340);
        Add(schema.Field156, Handler130);
        Add(schema.Field088, Handler332);
        Add(schema.Field140, Handler321);
        Add(schema.Field118, Handler312);
        Add(schema.Field020, Handler273);
        Add(schema.Field064, Handler122);
        Add(schema.Field129, Handler362);
        Add(schema.Field050, Handler185);
        Add(schema.Field108, Handler154);
        Add(schema.Field213, Handler162);
        Add(schema.Field152, Handler280);
        Add(schema.Field069, Handler140);
        Add(schema.Field131, Handler239);
        Add(schema.Field186, Handler204);
        Add(schema.Field013, Handler193);
        Add(schema.Field115, Handler120);
        Add(schema.Field133, Handler099);
        Add(schema.Field056, Handler176);
        Add(schema.Field178, Handler180);
        Add(schema.Field085, Handler157);
        Add(schema.Field114, Handler094);
        Add(schema.Field110, Handler061);
        Add(schema.Field091, Handler083);
        Add(schema.Field158, Handler219);
        Add(schema.Field070, Handler076);
        Add(schema.Field096, Handler241);
        Add(schema.Field080, Handler134);
        Add(schema.Field182, Handler279);
        Add(schema.Field173, Handler057);
        Add(schema.Field033, Handler181);
        Add(schema.Field130, Handler336);
        Add(schema.Field138, Handler198);
        Add(schema.Field124, Handler249);
        Add(schema.Field146, Handler291);
        Add(schema.Field207, Handler345);
        Add(schema.Field202, Handler287);
        Add(schema.Field086, Handler390);
        // This is the last pair, and it is registered the same way as every line above. A new pair
        // can go anywhere in the list, as long as its field's key is not already in use.
        Add(schema.Field009, Handler331);

        // The table is returned only after every Add has succeeded. If any insertion throws, the
        // partly filled dictionary is never handed back, so callers never see an incomplete table.
        return table;
    }
}
