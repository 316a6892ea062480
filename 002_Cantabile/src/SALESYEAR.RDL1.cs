/*
 * Builds a table that maps integer keys to handler entries for the members of an ae instance. The
 * only method, ahzk, reads each member of its ae argument and gets an int key from it with dxx().
 * It then stores a dez that pairs that same member with a dfa built from one method of this class.
 * Each call returns a new Dictionary, and nothing is cached or shared between calls. A lookup by a
 * dxx() value therefore yields both the member and the method tied to it.
 */
using System.Collections.Generic;

internal sealed partial class dje_q9FF37R38A5NNNN4KH8KVPLQ2D3NAHUDEZFJX7QRUV3P8P6LK57MQ_ejd
{
    /// <summary>
    /// Returns a new table with 205 entries, one for each member read from source: 30 in the first
    /// block and 175 after it. Each key is whatever dxx() returns for its member, so those results
    /// must all be distinct. Dictionary.Add throws ArgumentException on a repeated key, which stops
    /// the build, and the caller gets no table at all. A null source throws NullReferenceException
    /// at the first member access. The entries hold members read from this particular source, so
    /// calling again with another ae gives a table tied to that instance.
    /// </summary>
    static Dictionary<int, dez> ahzk(ae source)
    {
        // The initial capacity of 256 exceeds the 205 entries added below, so the dictionary never
        // resizes while it is being filled. More than 51 further entries would cross that
        // capacity; this only costs a rehash and does not change lookups.
        var handlers = new Dictionary<int, dez>(256);
        // The local key is used only by the first 30 entries. It is reassigned before each Add and
        // passed only to dxx(). The dez constructor reads the member from source again rather than
        // taking key, so a pair is correct only while both names refer to the same member.
        var key = source.dpw;
        // Each pair must name the same member twice: once before dxx() for the key, and once as
        // the first dez argument. If the two differ, the key describes one member while the entry
        // stores another, and nothing here detects the mismatch. Here both use dpw, and the
        // handler is aicc.
        handlers.Add(key.dxx(), new dez(source.dpw, new dfa(aicc)));
        key = source.dpy;
        // Adding entries in this order has no effect on lookups, because Dictionary finds entries
        // by hash of the key. A new pair can therefore go anywhere in the sequence, as long as its
        // dxx() value matches no existing key.
        handlers.Add(key.dxx(), new dez(source.dpy, new dfa(aign)));
        key = source.doa;
        handlers.Add(key.dxx(), new dez(source.doa, new dfa(aibm)));
        key = source.dtj;
        handlers.Add(key.dxx(), new dez(source.dtj, new dfa(aijq)));
        key = source.drx;
        handlers.Add(key.dxx(), new dez(source.drx, new dfa(aiir)));
        key = source.drb;
        handlers.Add(key.dxx(), new dez(source.drb, new dfa(aidb)));
        key = source.dtf;
        handlers.Add(key.dxx(), new dez(source.dtf, new dfa(aidk)));
        key = source.dno;
        handlers.Add(key.dxx(), new dez(source.dno, new dfa(aiiy)));
        key = source.drf;
        handlers.Add(key.dxx(), new dez(source.drf, new dfa(ails)));
        key = source.dqz;
        handlers.Add(key.dxx(), new dez(source.dqz, new dfa(aiku)));
        key = source.dsr;
        handlers.Add(key.dxx(), new dez(source.dsr, new dfa(aifg)));
        key = source.dlt;
        handlers.Add(key.dxx(), new dez(source.dlt, new dfa(aify)));
        key = source.dsc;
        handlers.Add(key.dxx(), new dez(source.dsc, new dfa(aicg)));
        key = source.dqf;
        handlers.Add(key.dxx(), new dez(source.dqf, new dfa(ailq)));
        key = source.dln;
        handlers.Add(key.dxx(), new dez(source.dln, new dfa(ailw)));
        key = source.drr;
        // If two members returned the same dxx() value, whichever pair came second would throw.
        // Every entry added before it would be discarded along with the unfinished local
        // dictionary.
        handlers.Add(key.dxx(), new dez(source.drr, new dfa(aifb)));
        key = source.dmw;
        handlers.Add(key.dxx(), new dez(source.dmw, new dfa(aikz)));
        key = source.dpv;
        handlers.Add(key.dxx(), new dez(source.dpv, new dfa(aigf)));
        key = source.dms;
        handlers.Add(key.dxx(), new dez(source.dms, new dfa(aied)));
        key = source.drv;
        handlers.Add(key.dxx(), new dez(source.drv, new dfa(aiak)));
        key = source.dmq;
        handlers.Add(key.dxx(), new dez(source.dmq, new dfa(aimg)));
        key = source.dqi;
        handlers.Add(key.dxx(), new dez(source.dqi, new dfa(aibq)));
        key = source.dll;
        handlers.Add(key.dxx(), new dez(source.dll, new dfa(aibn)));
        key = source.dqs;
        handlers.Add(key.dxx(), new dez(source.dqs, new dfa(aibp)));
        key = source.dtp;
        handlers.Add(key.dxx(), new dez(source.dtp, new dfa(aigs)));
        key = source.dqn;
        handlers.Add(key.dxx(), new dez(source.dqn, new dfa(aibt)));
        key = source.dor;
        handlers.Add(key.dxx(), new dez(source.dor, new dfa(aiig)));
        key = source.dsz;
        handlers.Add(key.dxx(), new dez(source.dsz, new dfa(aiew)));
        key = source.dru;
        handlers.Add(key.dxx(), new dez(source.dru, new dfa(aiks)));
        key = source.dsn;
        // Last entry of the first block, which goes through the key local; the 30 entries from dpw
        // to dsn follow that pattern.
        handlers.Add(key.dxx(), new dez(source.dsn, new dfa(aimr)));
        // From here on the key comes from calling dxx() inline on the member, with no local. Each
        // line reads the member twice, once for the key and once for the dez. Both reads must
        // yield the same object for the key to match the stored member.
        handlers.Add(source.dni.dxx(), new dez(source.dni, new dfa(aiac)));
        handlers.Add(source.dnn.dxx(), new dez(source.dnn, new dfa(aihi)));
        handlers.Add(source.doc.dxx(), new dez(source.doc, new dfa(aikn)));
        handlers.Add(source.dmd.dxx(), new dez(source.dmd, new dfa(aiap)));
        handlers.Add(source.drg.dxx(), new dez(source.drg, new dfa(aibr)));
        handlers.Add(source.dqw.dxx(), new dez(source.dqw, new dfa(ahzq)));
        handlers.Add(source.dpi.dxx(), new dez(source.dpi, new dfa(aiez)));
        handlers.Add(source.dne.dxx(), new dez(source.dne, new dfa(aihp)));
        handlers.Add(source.dsp.dxx(), new dez(source.dsp, new dfa(aide)));
        handlers.Add(source.dna.dxx(), new dez(source.dna, new dfa(aien)));
        handlers.Add(source.dsk.dxx(), new dez(source.dsk, new dfa(aimc)));
        handlers.Add(source.dpp.dxx(), new dez(source.dpp, new dfa(aigp)));
        handlers.Add(source.dov.dxx(), new dez(source.dov, new dfa(aibg)));
        handlers.Add(source.dox.dxx(), new dez(source.dox, new dfa(aigq)));
        handlers.Add(source.dlw.dxx(), new dez(source.dlw, new dfa(aigh)));
        handlers.Add(source.dth.dxx(), new dez(source.dth, new dfa(aijm)));
        handlers.Add(source.dml.dxx(), new dez(source.dml, new dfa(aibf)));
        handlers.Add(source.dlp.dxx(), new dez(source.dlp, new dfa(aibj)));
        handlers.Add(source.dop.dxx(), new dez(source.dop, new dfa(aigj)));
        handlers.Add(source.dom.dxx(), new dez(source.dom, new dfa(aigt)));
        handlers.Add(source.don.dxx(), new dez(source.don, new dfa(aihe)));
        handlers.Add(source.dnz.dxx(), new dez(source.dnz, new dfa(aiee)));
        handlers.Add(source.doo.dxx(), new dez(source.doo, new dfa(aicn)));
        handlers.Add(source.drm.dxx(), new dez(source.drm, new dfa(aidm)));
        handlers.Add(source.dmx.dxx(), new dez(source.dmx, new dfa(aicz)));
        handlers.Add(source.dlj.dxx(), new dez(source.dlj, new dfa(aifh)));
        handlers.Add(source.dri.dxx(), new dez(source.dri, new dfa(aihk)));
        handlers.Add(source.dmj.dxx(), new dez(source.dmj, new dfa(aibu)));
        handlers.Add(source.dng.dxx(), new dez(source.dng, new dfa(aidx)));
        handlers.Add(source.dta.dxx(), new dez(source.dta, new dfa(aiis)));
        handlers.Add(source.dma.dxx(), new dez(source.dma, new dfa(aimk)));
        // Every entry here, as elsewhere, allocates a new dez and a new dfa. A call to ahzk
        // therefore creates 205 of each, and repeated calls do not share them.
        handlers.Add(source.dqv.dxx(), new dez(source.dqv, new dfa(aiby)));
        handlers.Add(source.dss.dxx(), new dez(source.dss, new dfa(aihh)));
        handlers.Add(source.drn.dxx(), new dez(source.drn, new dfa(aiba)));
        handlers.Add(source.dpo.dxx(), new dez(source.dpo, new dfa(aigx)));
        handlers.Add(source.dqx.dxx(), new dez(source.dqx, new dfa(aibb)));
        handlers.Add(source.dog.dxx(), new dez(source.dog, new dfa(aimq)));
        handlers.Add(source.dqe.dxx(), new dez(source.dqe, new dfa(aicp)));
        handlers.Add(source.dnq.dxx(), new dez(source.dnq, new dfa(aibl)));
        handlers.Add(source.dmv.dxx(), new dez(source.dmv, new dfa(aikx)));
        handlers.Add(source.dme.dxx(), new dez(source.dme, new dfa(aihg)));
        handlers.Add(source.dpr.dxx(), new dez(source.dpr, new dfa(aikb)));
        handlers.Add(source.dmu.dxx(), new dez(source.dmu, new dfa(aifa)));
        handlers.Add(source.dpz.dxx(), new dez(source.dpz, new dfa(aihj)));
        handlers.Add(source.dre.dxx(), new dez(source.dre, new dfa(aife)));
        handlers.Add(source.drz.dxx(), new dez(source.drz, new dfa(aidy)));
        handlers.Add(source.drq.dxx(), new dez(source.drq, new dfa(aiix)));
        handlers.Add(source.dmg.dxx(), new dez(source.dmg, new dfa(aigg)));
        handlers.Add(source.dsv.dxx(), new dez(source.dsv, new dfa(ailk)));
        handlers.Add(source.dsh.dxx(), new dez(source.dsh, new dfa(aiey)));
        handlers.Add(source.dok.dxx(), new dez(source.dok, new dfa(aieo)));
        handlers.Add(source.dod.dxx(), new dez(source.dod, new dfa(ailt)));
        handlers.Add(source.dnd.dxx(), new dez(source.dnd, new dfa(aice)));
        handlers.Add(source.dsu.dxx(), new dez(source.dsu, new dfa(aifv)));
        handlers.Add(source.dmf.dxx(), new dez(source.dmf, new dfa(ailz)));
        handlers.Add(source.dtk.dxx(), new dez(source.dtk, new dfa(aiab)));
        handlers.Add(source.dmr.dxx(), new dez(source.dmr, new dfa(aijx)));
        handlers.Add(source.dpf.dxx(), new dez(source.dpf, new dfa(aike)));
        handlers.Add(source.dmy.dxx(), new dez(source.dmy, new dfa(aijr)));
        handlers.Add(source.doz.dxx(), new dez(source.doz, new dfa(aiij)));
        handlers.Add(source.dto.dxx(), new dez(source.dto, new dfa(aiek)));
        handlers.Add(source.dlr.dxx(), new dez(source.dlr, new dfa(aila)));
        handlers.Add(source.dlz.dxx(), new dez(source.dlz, new dfa(aias)));
        handlers.Add(source.dmb.dxx(), new dez(source.dmb, new dfa(aikm)));
        handlers.Add(source.dsa.dxx(), new dez(source.dsa, new dfa(ahzj)));
        handlers.Add(source.dnv.dxx(), new dez(source.dnv, new dfa(aikf)));
        handlers.Add(source.drt.dxx(), new dez(source.drt, new dfa(ahzy)));
        handlers.Add(source.dsb.dxx(), new dez(source.dsb, new dfa(aidt)));
        handlers.Add(source.dqj.dxx(), new dez(source.dqj, new dfa(ahzl)));
        handlers.Add(source.dso.dxx(), new dez(source.dso, new dfa(aika)));
        handlers.Add(source.dmh.dxx(), new dez(source.dmh, new dfa(aiie)));
        handlers.Add(source.dnc.dxx(), new dez(source.dnc, new dfa(aiiu)));
        handlers.Add(source.dlx.dxx(), new dez(source.dlx, new dfa(aicy)));
        handlers.Add(source.dpn.dxx(), new dez(source.dpn, new dfa(aict)));
        handlers.Add(source.dpk.dxx(), new dez(source.dpk, new dfa(aiho)));
        handlers.Add(source.dqy.dxx(), new dez(source.dqy, new dfa(aiiw)));
        handlers.Add(source.drs.dxx(), new dez(source.drs, new dfa(ailo)));
        handlers.Add(source.dqc.dxx(), new dez(source.dqc, new dfa(aikp)));
        handlers.Add(source.dpa.dxx(), new dez(source.dpa, new dfa(aigk)));
        handlers.Add(source.dnl.dxx(), new dez(source.dnl, new dfa(aibk)));
        handlers.Add(source.dsd.dxx(), new dez(source.dsd, new dfa(aifl)));
        // A member's position in the sequence does not relate to its key or its handler. The
        // handler that belongs to a key can be found only by locating the line that names that
        // member.
        handlers.Add(source.doj.dxx(), new dez(source.doj, new dfa(aiaa)));
        handlers.Add(source.drw.dxx(), new dez(source.drw, new dfa(aijg)));
        handlers.Add(source.dns.dxx(), new dez(source.dns, new dfa(aiaj)));
        handlers.Add(source.dry.dxx(), new dez(source.dry, new dfa(aigw)));
        handlers.Add(source.drh.dxx(), new dez(source.drh, new dfa(aicm)));
        handlers.Add(source.dsq.dxx(), new dez(source.dsq, new dfa(aicw)));
        handlers.Add(source.dpx.dxx(), new dez(source.dpx, new dfa(aifo)));
        handlers.Add(source.dsm.dxx(), new dez(source.dsm, new dfa(aidw)));
        handlers.Add(source.dpm.dxx(), new dez(source.dpm, new dfa(aiai)));
        handlers.Add(source.dpd.dxx(), new dez(source.dpd, new dfa(aibh)));
        handlers.Add(source.dlu.dxx(), new dez(source.dlu, new dfa(aicl)));
        handlers.Add(source.dmi.dxx(), new dez(source.dmi, new dfa(aimo)));
        handlers.Add(source.dqh.dxx(), new dez(source.dqh, new dfa(aial)));
        handlers.Add(source.dqr.dxx(), new dez(source.dqr, new dfa(aiaf)));
        handlers.Add(source.doq.dxx(), new dez(source.doq, new dfa(aijd)));
        handlers.Add(source.dqu.dxx(), new dez(source.dqu, new dfa(aijv)));
        handlers.Add(source.drj.dxx(), new dez(source.drj, new dfa(aiio)));
        handlers.Add(source.dtl.dxx(), new dez(source.dtl, new dfa(aija)));
        handlers.Add(source.dnt.dxx(), new dez(source.dnt, new dfa(ahzh)));
        handlers.Add(source.dou.dxx(), new dez(source.dou, new dfa(ahzc)));
        handlers.Add(source.dro.dxx(), new dez(source.dro, new dfa(aidp)));
        handlers.Add(source.dmk.dxx(), new dez(source.dmk, new dfa(aimj)));
        handlers.Add(source.dtm.dxx(), new dez(source.dtm, new dfa(aiau)));
        handlers.Add(source.dti.dxx(), new dez(source.dti, new dfa(aier)));
        handlers.Add(source.dnw.dxx(), new dez(source.dnw, new dfa(aidz)));
        handlers.Add(source.dlq.dxx(), new dez(source.dlq, new dfa(aiit)));
        handlers.Add(source.dst.dxx(), new dez(source.dst, new dfa(aijo)));
        handlers.Add(source.doh.dxx(), new dez(source.doh, new dfa(aibi)));
        handlers.Add(source.dot.dxx(), new dez(source.dot, new dfa(aico)));
        handlers.Add(source.dpg.dxx(), new dez(source.dpg, new dfa(aifs)));
        handlers.Add(source.doi.dxx(), new dez(source.doi, new dfa(aiif)));
        handlers.Add(source.dpb.dxx(), new dez(source.dpb, new dfa(aiki)));
        handlers.Add(source.dmo.dxx(), new dez(source.dmo, new dfa(ahzf)));
        handlers.Add(source.dtn.dxx(), new dez(source.dtn, new dfa(aijk)));
        handlers.Add(source.dmc.dxx(), new dez(source.dmc, new dfa(ahzv)));
        handlers.Add(source.dse.dxx(), new dez(source.dse, new dfa(aikw)));
        handlers.Add(source.dmm.dxx(), new dez(source.dmm, new dfa(aigb)));
        handlers.Add(source.dmz.dxx(), new dez(source.dmz, new dfa(aigm)));
        handlers.Add(source.dpt.dxx(), new dez(source.dpt, new dfa(aihq)));
        handlers.Add(source.dsl.dxx(), new dez(source.dsl, new dfa(aimp)));
        handlers.Add(source.dsi.dxx(), new dez(source.dsi, new dfa(aics)));
        handlers.Add(source.dpc.dxx(), new dez(source.dpc, new dfa(aihr)));
        handlers.Add(source.dpl.dxx(), new dez(source.dpl, new dfa(aikk)));
        handlers.Add(source.dpu.dxx(), new dez(source.dpu, new dfa(aijf)));
        handlers.Add(source.drd.dxx(), new dez(source.drd, new dfa(aiat)));
        handlers.Add(source.dnx.dxx(), new dez(source.dnx, new dfa(aikj)));
        handlers.Add(source.dnu.dxx(), new dez(source.dnu, new dfa(aihn)));
        handlers.Add(source.doe.dxx(), new dez(source.doe, new dfa(ailv)));
        handlers.Add(source.dsw.dxx(), new dez(source.dsw, new dfa(aiib)));
        handlers.Add(source.dps.dxx(), new dez(source.dps, new dfa(aimv)));
        // Adding a pair needs three things to line up: a member of ae that dxx() can be called on,
        // a method of this class that dfa accepts, and a key that is unique across the whole
        // table.
        handlers.Add(source.dlv.dxx(), new dez(source.dlv, new dfa(ahze)));
        handlers.Add(source.dli.dxx(), new dez(source.dli, new dfa(aiji)));
        handlers.Add(source.dmt.dxx(), new dez(source.dmt, new dfa(aift)));
        handlers.Add(source.dte.dxx(), new dez(source.dte, new dfa(aimb)));
        handlers.Add(source.dny.dxx(), new dez(source.dny, new dfa(aikg)));
        handlers.Add(source.dsg.dxx(), new dez(source.dsg, new dfa(aihd)));
        handlers.Add(source.drp.dxx(), new dez(source.drp, new dfa(aidl)));
        handlers.Add(source.dnb.dxx(), new dez(source.dnb, new dfa(aiad)));
        handlers.Add(source.doy.dxx(), new dez(source.doy, new dfa(aimd)));
        handlers.Add(source.dsj.dxx(), new dez(source.dsj, new dfa(ahzt)));
        handlers.Add(source.dtb.dxx(), new dez(source.dtb, new dfa(aihb)));
        handlers.Add(source.dmn.dxx(), new dez(source.dmn, new dfa(aies)));
        handlers.Add(source.dsy.dxx(), new dez(source.dsy, new dfa(aihf)));
        handlers.Add(source.dls.dxx(), new dez(source.dls, new dfa(ahzn)));
        handlers.Add(source.drc.dxx(), new dez(source.drc, new dfa(aiiz)));
        handlers.Add(source.dob.dxx(), new dez(source.dob, new dfa(aiiv)));
        handlers.Add(source.dlm.dxx(), new dez(source.dlm, new dfa(aikd)));
        handlers.Add(source.dtd.dxx(), new dez(source.dtd, new dfa(aici)));
        handlers.Add(source.dlo.dxx(), new dez(source.dlo, new dfa(aihx)));
        handlers.Add(source.dnk.dxx(), new dez(source.dnk, new dfa(aiim)));
        handlers.Add(source.dtg.dxx(), new dez(source.dtg, new dfa(aily)));
        handlers.Add(source.dqm.dxx(), new dez(source.dqm, new dfa(aicv)));
        handlers.Add(source.dlk.dxx(), new dez(source.dlk, new dfa(aiae)));
        handlers.Add(source.dqd.dxx(), new dez(source.dqd, new dfa(aigl)));
        handlers.Add(source.drl.dxx(), new dez(source.drl, new dfa(aibv)));
        handlers.Add(source.dol.dxx(), new dez(source.dol, new dfa(ahzd)));
        handlers.Add(source.dtc.dxx(), new dez(source.dtc, new dfa(aidv)));
        handlers.Add(source.dqo.dxx(), new dez(source.dqo, new dfa(aiah)));
        handlers.Add(source.dqg.dxx(), new dez(source.dqg, new dfa(aicr)));
        handlers.Add(source.dqk.dxx(), new dez(source.dqk, new dfa(aidr)));
        handlers.Add(source.dph.dxx(), new dez(source.dph, new dfa(aiem)));
        handlers.Add(source.dqa.dxx(), new dez(source.dqa, new dfa(aijp)));
        handlers.Add(source.dnj.dxx(), new dez(source.dnj, new dfa(aifw)));
        handlers.Add(source.dnm.dxx(), new dez(source.dnm, new dfa(aido)));
        handlers.Add(source.dpj.dxx(), new dez(source.dpj, new dfa(aiay)));
        handlers.Add(source.dqq.dxx(), new dez(source.dqq, new dfa(aiil)));
        handlers.Add(source.dos.dxx(), new dez(source.dos, new dfa(aidi)));
        handlers.Add(source.dpq.dxx(), new dez(source.dpq, new dfa(aiht)));
        handlers.Add(source.dsx.dxx(), new dez(source.dsx, new dfa(aief)));
        handlers.Add(source.dqb.dxx(), new dez(source.dqb, new dfa(ailx)));
        handlers.Add(source.dqt.dxx(), new dez(source.dqt, new dfa(ailg)));
        handlers.Add(source.dra.dxx(), new dez(source.dra, new dfa(aihl)));
        handlers.Add(source.dnf.dxx(), new dez(source.dnf, new dfa(aicj)));
        // Final entry, pairing dql with ahzm. Any further pair must be added before the return,
        // because the dictionary leaves this method only once it is complete.
        handlers.Add(source.dql.dxx(), new dez(source.dql, new dfa(ahzm)));
        // The caller owns the returned dictionary, and no reference to it is kept here. Changes
        // the caller makes to it do not affect later calls, each of which builds its own table
        // from scratch.
        return handlers;
    }
}
