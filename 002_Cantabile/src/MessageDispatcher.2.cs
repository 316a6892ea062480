/*
 * Builds the lookup table that maps an integer key to a bound handler, one entry per message
 * definition. The key for each entry is produced by calling drh() on a member of the
 * MessageDefinitions object passed in. The value pairs that same member with a HandlerDelegate
 * wrapping a static method of this class. The method fills one new dictionary per call and returns
 * it, keeping no state of its own. Because every insert uses Dictionary.Add, two members that
 * produce the same drh() key stop the build with an ArgumentException.
 */
using System.Collections.Generic;

internal sealed partial class MessageDispatcher {
    /// <summary>
    /// Inserts exactly 205 entries: 30 through the local variable and 175 inline. No step reads the
    /// map before it is returned, so the order of the Add calls has no effect on lookups. The one
    /// exception is a duplicate key, where the second Add throws. Any exception thrown here leaves
    /// the half-filled dictionary unreachable, because it is only a local until the return
    /// statement, so the caller never gets a partial map.
    /// </summary>
    private static Dictionary<int, BoundHandler> BuildHandlerMap(MessageDefinitions definitions) {
        // The initial capacity of 256 is larger than the 205 entries added below. The table
        // therefore never has to grow while it is being filled, which leaves 51 slots of headroom.
        // If more entries are added later and the count goes past 256, Dictionary grows on its
        // own. That costs a resize and rehash but does not change any results.
        var handlers = new Dictionary<int, BoundHandler>(256);
        var messageType = definitions.edl;
        // Each registration follows the same rule: key = member.drh(), value =
        // BoundHandler(member, delegate). A caller that looks up a key gets back both the
        // definition and the method that handles it. Because the method group is wrapped with an
        // explicit new HandlerDelegate(...), the compiler checks that its signature matches
        // HandlerDelegate. The enclosing method is static, so the method must be static too.
        handlers.Add(messageType.drh(), new BoundHandler(definitions.edl, new HandlerDelegate(ahnj)));
        messageType = definitions.ede;
        // Dictionary.Add, unlike the indexer, does not overwrite. If ede.drh() returned the same
        // value as edl.drh() on the line before, this call would throw ArgumentException rather
        // than silently replace the handler for edl. A key clash is therefore reported when the
        // map is built, not when a message is later looked up.
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ede, new HandlerDelegate(ahkq)));
        messageType = definitions.ehh;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ehh, new HandlerDelegate(ahgz)));
        messageType = definitions.eim;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eim, new HandlerDelegate(ahrh)));
        messageType = definitions.ehk;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ehk, new HandlerDelegate(ahse)));
        messageType = definitions.egq;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.egq, new HandlerDelegate(ahon)));
        messageType = definitions.edr;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.edr, new HandlerDelegate(ahsb)));
        messageType = definitions.ehj;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ehj, new HandlerDelegate(ahjb)));
        messageType = definitions.eew;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eew, new HandlerDelegate(ahoc)));
        messageType = definitions.edq;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.edq, new HandlerDelegate(ahhb)));
        messageType = definitions.eaz;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eaz, new HandlerDelegate(ahte)));
        messageType = definitions.edt;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.edt, new HandlerDelegate(ahrq)));
        messageType = definitions.efn;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.efn, new HandlerDelegate(ahjn)));
        messageType = definitions.eey;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eey, new HandlerDelegate(ahkc)));
        messageType = definitions.eec;
        // After this line the map holds 15 entries, half of the 30 registered through the
        // messageType local.
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eec, new HandlerDelegate(ahny)));
        messageType = definitions.eci;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eci, new HandlerDelegate(ahkh)));
        messageType = definitions.ehn;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ehn, new HandlerDelegate(ahhi)));
        messageType = definitions.ech;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ech, new HandlerDelegate(ahsy)));
        messageType = definitions.edu;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.edu, new HandlerDelegate(ahqq)));
        messageType = definitions.edy;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.edy, new HandlerDelegate(ahkb)));
        messageType = definitions.efq;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.efq, new HandlerDelegate(ahni)));
        messageType = definitions.egr;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.egr, new HandlerDelegate(ahli)));
        messageType = definitions.eap;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eap, new HandlerDelegate(ahso)));
        messageType = definitions.ecn;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ecn, new HandlerDelegate(ahoi)));
        messageType = definitions.eij;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eij, new HandlerDelegate(ahrc)));
        messageType = definitions.eeb;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eeb, new HandlerDelegate(ahsi)));
        messageType = definitions.eaw;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.eaw, new HandlerDelegate(ahjd)));
        messageType = definitions.efy;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.efy, new HandlerDelegate(ahlq)));
        messageType = definitions.ein;
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ein, new HandlerDelegate(ahoh)));
        messageType = definitions.ega;
        // This is the last of the 30 registrations that go through messageType, so the map holds
        // 30 entries here. Anything added to this group has to keep the two-line pattern: assign
        // first, then Add using drh() of the variable.
        handlers.Add(messageType.drh(), new BoundHandler(definitions.ega, new HandlerDelegate(ahoe)));
        // From here to the end each registration is a single statement that calls drh() directly
        // on the member. It produces the same kind of entry as the block above. Entry count after
        // this line: 31.
        handlers.Add(definitions.ecb.drh(), new BoundHandler(definitions.ecb, new HandlerDelegate(ahrs)));
        handlers.Add(definitions.ege.drh(), new BoundHandler(definitions.ege, new HandlerDelegate(ahmr)));
        handlers.Add(definitions.ehx.drh(), new BoundHandler(definitions.ehx, new HandlerDelegate(ahna)));
        handlers.Add(definitions.ehw.drh(), new BoundHandler(definitions.ehw, new HandlerDelegate(ahqi)));
        handlers.Add(definitions.egu.drh(), new BoundHandler(definitions.egu, new HandlerDelegate(ahib)));
        handlers.Add(definitions.ehg.drh(), new BoundHandler(definitions.ehg, new HandlerDelegate(ahmy)));
        handlers.Add(definitions.ebd.drh(), new BoundHandler(definitions.ebd, new HandlerDelegate(ahiy)));
        handlers.Add(definitions.eam.drh(), new BoundHandler(definitions.eam, new HandlerDelegate(ahhy)));
        handlers.Add(definitions.eha.drh(), new BoundHandler(definitions.eha, new HandlerDelegate(ahin)));
        handlers.Add(definitions.eht.drh(), new BoundHandler(definitions.eht, new HandlerDelegate(ahhq)));
        handlers.Add(definitions.eax.drh(), new BoundHandler(definitions.eax, new HandlerDelegate(ahnv)));
        handlers.Add(definitions.edc.drh(), new BoundHandler(definitions.edc, new HandlerDelegate(ahgt)));
        handlers.Add(definitions.eei.drh(), new BoundHandler(definitions.eei, new HandlerDelegate(ahmj)));
        handlers.Add(definitions.ebi.drh(), new BoundHandler(definitions.ebi, new HandlerDelegate(ahgw)));
        handlers.Add(definitions.edf.drh(), new BoundHandler(definitions.edf, new HandlerDelegate(ahme)));
        handlers.Add(definitions.edv.drh(), new BoundHandler(definitions.edv, new HandlerDelegate(ahtw)));
        handlers.Add(definitions.edo.drh(), new BoundHandler(definitions.edo, new HandlerDelegate(ahro)));
        handlers.Add(definitions.eir.drh(), new BoundHandler(definitions.eir, new HandlerDelegate(ahpg)));
        handlers.Add(definitions.eba.drh(), new BoundHandler(definitions.eba, new HandlerDelegate(ahsh)));
        handlers.Add(definitions.ebe.drh(), new BoundHandler(definitions.ebe, new HandlerDelegate(ahiq)));
        handlers.Add(definitions.eef.drh(), new BoundHandler(definitions.eef, new HandlerDelegate(ahkn)));
        handlers.Add(definitions.eho.drh(), new BoundHandler(definitions.eho, new HandlerDelegate(ahug)));
        handlers.Add(definitions.egw.drh(), new BoundHandler(definitions.egw, new HandlerDelegate(ahll)));
        handlers.Add(definitions.ebk.drh(), new BoundHandler(definitions.ebk, new HandlerDelegate(ahle)));
        handlers.Add(definitions.ecq.drh(), new BoundHandler(definitions.ecq, new HandlerDelegate(ahkf)));
        handlers.Add(definitions.ecu.drh(), new BoundHandler(definitions.ecu, new HandlerDelegate(ahtb)));
        handlers.Add(definitions.efj.drh(), new BoundHandler(definitions.efj, new HandlerDelegate(ahsj)));
        handlers.Add(definitions.edb.drh(), new BoundHandler(definitions.edb, new HandlerDelegate(ahop)));
        handlers.Add(definitions.edn.drh(), new BoundHandler(definitions.edn, new HandlerDelegate(ahhz)));
        handlers.Add(definitions.ebs.drh(), new BoundHandler(definitions.ebs, new HandlerDelegate(ahqf)));
        handlers.Add(definitions.eck.drh(), new BoundHandler(definitions.eck, new HandlerDelegate(ahrz)));
        handlers.Add(definitions.ecl.drh(), new BoundHandler(definitions.ecl, new HandlerDelegate(ahmv)));
        handlers.Add(definitions.efh.drh(), new BoundHandler(definitions.efh, new HandlerDelegate(ahlf)));
        // Running count after this line: 30 + 34 = 64 entries. The entries are not in any sorted
        // order by field name or handler name, and they do not need to be, because lookups go by
        // the integer key alone.
        handlers.Add(definitions.eea.drh(), new BoundHandler(definitions.eea, new HandlerDelegate(ahmi)));
        handlers.Add(definitions.ece.drh(), new BoundHandler(definitions.ece, new HandlerDelegate(ahsk)));
        handlers.Add(definitions.efo.drh(), new BoundHandler(definitions.efo, new HandlerDelegate(ahrn)));
        handlers.Add(definitions.ehd.drh(), new BoundHandler(definitions.ehd, new HandlerDelegate(ahif)));
        handlers.Add(definitions.eig.drh(), new BoundHandler(definitions.eig, new HandlerDelegate(ahlc)));
        handlers.Add(definitions.efr.drh(), new BoundHandler(definitions.efr, new HandlerDelegate(ahjj)));
        handlers.Add(definitions.ehi.drh(), new BoundHandler(definitions.ehi, new HandlerDelegate(ahjz)));
        handlers.Add(definitions.eeq.drh(), new BoundHandler(definitions.eeq, new HandlerDelegate(ahih)));
        handlers.Add(definitions.efc.drh(), new BoundHandler(definitions.efc, new HandlerDelegate(ahql)));
        handlers.Add(definitions.ebp.drh(), new BoundHandler(definitions.ebp, new HandlerDelegate(ahjq)));
        handlers.Add(definitions.ebr.drh(), new BoundHandler(definitions.ebr, new HandlerDelegate(ahpt)));
        handlers.Add(definitions.ecx.drh(), new BoundHandler(definitions.ecx, new HandlerDelegate(ahrb)));
        handlers.Add(definitions.edp.drh(), new BoundHandler(definitions.edp, new HandlerDelegate(ahpz)));
        handlers.Add(definitions.eet.drh(), new BoundHandler(definitions.eet, new HandlerDelegate(ahrv)));
        handlers.Add(definitions.eer.drh(), new BoundHandler(definitions.eer, new HandlerDelegate(ahtc)));
        handlers.Add(definitions.efd.drh(), new BoundHandler(definitions.efd, new HandlerDelegate(ahhn)));
        handlers.Add(definitions.ehe.drh(), new BoundHandler(definitions.ehe, new HandlerDelegate(ahqs)));
        handlers.Add(definitions.eie.drh(), new BoundHandler(definitions.eie, new HandlerDelegate(ahkd)));
        handlers.Add(definitions.eil.drh(), new BoundHandler(definitions.eil, new HandlerDelegate(ahnr)));
        handlers.Add(definitions.edg.drh(), new BoundHandler(definitions.edg, new HandlerDelegate(ahns)));
        handlers.Add(definitions.edj.drh(), new BoundHandler(definitions.edj, new HandlerDelegate(ahrl)));
        handlers.Add(definitions.ebo.drh(), new BoundHandler(definitions.ebo, new HandlerDelegate(ahjy)));
        handlers.Add(definitions.ecy.drh(), new BoundHandler(definitions.ecy, new HandlerDelegate(ahpj)));
        handlers.Add(definitions.egz.drh(), new BoundHandler(definitions.egz, new HandlerDelegate(ahgo)));
        handlers.Add(definitions.eee.drh(), new BoundHandler(definitions.eee, new HandlerDelegate(ahua)));
        // Running count after this line: 30 + 59 = 89 entries, still well under the initial
        // capacity of 256.
        handlers.Add(definitions.eev.drh(), new BoundHandler(definitions.eev, new HandlerDelegate(ahnl)));
        handlers.Add(definitions.egx.drh(), new BoundHandler(definitions.egx, new HandlerDelegate(ahub)));
        handlers.Add(definitions.ehp.drh(), new BoundHandler(definitions.ehp, new HandlerDelegate(ahtg)));
        handlers.Add(definitions.eii.drh(), new BoundHandler(definitions.eii, new HandlerDelegate(ahtz)));
        handlers.Add(definitions.egg.drh(), new BoundHandler(definitions.egg, new HandlerDelegate(ahtf)));
        handlers.Add(definitions.ego.drh(), new BoundHandler(definitions.ego, new HandlerDelegate(ahsd)));
        handlers.Add(definitions.eih.drh(), new BoundHandler(definitions.eih, new HandlerDelegate(ahst)));
        handlers.Add(definitions.ehs.drh(), new BoundHandler(definitions.ehs, new HandlerDelegate(ahsp)));
        handlers.Add(definitions.eia.drh(), new BoundHandler(definitions.eia, new HandlerDelegate(ahiw)));
        handlers.Add(definitions.ebl.drh(), new BoundHandler(definitions.ebl, new HandlerDelegate(ahri)));
        handlers.Add(definitions.ebw.drh(), new BoundHandler(definitions.ebw, new HandlerDelegate(ahma)));
        handlers.Add(definitions.ean.drh(), new BoundHandler(definitions.ean, new HandlerDelegate(ahpc)));
        handlers.Add(definitions.ecc.drh(), new BoundHandler(definitions.ecc, new HandlerDelegate(ahlb)));
        handlers.Add(definitions.ecv.drh(), new BoundHandler(definitions.ecv, new HandlerDelegate(ahld)));
        handlers.Add(definitions.eav.drh(), new BoundHandler(definitions.eav, new HandlerDelegate(ahmc)));
        handlers.Add(definitions.ebv.drh(), new BoundHandler(definitions.ebv, new HandlerDelegate(ahrf)));
        handlers.Add(definitions.ecj.drh(), new BoundHandler(definitions.ecj, new HandlerDelegate(ahta)));
        handlers.Add(definitions.eio.drh(), new BoundHandler(definitions.eio, new HandlerDelegate(ahsn)));
        handlers.Add(definitions.eel.drh(), new BoundHandler(definitions.eel, new HandlerDelegate(ahks)));
        handlers.Add(definitions.een.drh(), new BoundHandler(definitions.een, new HandlerDelegate(ahlj)));
        handlers.Add(definitions.edx.drh(), new BoundHandler(definitions.edx, new HandlerDelegate(ahok)));
        handlers.Add(definitions.egp.drh(), new BoundHandler(definitions.egp, new HandlerDelegate(ahom)));
        handlers.Add(definitions.egy.drh(), new BoundHandler(definitions.egy, new HandlerDelegate(ahuc)));
        handlers.Add(definitions.edh.drh(), new BoundHandler(definitions.edh, new HandlerDelegate(ahmz)));
        handlers.Add(definitions.eeu.drh(), new BoundHandler(definitions.eeu, new HandlerDelegate(ahoj)));
        // Running count after this line: 30 + 84 = 114 entries. To add a new message type, append
        // a line in this same form with a definition whose drh() value is not already in the map.
        // Otherwise the new Add throws and no map is produced at all.
        handlers.Add(definitions.efw.drh(), new BoundHandler(definitions.efw, new HandlerDelegate(ahjk)));
        handlers.Add(definitions.eby.drh(), new BoundHandler(definitions.eby, new HandlerDelegate(ahjl)));
        handlers.Add(definitions.eau.drh(), new BoundHandler(definitions.eau, new HandlerDelegate(ahqz)));
        handlers.Add(definitions.eip.drh(), new BoundHandler(definitions.eip, new HandlerDelegate(ahgy)));
        handlers.Add(definitions.edd.drh(), new BoundHandler(definitions.edd, new HandlerDelegate(ahne)));
        handlers.Add(definitions.ecs.drh(), new BoundHandler(definitions.ecs, new HandlerDelegate(ahnm)));
        handlers.Add(definitions.ebx.drh(), new BoundHandler(definitions.ebx, new HandlerDelegate(ahod)));
        handlers.Add(definitions.efu.drh(), new BoundHandler(definitions.efu, new HandlerDelegate(ahsc)));
        handlers.Add(definitions.egv.drh(), new BoundHandler(definitions.egv, new HandlerDelegate(ahiu)));
        handlers.Add(definitions.ecm.drh(), new BoundHandler(definitions.ecm, new HandlerDelegate(ahka)));
        handlers.Add(definitions.eas.drh(), new BoundHandler(definitions.eas, new HandlerDelegate(ahol)));
        handlers.Add(definitions.ehm.drh(), new BoundHandler(definitions.ehm, new HandlerDelegate(ahpi)));
        handlers.Add(definitions.eif.drh(), new BoundHandler(definitions.eif, new HandlerDelegate(ahko)));
        handlers.Add(definitions.ehr.drh(), new BoundHandler(definitions.ehr, new HandlerDelegate(ahhu)));
        handlers.Add(definitions.ebf.drh(), new BoundHandler(definitions.ebf, new HandlerDelegate(ahhw)));
        handlers.Add(definitions.ecw.drh(), new BoundHandler(definitions.ecw, new HandlerDelegate(ahox)));
        handlers.Add(definitions.efg.drh(), new BoundHandler(definitions.efg, new HandlerDelegate(ahrj)));
        handlers.Add(definitions.edi.drh(), new BoundHandler(definitions.edi, new HandlerDelegate(ahlw)));
        handlers.Add(definitions.eds.drh(), new BoundHandler(definitions.eds, new HandlerDelegate(ahms)));
        handlers.Add(definitions.eay.drh(), new BoundHandler(definitions.eay, new HandlerDelegate(ahjo)));
        handlers.Add(definitions.eak.drh(), new BoundHandler(definitions.eak, new HandlerDelegate(ahmf)));
        handlers.Add(definitions.ebm.drh(), new BoundHandler(definitions.ebm, new HandlerDelegate(ahil)));
        handlers.Add(definitions.ecg.drh(), new BoundHandler(definitions.ecg, new HandlerDelegate(ahsq)));
        handlers.Add(definitions.egc.drh(), new BoundHandler(definitions.egc, new HandlerDelegate(ahnw)));
        handlers.Add(definitions.ebq.drh(), new BoundHandler(definitions.ebq, new HandlerDelegate(ahrg)));
        // Running count after this line: 30 + 109 = 139 entries.
        handlers.Add(definitions.edw.drh(), new BoundHandler(definitions.edw, new HandlerDelegate(ahhx)));
        handlers.Add(definitions.eem.drh(), new BoundHandler(definitions.eem, new HandlerDelegate(ahjw)));
        handlers.Add(definitions.eft.drh(), new BoundHandler(definitions.eft, new HandlerDelegate(ahqh)));
        handlers.Add(definitions.efv.drh(), new BoundHandler(definitions.efv, new HandlerDelegate(ahoy)));
        handlers.Add(definitions.ecz.drh(), new BoundHandler(definitions.ecz, new HandlerDelegate(ahkr)));
        handlers.Add(definitions.egi.drh(), new BoundHandler(definitions.egi, new HandlerDelegate(ahtj)));
        handlers.Add(definitions.eao.drh(), new BoundHandler(definitions.eao, new HandlerDelegate(ahtq)));
        handlers.Add(definitions.ebc.drh(), new BoundHandler(definitions.ebc, new HandlerDelegate(ahnf)));
        handlers.Add(definitions.ear.drh(), new BoundHandler(definitions.ear, new HandlerDelegate(ahgx)));
        handlers.Add(definitions.eda.drh(), new BoundHandler(definitions.eda, new HandlerDelegate(ahkj)));
        handlers.Add(definitions.egm.drh(), new BoundHandler(definitions.egm, new HandlerDelegate(ahru)));
        handlers.Add(definitions.ehc.drh(), new BoundHandler(definitions.ehc, new HandlerDelegate(ahpf)));
        handlers.Add(definitions.ecr.drh(), new BoundHandler(definitions.ecr, new HandlerDelegate(ahju)));
        handlers.Add(definitions.eep.drh(), new BoundHandler(definitions.eep, new HandlerDelegate(ahlh)));
        handlers.Add(definitions.egf.drh(), new BoundHandler(definitions.egf, new HandlerDelegate(ahsv)));
        handlers.Add(definitions.ehu.drh(), new BoundHandler(definitions.ehu, new HandlerDelegate(ahpm)));
        handlers.Add(definitions.edm.drh(), new BoundHandler(definitions.edm, new HandlerDelegate(ahsm)));
        handlers.Add(definitions.eat.drh(), new BoundHandler(definitions.eat, new HandlerDelegate(ahrk)));
        handlers.Add(definitions.egn.drh(), new BoundHandler(definitions.egn, new HandlerDelegate(ahku)));
        handlers.Add(definitions.eib.drh(), new BoundHandler(definitions.eib, new HandlerDelegate(ahow)));
        handlers.Add(definitions.ecf.drh(), new BoundHandler(definitions.ecf, new HandlerDelegate(ahkm)));
        handlers.Add(definitions.efi.drh(), new BoundHandler(definitions.efi, new HandlerDelegate(ahsu)));
        handlers.Add(definitions.ehl.drh(), new BoundHandler(definitions.ehl, new HandlerDelegate(ahmd)));
        handlers.Add(definitions.eff.drh(), new BoundHandler(definitions.eff, new HandlerDelegate(ahhh)));
        handlers.Add(definitions.eiq.drh(), new BoundHandler(definitions.eiq, new HandlerDelegate(ahgn)));
        // Running count after this line: 30 + 134 = 164 entries, leaving 92 of the 256
        // preallocated slots unused so far.
        handlers.Add(definitions.efm.drh(), new BoundHandler(definitions.efm, new HandlerDelegate(ahmg)));
        handlers.Add(definitions.eaq.drh(), new BoundHandler(definitions.eaq, new HandlerDelegate(ahpv)));
        handlers.Add(definitions.ebh.drh(), new BoundHandler(definitions.ebh, new HandlerDelegate(ahlo)));
        handlers.Add(definitions.ebj.drh(), new BoundHandler(definitions.ebj, new HandlerDelegate(ahhc)));
        handlers.Add(definitions.eej.drh(), new BoundHandler(definitions.eej, new HandlerDelegate(ahpk)));
        handlers.Add(definitions.eal.drh(), new BoundHandler(definitions.eal, new HandlerDelegate(ahgu)));
        handlers.Add(definitions.efs.drh(), new BoundHandler(definitions.efs, new HandlerDelegate(ahgq)));
        handlers.Add(definitions.egd.drh(), new BoundHandler(definitions.egd, new HandlerDelegate(ahix)));
        handlers.Add(definitions.ehy.drh(), new BoundHandler(definitions.ehy, new HandlerDelegate(ahly)));
        handlers.Add(definitions.efb.drh(), new BoundHandler(definitions.efb, new HandlerDelegate(ahnz)));
        handlers.Add(definitions.efl.drh(), new BoundHandler(definitions.efl, new HandlerDelegate(ahit)));
        handlers.Add(definitions.eed.drh(), new BoundHandler(definitions.eed, new HandlerDelegate(ahlt)));
        handlers.Add(definitions.eca.drh(), new BoundHandler(definitions.eca, new HandlerDelegate(ahlr)));
        handlers.Add(definitions.ehf.drh(), new BoundHandler(definitions.ehf, new HandlerDelegate(ahja)));
        handlers.Add(definitions.edz.drh(), new BoundHandler(definitions.edz, new HandlerDelegate(ahpu)));
        handlers.Add(definitions.ect.drh(), new BoundHandler(definitions.ect, new HandlerDelegate(ahgm)));
        handlers.Add(definitions.eco.drh(), new BoundHandler(definitions.eco, new HandlerDelegate(ahtt)));
        handlers.Add(definitions.ecp.drh(), new BoundHandler(definitions.ecp, new HandlerDelegate(ahno)));
        handlers.Add(definitions.eid.drh(), new BoundHandler(definitions.eid, new HandlerDelegate(ahjp)));
        handlers.Add(definitions.eic.drh(), new BoundHandler(definitions.eic, new HandlerDelegate(ahhs)));
        handlers.Add(definitions.efz.drh(), new BoundHandler(definitions.efz, new HandlerDelegate(ahos)));
        handlers.Add(definitions.egs.drh(), new BoundHandler(definitions.egs, new HandlerDelegate(ahik)));
        handlers.Add(definitions.eek.drh(), new BoundHandler(definitions.eek, new HandlerDelegate(ahoo)));
        handlers.Add(definitions.ehb.drh(), new BoundHandler(definitions.ehb, new HandlerDelegate(ahla)));
        handlers.Add(definitions.eeg.drh(), new BoundHandler(definitions.eeg, new HandlerDelegate(ahsr)));
        // Running count after this line: 30 + 159 = 189 entries.
        handlers.Add(definitions.egl.drh(), new BoundHandler(definitions.egl, new HandlerDelegate(ahrt)));
        handlers.Add(definitions.edk.drh(), new BoundHandler(definitions.edk, new HandlerDelegate(ahjv)));
        handlers.Add(definitions.egj.drh(), new BoundHandler(definitions.egj, new HandlerDelegate(ahqn)));
        handlers.Add(definitions.ebb.drh(), new BoundHandler(definitions.ebb, new HandlerDelegate(ahii)));
        handlers.Add(definitions.ehq.drh(), new BoundHandler(definitions.ehq, new HandlerDelegate(ahkp)));
        handlers.Add(definitions.egk.drh(), new BoundHandler(definitions.egk, new HandlerDelegate(ahpn)));
        handlers.Add(definitions.ebg.drh(), new BoundHandler(definitions.ebg, new HandlerDelegate(ahlz)));
        handlers.Add(definitions.eex.drh(), new BoundHandler(definitions.eex, new HandlerDelegate(ahgs)));
        handlers.Add(definitions.egh.drh(), new BoundHandler(definitions.egh, new HandlerDelegate(ahqu)));
        handlers.Add(definitions.ehz.drh(), new BoundHandler(definitions.ehz, new HandlerDelegate(ahss)));
        handlers.Add(definitions.eik.drh(), new BoundHandler(definitions.eik, new HandlerDelegate(ahph)));
        handlers.Add(definitions.ebz.drh(), new BoundHandler(definitions.ebz, new HandlerDelegate(ahqj)));
        handlers.Add(definitions.ebu.drh(), new BoundHandler(definitions.ebu, new HandlerDelegate(ahpp)));
        handlers.Add(definitions.ebn.drh(), new BoundHandler(definitions.ebn, new HandlerDelegate(ahnp)));
        handlers.Add(definitions.eeh.drh(), new BoundHandler(definitions.eeh, new HandlerDelegate(ahlg)));
        handlers.Add(definitions.efx.drh(), new BoundHandler(definitions.efx, new HandlerDelegate(ahmp)));
        // This is the last registration and brings the total to 30 + 175 = 205 entries. Removing a
        // line takes only that key out of the map: the other 204 keep their handlers, and a lookup
        // for the removed key finds no entry.
        handlers.Add(definitions.ebt.drh(), new BoundHandler(definitions.ebt, new HandlerDelegate(ahtk)));
        // Returns the freshly built dictionary. Each call to BuildHandlerMap allocates and fills a
        // new one, so two calls give two independent maps with the same 205 key-to-handler pairs
        // for the same definitions object.
        return handlers;
    }
}
