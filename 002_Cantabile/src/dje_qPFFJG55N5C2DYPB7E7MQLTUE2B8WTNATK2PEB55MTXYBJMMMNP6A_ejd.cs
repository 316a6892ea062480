/*
 * Builds a table that maps integer keys to dis entries, where each entry pairs one member of a cj
 * instance with a delegate bound to a static method of this class. ajhs reads a member of source,
 * gets its int key from epx(), and adds a new dis wrapping that member and a delegate. The
 * delegates are cached in fields of diq and created only when a field is still null. Later builds
 * therefore reuse the same delegate instances, while every call returns a fresh dictionary holding
 * fresh dis objects. All keys must differ, because Dictionary.Add throws ArgumentException on a
 * repeat and the whole build then fails with no map returned.
 */
using System.Collections.Generic;

internal sealed partial class dje_qPFFJG55N5C2DYPB7E7MQLTUE2B8WTNATK2PEB55MTXYBJMMMNP6A_ejd
{
    /// <summary>
    /// Returns a new map on every call and keeps no reference to it, so the caller owns the result.
    /// source must be non-null, and so must every member read from it, because the code
    /// dereferences each one for epx() with no null check; a null anywhere throws
    /// NullReferenceException at that row. Within a row, C# evaluates arguments left to right: the
    /// key from epx() comes first, then the dis constructor arguments, including the ??=
    /// assignment, and Add runs last.
    /// </summary>
    private static Dictionary<int, dis> ajhs(cj source)
    {
        // The 256 starting capacity covers the 205 rows that follow, so the dictionary never has
        // to grow and rehash while it is being filled.
        var map = new Dictionary<int, dis>(256);

        // The ??= operator creates a delegate only while diq.ajwe is null. On the first call it
        // builds new dil(ajgy), stores it in ajwe, and hands that same instance to the dis. On a
        // later call ajwe is already set, so that existing delegate is reused and nothing new is
        // allocated. If other code has put a different non-null delegate into ajwe, that delegate
        // goes into the entry instead of one bound to ajgy.
        map.Add(source.ecw.epx(), new dis(source.ecw, diq.ajwe ??= new dil(ajgy)));
        // Lookups go by key, so row order has no effect on how the map is queried. Order only
        // decides which Add throws first if two keys collide, and which diq fields have already
        // been assigned by then.
        map.Add(source.ecr.epx(), new dis(source.ecr, diq.akbn ??= new dil(ajqh)));
        // Passing ajpt as a method group to new dil means dil is a delegate type whose signature
        // ajpt must match. The compiler checks this for every row, so a mismatched method fails
        // the build rather than failing at run time.
        map.Add(source.efg.epx(), new dis(source.efg, diq.ajza ??= new dil(ajpt)));
        map.Add(source.ejn.epx(), new dis(source.ejn, diq.akab ??= new dil(ajlz)));
        map.Add(source.eeh.epx(), new dis(source.eeh, diq.ajyb ??= new dil(ajlx)));
        map.Add(source.ecl.epx(), new dis(source.ecl, diq.akbx ??= new dil(ajrn)));
        map.Add(source.edc.epx(), new dis(source.edc, diq.ajva ??= new dil(ajki)));
        map.Add(source.ede.epx(), new dis(source.ede, diq.ajvo ??= new dil(ajhk)));
        map.Add(source.eeq.epx(), new dis(source.eeq, diq.ajwy ??= new dil(ajns)));
        map.Add(source.ekk.epx(), new dis(source.ekk, diq.ajzi ??= new dil(ajil)));
        map.Add(source.ehr.epx(), new dis(source.ehr, diq.ajwv ??= new dil(ajqw)));
        map.Add(source.egs.epx(), new dis(source.egs, diq.akch ??= new dil(ajnj)));
        map.Add(source.ect.epx(), new dis(source.ect, diq.akae ??= new dil(ajts)));
        map.Add(source.ejk.epx(), new dis(source.ejk, diq.ajzp ??= new dil(ajjh)));
        map.Add(source.efj.epx(), new dis(source.efj, diq.ajxf ??= new dil(ajqe)));
        map.Add(source.efa.epx(), new dis(source.efa, diq.ajye ??= new dil(ajld)));
        map.Add(source.egl.epx(), new dis(source.egl, diq.ajxr ??= new dil(ajio)));
        map.Add(source.eiw.epx(), new dis(source.eiw, diq.ajvn ??= new dil(ajgz)));
        map.Add(source.efx.epx(), new dis(source.efx, diq.akar ??= new dil(ajjj)));
        map.Add(source.efp.epx(), new dis(source.efp, diq.akaj ??= new dil(ajix)));
        // A key collision is caught only here at run time. For example, if source.efp.epx() and
        // source.eft.epx() both returned 7, the row for efp would insert key 7 and the row for eft
        // would throw ArgumentException, discarding the partly built map.
        map.Add(source.eft.epx(), new dis(source.eft, diq.ajyr ??= new dil(ajlf)));
        map.Add(source.eco.epx(), new dis(source.eco, diq.ajxc ??= new dil(ajhy)));
        map.Add(source.egx.epx(), new dis(source.egx, diq.akap ??= new dil(ajrz)));
        map.Add(source.egb.epx(), new dis(source.egb, diq.ajzh ??= new dil(ajkb)));
        map.Add(source.eej.epx(), new dis(source.eej, diq.ajuw ??= new dil(ajhd)));
        map.Add(source.edj.epx(), new dis(source.edj, diq.akbz ??= new dil(ajmz)));
        map.Add(source.eea.epx(), new dis(source.eea, diq.akbb ??= new dil(ajkr)));
        map.Add(source.eij.epx(), new dis(source.eij, diq.ajvm ??= new dil(ajlq)));
        map.Add(source.eew.epx(), new dis(source.eew, diq.ajwf ??= new dil(ajmx)));
        map.Add(source.efu.epx(), new dis(source.efu, diq.ajxl ??= new dil(ajps)));
        map.Add(source.efw.epx(), new dis(source.efw, diq.ajvb ??= new dil(ajst)));
        map.Add(source.ecv.epx(), new dis(source.ecv, diq.ajvx ??= new dil(ajoj)));
        map.Add(source.eje.epx(), new dis(source.eje, diq.ajzm ??= new dil(ajnc)));
        map.Add(source.eck.epx(), new dis(source.eck, diq.ajvj ??= new dil(ajqz)));
        map.Add(source.egz.epx(), new dis(source.egz, diq.ajyw ??= new dil(ajkv)));
        map.Add(source.ehe.epx(), new dis(source.ehe, diq.ajvi ??= new dil(ajsm)));
        map.Add(source.edb.epx(), new dis(source.edb, diq.ajyy ??= new dil(ajtd)));
        map.Add(source.edq.epx(), new dis(source.edq, diq.akak ??= new dil(ajqg)));
        map.Add(source.edo.epx(), new dis(source.edo, diq.ajxk ??= new dil(ajrq)));
        map.Add(source.eid.epx(), new dis(source.eid, diq.ajyg ??= new dil(ajid)));
        // Because the delegate field is assigned before Add runs, a row whose Add throws still
        // leaves its field filled, here diq.akbh. Any rows after it leave their fields null until
        // a later call gets that far.
        map.Add(source.ekn.epx(), new dis(source.ekn, diq.akbh ??= new dil(ajqf)));
        map.Add(source.eex.epx(), new dis(source.eex, diq.akac ??= new dil(ajht)));
        map.Add(source.eiu.epx(), new dis(source.eiu, diq.ajwn ??= new dil(ajrx)));
        map.Add(source.ego.epx(), new dis(source.ego, diq.akbp ??= new dil(ajiw)));
        map.Add(source.ecj.epx(), new dis(source.ecj, diq.ajwm ??= new dil(ajgg)));
        map.Add(source.eih.epx(), new dis(source.eih, diq.ajuv ??= new dil(ajkn)));
        map.Add(source.efz.epx(), new dis(source.efz, diq.ajyu ??= new dil(ajmg)));
        map.Add(source.ehw.epx(), new dis(source.ehw, diq.ajvk ??= new dil(ajrg)));
        map.Add(source.edd.epx(), new dis(source.edd, diq.akcl ??= new dil(ajmy)));
        map.Add(source.efe.epx(), new dis(source.efe, diq.ajxw ??= new dil(ajrt)));
        map.Add(source.eeu.epx(), new dis(source.eeu, diq.akbo ??= new dil(ajie)));
        map.Add(source.eda.epx(), new dis(source.eda, diq.ajvv ??= new dil(ajsq)));
        map.Add(source.egg.epx(), new dis(source.egg, diq.ajxe ??= new dil(ajjr)));
        map.Add(source.egv.epx(), new dis(source.egv, diq.ajxp ??= new dil(ajgx)));
        map.Add(source.edn.epx(), new dis(source.edn, diq.akbv ??= new dil(ajsd)));
        map.Add(source.eei.epx(), new dis(source.eei, diq.akaa ??= new dil(ajgk)));
        map.Add(source.edw.epx(), new dis(source.edw, diq.ajys ??= new dil(ajrr)));
        map.Add(source.ehi.epx(), new dis(source.ehi, diq.ajxy ??= new dil(ajkq)));
        map.Add(source.ehm.epx(), new dis(source.ehm, diq.ajyh ??= new dil(ajgm)));
        map.Add(source.efh.epx(), new dis(source.efh, diq.akav ??= new dil(ajoa)));
        map.Add(source.ehp.epx(), new dis(source.ehp, diq.ajuy ??= new dil(ajmq)));
        map.Add(source.ehl.epx(), new dis(source.ehl, diq.akbs ??= new dil(ajna)));
        map.Add(source.efv.epx(), new dis(source.efv, diq.akck ??= new dil(ajjp)));
        map.Add(source.ehn.epx(), new dis(source.ehn, diq.ajzg ??= new dil(ajjb)));
        map.Add(source.eix.epx(), new dis(source.eix, diq.akbm ??= new dil(ajti)));
        map.Add(source.ejc.epx(), new dis(source.ejc, diq.ajwh ??= new dil(ajnv)));
        map.Add(source.eep.epx(), new dis(source.eep, diq.akcq ??= new dil(ajlj)));
        map.Add(source.ehz.epx(), new dis(source.ehz, diq.ajxd ??= new dil(ajlg)));
        map.Add(source.ekm.epx(), new dis(source.ekm, diq.ajzr ??= new dil(ajiz)));
        map.Add(source.eic.epx(), new dis(source.eic, diq.ajxu ??= new dil(ajkf)));
        map.Add(source.ekg.epx(), new dis(source.ekg, diq.ajyc ??= new dil(ajim)));
        map.Add(source.edv.epx(), new dis(source.edv, diq.ajxb ??= new dil(ajtv)));
        map.Add(source.efo.epx(), new dis(source.efo, diq.ajxs ??= new dil(ajiu)));
        map.Add(source.ehy.epx(), new dis(source.ehy, diq.akcd ??= new dil(ajnp)));
        map.Add(source.eel.epx(), new dis(source.eel, diq.akbf ??= new dil(ajsp)));
        map.Add(source.egw.epx(), new dis(source.egw, diq.akao ??= new dil(ajiq)));
        map.Add(source.ejw.epx(), new dis(source.ejw, diq.ajzq ??= new dil(ajif)));
        map.Add(source.eik.epx(), new dis(source.eik, diq.ajyi ??= new dil(ajtq)));
        map.Add(source.eiq.epx(), new dis(source.eiq, diq.ajzt ??= new dil(ajtt)));
        map.Add(source.ehk.epx(), new dis(source.ehk, diq.akaz ??= new dil(ajln)));
        map.Add(source.egt.epx(), new dis(source.egt, diq.ajxh ??= new dil(ajip)));
        map.Add(source.edt.epx(), new dis(source.edt, diq.ajym ??= new dil(ajpa)));
        map.Add(source.ecx.epx(), new dis(source.ecx, diq.ajvg ??= new dil(ajoh)));
        map.Add(source.egk.epx(), new dis(source.egk, diq.ajxz ??= new dil(ajpo)));
        map.Add(source.eie.epx(), new dis(source.eie, diq.ajzn ??= new dil(ajom)));
        map.Add(source.ejs.epx(), new dis(source.ejs, diq.ajyp ??= new dil(ajrl)));
        map.Add(source.eii.epx(), new dis(source.eii, diq.ajxn ??= new dil(ajsy)));
        map.Add(source.ecs.epx(), new dis(source.ecs, diq.akbi ??= new dil(ajkc)));
        map.Add(source.eeo.epx(), new dis(source.eeo, diq.akbw ??= new dil(ajlb)));
        map.Add(source.egd.epx(), new dis(source.egd, diq.ajxq ??= new dil(ajpq)));
        // The cached fields fill in row by row. An exception midway leaves earlier fields set and
        // later fields null, and the next successful call assigns only the ones still missing.
        map.Add(source.edx.epx(), new dis(source.edx, diq.akbd ??= new dil(ajgt)));
        map.Add(source.egp.epx(), new dis(source.egp, diq.ajwt ??= new dil(ajov)));
        map.Add(source.eee.epx(), new dis(source.eee, diq.ajve ??= new dil(ajhg)));
        map.Add(source.ejd.epx(), new dis(source.ejd, diq.ajzd ??= new dil(ajpz)));
        map.Add(source.edm.epx(), new dis(source.edm, diq.ajxx ??= new dil(ajtf)));
        map.Add(source.eiz.epx(), new dis(source.eiz, diq.ajzy ??= new dil(ajge)));
        map.Add(source.ekc.epx(), new dis(source.ekc, diq.ajux ??= new dil(ajko)));
        map.Add(source.eec.epx(), new dis(source.eec, diq.ajzc ??= new dil(ajqj)));
        map.Add(source.ecy.epx(), new dis(source.ecy, diq.akax ??= new dil(ajon)));
        map.Add(source.eis.epx(), new dis(source.eis, diq.akcp ??= new dil(ajmo)));
        map.Add(source.eff.epx(), new dis(source.eff, diq.ajwa ??= new dil(ajmi)));
        map.Add(source.eet.epx(), new dis(source.eet, diq.ajyz ??= new dil(ajig)));
        map.Add(source.eho.epx(), new dis(source.eho, diq.akcm ??= new dil(ajqx)));
        map.Add(source.eef.epx(), new dis(source.eef, diq.ajvh ??= new dil(ajhj)));
        map.Add(source.ees.epx(), new dis(source.ees, diq.ajvq ??= new dil(ajoe)));
        map.Add(source.eju.epx(), new dis(source.eju, diq.ajwo ??= new dil(ajpp)));
        map.Add(source.ekq.epx(), new dis(source.ekq, diq.ajwi ??= new dil(ajmn)));
        map.Add(source.eey.epx(), new dis(source.eey, diq.ajyl ??= new dil(ajoy)));
        map.Add(source.ekl.epx(), new dis(source.ekl, diq.ajzu ??= new dil(ajmr)));
        map.Add(source.efq.epx(), new dis(source.efq, diq.akcf ??= new dil(ajiv)));
        map.Add(source.ehc.epx(), new dis(source.ehc, diq.akad ??= new dil(ajqk)));
        map.Add(source.eeg.epx(), new dis(source.eeg, diq.akca ??= new dil(ajql)));
        map.Add(source.ecn.epx(), new dis(source.ecn, diq.ajzw ??= new dil(ajjl)));
        map.Add(source.ecp.epx(), new dis(source.ecp, diq.ajzl ??= new dil(ajin)));
        map.Add(source.edh.epx(), new dis(source.edh, diq.akaq ??= new dil(ajir)));
        map.Add(source.edu.epx(), new dis(source.edu, diq.ajwc ??= new dil(ajqo)));
        map.Add(source.eiv.epx(), new dis(source.eiv, diq.ajyo ??= new dil(ajmd)));
        map.Add(source.eka.epx(), new dis(source.eka, diq.ajxt ??= new dil(ajke)));
        map.Add(source.ege.epx(), new dis(source.ege, diq.ajyk ??= new dil(ajgr)));
        map.Add(source.ehj.epx(), new dis(source.ehj, diq.ajwq ??= new dil(ajhw)));
        map.Add(source.ejj.epx(), new dis(source.ejj, diq.ajxo ??= new dil(ajop)));
        map.Add(source.eeb.epx(), new dis(source.eeb, diq.ajwp ??= new dil(ajks)));
        map.Add(source.egy.epx(), new dis(source.egy, diq.ajws ??= new dil(ajth)));
        map.Add(source.egq.epx(), new dis(source.egq, diq.ajzs ??= new dil(ajmu)));
        map.Add(source.eia.epx(), new dis(source.eia, diq.ajvf ??= new dil(ajsx)));
        map.Add(source.ejy.epx(), new dis(source.ejy, diq.ajzz ??= new dil(ajmv)));
        map.Add(source.ekh.epx(), new dis(source.ekh, diq.akba ??= new dil(ajgn)));
        map.Add(source.ehu.epx(), new dis(source.ehu, diq.akbq ??= new dil(ajot)));
        map.Add(source.edp.epx(), new dis(source.edp, diq.ajvd ??= new dil(ajgc)));
        map.Add(source.egf.epx(), new dis(source.egf, diq.ajvc ??= new dil(ajnr)));
        map.Add(source.ein.epx(), new dis(source.efs, diq.akco ??= new dil(ajlm)));
        map.Add(source.efy.epx(), new dis(source.efy, diq.akbl ??= new dil(ajqy)));
        map.Add(source.efb.epx(), new dis(source.efb, diq.akah ??= new dil(ajtw)));
        map.Add(source.eit.epx(), new dis(source.eit, diq.ajzj ??= new dil(ajhq)));
        map.Add(source.ejz.epx(), new dis(source.ejz, diq.ajyj ??= new dil(ajmw)));
        map.Add(source.ejl.epx(), new dis(source.ejl, diq.ajwu ??= new dil(ajpb)));
        map.Add(source.edz.epx(), new dis(source.edz, diq.ajwg ??= new dil(ajjw)));
        map.Add(source.ehs.epx(), new dis(source.ehs, diq.akag ??= new dil(ajii)));
        map.Add(source.ehh.epx(), new dis(source.ehh, diq.akas ??= new dil(ajji)));
        map.Add(source.ejp.epx(), new dis(source.ejp, diq.akbc ??= new dil(ajmk)));
        // Every row follows the same shape: a key taken from epx() on a cj member, then a dis
        // built from a cj member and a cached delegate. A new row must use a diq field and a
        // method that match in delegate type, and its key must not clash with any other row.
        map.Add(source.ehq.epx(), new dis(source.ehq, diq.ajze ??= new dil(ajmb)));
        map.Add(source.egj.epx(), new dis(source.egj, diq.akaw ??= new dil(ajla)));
        map.Add(source.efl.epx(), new dis(source.efl, diq.akal ??= new dil(ajta)));
        map.Add(source.eez.epx(), new dis(source.eez, diq.akbe ??= new dil(ajia)));
        map.Add(source.eip.epx(), new dis(source.eip, diq.ajzx ??= new dil(ajik)));
        map.Add(source.eed.epx(), new dis(source.eed, diq.akbg ??= new dil(ajri)));
        map.Add(source.ecm.epx(), new dis(source.ecm, diq.akbr ??= new dil(ajll)));
        map.Add(source.edl.epx(), new dis(source.edl, diq.ajvw ??= new dil(ajnx)));
        map.Add(source.efi.epx(), new dis(source.efi, diq.ajvy ??= new dil(ajjm)));
        map.Add(source.een.epx(), new dis(source.een, diq.akby ??= new dil(ajlc)));
        map.Add(source.ehx.epx(), new dis(source.ehx, diq.akan ??= new dil(ajne)));
        map.Add(source.eiy.epx(), new dis(source.eiy, diq.ajyn ??= new dil(ajod)));
        map.Add(source.ehg.epx(), new dis(source.ehg, diq.ajvt ??= new dil(ajlu)));
        map.Add(source.eht.epx(), new dis(source.eht, diq.ajxi ??= new dil(ajhi)));
        map.Add(source.efr.epx(), new dis(source.efr, diq.ajzo ??= new dil(ajsa)));
        map.Add(source.eim.epx(), new dis(source.eim, diq.akai ??= new dil(ajpi)));
        map.Add(source.edr.epx(), new dis(source.edr, diq.ajwx ??= new dil(ajph)));
        map.Add(source.efd.epx(), new dis(source.efd, diq.akcb ??= new dil(ajkx)));
        map.Add(source.eer.epx(), new dis(source.eer, diq.ajuu ??= new dil(ajss)));
        map.Add(source.eir.epx(), new dis(source.eir, diq.ajxg ??= new dil(ajoc)));
        map.Add(source.efc.epx(), new dis(source.efc, diq.akaf ??= new dil(ajtp)));
        map.Add(source.ekf.epx(), new dis(source.ekf, diq.ajvr ??= new dil(ajih)));
        map.Add(source.eek.epx(), new dis(source.eek, diq.ajwr ??= new dil(ajjv)));
        map.Add(source.eja.epx(), new dis(source.eja, diq.ajww ??= new dil(ajpf)));
        map.Add(source.edk.epx(), new dis(source.edk, diq.ajuz ??= new dil(ajsg)));
        map.Add(source.ecq.epx(), new dis(source.ecq, diq.akay ??= new dil(ajtc)));
        map.Add(source.ejb.epx(), new dis(source.ejb, diq.ajxj ??= new dil(ajqi)));
        map.Add(source.efs.epx(), new dis(source.efs, diq.akcn ??= new dil(ajhe)));
        map.Add(source.edf.epx(), new dis(source.edf, diq.ajvu ??= new dil(ajje)));
        map.Add(source.eko.epx(), new dis(source.eko, diq.ajvl ??= new dil(ajsu)));
        map.Add(source.egh.epx(), new dis(source.egh, diq.ajzf ??= new dil(ajgj)));
        map.Add(source.ecz.epx(), new dis(source.ecz, diq.ajyt ??= new dil(ajqu)));
        map.Add(source.ejx.epx(), new dis(source.ejx, diq.akbk ??= new dil(ajni)));
        map.Add(source.ekj.epx(), new dis(source.ekj, diq.ajvs ??= new dil(ajsi)));
        map.Add(source.ejm.epx(), new dis(source.ejm, diq.akam ??= new dil(ajnb)));
        map.Add(source.eki.epx(), new dis(source.eki, diq.ajwj ??= new dil(ajnz)));
        map.Add(source.ejv.epx(), new dis(source.ejv, diq.ajxv ??= new dil(ajnl)));
        map.Add(source.ejr.epx(), new dis(source.ejr, diq.ajyf ??= new dil(ajha)));
        map.Add(source.ekp.epx(), new dis(source.ekp, diq.ajxm ??= new dil(ajkt)));
        map.Add(source.eil.epx(), new dis(source.eil, diq.akcg ??= new dil(ajhp)));
        map.Add(source.edi.epx(), new dis(source.edi, diq.akci ??= new dil(ajrm)));
        map.Add(source.egn.epx(), new dis(source.egn, diq.ajvp ??= new dil(ajtr)));
        map.Add(source.egr.epx(), new dis(source.egr, diq.akat ??= new dil(ajjg)));
        map.Add(source.eke.epx(), new dis(source.eke, diq.ajya ??= new dil(ajoq)));
        map.Add(source.ecu.epx(), new dis(source.ecu, diq.akau ??= new dil(ajrb)));
        map.Add(source.eev.epx(), new dis(source.eev, diq.ajyv ??= new dil(ajgu)));
        map.Add(source.efn.epx(), new dis(source.efn, diq.ajwd ??= new dil(ajlw)));
        map.Add(source.ehv.epx(), new dis(source.ehv, diq.akcj ??= new dil(ajlo)));
        map.Add(source.ejt.epx(), new dis(source.ejt, diq.ajzk ??= new dil(ajgp)));
        map.Add(source.eio.epx(), new dis(source.eio, diq.ajzv ??= new dil(ajlr)));
        // A field that ??= has assigned is never null afterwards. A delegate created from a method
        // group with new is never null, and ??= leaves a non-null value in place, so once this row
        // has run, diq.ajwb holds a usable delegate for every later call.
        map.Add(source.ega.epx(), new dis(source.ega, diq.ajwb ??= new dil(ajlk)));
        map.Add(source.egc.epx(), new dis(source.egc, diq.akbj ??= new dil(ajqb)));
        map.Add(source.ejh.epx(), new dis(source.ejh, diq.ajvz ??= new dil(ajro)));
        map.Add(source.ehf.epx(), new dis(source.ehf, diq.ajyd ??= new dil(ajhv)));
        map.Add(source.ekb.epx(), new dis(source.ekb, diq.ajwl ??= new dil(ajno)));
        map.Add(source.ejg.epx(), new dis(source.ejg, diq.akbu ??= new dil(ajhb)));
        map.Add(source.ejq.epx(), new dis(source.ejq, diq.ajxa ??= new dil(ajtn)));
        map.Add(source.eig.epx(), new dis(source.eig, diq.ajyq ??= new dil(ajrv)));
        map.Add(source.ekd.epx(), new dis(source.ekd, diq.akce ??= new dil(ajtj)));
        map.Add(source.edy.epx(), new dis(source.edy, diq.ajyx ??= new dil(ajic)));
        map.Add(source.egm.epx(), new dis(source.egm, diq.akbt ??= new dil(ajhn)));
        map.Add(source.efk.epx(), new dis(source.efk, diq.ajzb ??= new dil(ajkd)));
        map.Add(source.eem.epx(), new dis(source.eem, diq.ajwz ??= new dil(ajrp)));
        map.Add(source.ehb.epx(), new dis(source.ehb, diq.ajwk ??= new dil(ajhz)));
        // Once this last row succeeds, the map holds 205 entries. Every diq field named in the
        // rows above is non-null, so a later call to ajhs creates no new delegates.
        map.Add(source.eds.epx(), new dis(source.eds, diq.akcc ??= new dil(ajob)));

        // The caller receives an ordinary mutable Dictionary. Adding or removing entries in it
        // does not change the cached delegates in diq or any map returned by another call,
        // although dis objects in different maps may share the same delegate instance.
        return map;
    }
}
