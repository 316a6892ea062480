/*
 * Builds a table that maps integer keys to TableEntry values for one TableSource. BuildEntryMap
 * reads many members of the source and gets each member's key from dop(). It pairs each member
 * with a slot object stored under CacheSlots, and creates that slot only when it is still null.
 * Stored slots stay in CacheSlots after the call, so later maps reuse them even though each call
 * builds a new dictionary. Every key must be different, because the pairs are added one at a time
 * and a repeated key is rejected.
 */
using System.Collections.Generic;

internal sealed partial class CacheHost
{
    /// <summary>
    /// Returns a new dictionary on every call. The source must not be a null reference, because the
    /// first read of one of its members would then throw before any pair is added. The method
    /// neither checks nor changes which members are read, and that set stays the same from call to
    /// call. A caller that needs more pairs must add one entry to the initializer below, with a
    /// dop() key that is not already used and its own CacheSlots slot.
    /// </summary>
    private static Dictionary<int, TableEntry> BuildEntryMap(TableSource source)
    {
        // The capacity is preset to 256, which is more than the number of pairs listed, so the
        // dictionary never grows while they are added. The collection initializer calls Add once
        // per pair, from top to bottom. For each pair it first evaluates the member's dop() key,
        // then the ??= on its slot. On the first call CacheSlots.akrv is null, so new(akpi) is
        // built and stored, and the entry gets that object. On a later call akrv is already set,
        // so the entry gets the stored object and akpi is not used again. If dop() throws, or two
        // members give the same key, Add throws an ArgumentException and the partly filled
        // dictionary is discarded. Any slots created before that point stay set in CacheSlots.
        var entries = new Dictionary<int, TableEntry>(256)
        {
            {
                source.egl.dop(),
                new(source.egl, CacheSlots.akrv ??= new(akpi))
            },

            {
                source.ehx.dop(),
                new(source.ehx, CacheSlots.akxx ??= new(akec))
            },

            {
                source.ejh.dop(),
                new(source.ejh, CacheSlots.akyo ??= new(akew))
            },

            {
                source.efj.dop(),
                new(source.efj, CacheSlots.akro ??= new(akfy))
            },

            {
                source.efi.dop(),
                new(source.efi, CacheSlots.aktw ??= new(akmj))
            },

            {
                source.ekm.dop(),
                new(source.ekm, CacheSlots.akry ??= new(akcs))
            },

            {
                source.efo.dop(),
                new(source.efo, CacheSlots.akxy ??= new(akod))
            },

            {
                source.efs.dop(),
                new(source.efs, CacheSlots.akrj ??= new(akkb))
            },

            {
                source.ekv.dop(),
                new(source.ekv, CacheSlots.akrh ??= new(akic))
            },

            {
                source.elm.dop(),
                new(source.elm, CacheSlots.akxb ??= new(akni))
            },

            {
                source.ehf.dop(),
                new(source.ehf, CacheSlots.aktj ??= new(akie))
            },

            {
                source.ekl.dop(),
                new(source.ekl, CacheSlots.akxe ??= new(akms))
            },

            {
                source.ejc.dop(),
                new(source.ejc, CacheSlots.akuq ??= new(akcx))
            },

            {
                source.eih.dop(),
                new(source.eih, CacheSlots.aktg ??= new(akpk))
            },

            {
                source.ehs.dop(),
                new(source.ehs, CacheSlots.akrg ??= new(akci))
            },

            {
                source.ejb.dop(),
                new(source.ejb, CacheSlots.akso ??= new(akep))
            },

            {
                source.eif.dop(),
                new(source.eif, CacheSlots.akri ??= new(akkf))
            },

            {
                source.ekf.dop(),
                new(source.ekf, CacheSlots.akvy ??= new(akis))
            },

            {
                source.eea.dop(),
                new(source.eea, CacheSlots.aktq ??= new(akfk))
            },

            {
                source.egi.dop(),
                new(source.egi, CacheSlots.aksr ??= new(akpo))
            },

            {
                source.edr.dop(),
                new(source.edr, CacheSlots.akrl ??= new(akll))
            },

            {
                source.eiz.dop(),
                new(source.eiz, CacheSlots.akwn ??= new(akly))
            },

            {
                source.efr.dop(),
                new(source.efr, CacheSlots.akwf ??= new(akmw))
            },

            {
                source.eik.dop(),
                new(source.eik, CacheSlots.akrp ??= new(aklm))
            },

            {
                source.ekc.dop(),
                new(source.ekc, CacheSlots.akwu ??= new(akix))
            },

            {
                source.efl.dop(),
                new(source.efl, CacheSlots.akrq ??= new(akcb))
            },

            {
                source.ejd.dop(),
                new(source.ejd, CacheSlots.aksh ??= new(akmm))
            },

            {
                source.ekz.dop(),
                new(source.ekz, CacheSlots.akvk ??= new(akgo))
            },

            {
                source.eke.dop(),
                new(source.eke, CacheSlots.akum ??= new(akdr))
            },

            {
                source.ehl.dop(),
                new(source.ehl, CacheSlots.akqy ??= new(akjt))
            },

            {
                source.eed.dop(),
                new(source.eed, CacheSlots.akru ??= new(akhf))
            },

            {
                source.edp.dop(),
                new(source.edp, CacheSlots.akxp ??= new(akox))
            },

            {
                source.eiy.dop(),
                new(source.eiy, CacheSlots.aktn ??= new(akjn))
            },

            {
                source.eiv.dop(),
                new(source.eiv, CacheSlots.akrc ??= new(akcr))
            },

            {
                source.egc.dop(),
                new(source.egc, CacheSlots.aksb ??= new(akhr))
            },

            {
                source.els.dop(),
                new(source.els, CacheSlots.akwx ??= new(akoi))
            },

            {
                source.eli.dop(),
                new(source.eli, CacheSlots.akts ??= new(akeo))
            },

            {
                source.eix.dop(),
                new(source.eix, CacheSlots.akvc ??= new(akcq))
            },

            {
                source.elc.dop(),
                new(source.elc, CacheSlots.akvq ??= new(akdy))
            },

            {
                source.eho.dop(),
                new(source.eho, CacheSlots.akxc ??= new(akht))
            },

            {
                source.ekw.dop(),
                new(source.ekw, CacheSlots.akvb ??= new(akhm))
            },

            {
                source.eib.dop(),
                new(source.eib, CacheSlots.akrr ??= new(akkw))
            },

            {
                source.ehw.dop(),
                new(source.ehw, CacheSlots.akxm ??= new(akmf))
            },

            {
                source.eja.dop(),
                new(source.eja, CacheSlots.akve ??= new(akls))
            },

            {
                source.egs.dop(),
                new(source.egs, CacheSlots.akwq ??= new(akkd))
            },

            {
                source.ehd.dop(),
                new(source.ehd, CacheSlots.akxr ??= new(aknx))
            },

            {
                source.elg.dop(),
                new(source.elg, CacheSlots.akuy ??= new(aknk))
            },

            {
                source.eln.dop(),
                new(source.eln, CacheSlots.akuz ??= new(akfj))
            },

            {
                source.eil.dop(),
                new(source.eil, CacheSlots.akun ??= new(akcz))
            },

            {
                source.efc.dop(),
                new(source.efc, CacheSlots.aktc ??= new(akke))
            },

            {
                source.efv.dop(),
                new(source.efv, CacheSlots.akti ??= new(akcf))
            },

            {
                source.ejj.dop(),
                new(source.ejj, CacheSlots.akwb ??= new(aknp))
            },

            {
                source.eef.dop(),
                new(source.eef, CacheSlots.akvg ??= new(akiu))
            },

            {
                source.eet.dop(),
                new(source.eet, CacheSlots.akvz ??= new(akmi))
            },

            {
                source.egp.dop(),
                new(source.egp, CacheSlots.aktx ??= new(akgm))
            },

            {
                source.ekn.dop(),
                new(source.ekn, CacheSlots.akus ??= new(akhn))
            },

            {
                source.eks.dop(),
                new(source.eks, CacheSlots.akwk ??= new(aknw))
            },

            {
                source.ejg.dop(),
                new(source.ejg, CacheSlots.akty ??= new(akby))
            },

            {
                source.ekt.dop(),
                new(source.ekt, CacheSlots.akup ??= new(akob))
            },

            {
                source.efd.dop(),
                new(source.efd, CacheSlots.aksm ??= new(akou))
            },

            {
                source.elb.dop(),
                new(source.elb, CacheSlots.akvf ??= new(akbx))
            },

            {
                source.eee.dop(),
                new(source.eee, CacheSlots.akuv ??= new(aklz))
            },

            {
                source.eku.dop(),
                new(source.eku, CacheSlots.akta ??= new(akgs))
            },

            {
                source.ejm.dop(),
                new(source.ejm, CacheSlots.aksk ??= new(akgu))
            },

            {
                source.ehu.dop(),
                new(source.ehu, CacheSlots.aksi ??= new(akkl))
            },

            {
                source.eev.dop(),
                new(source.eev, CacheSlots.akya ??= new(akkr))
            },

            {
                source.elj.dop(),
                new(source.elj, CacheSlots.akxv ??= new(akfc))
            },

            {
                source.eex.dop(),
                new(source.eex, CacheSlots.akwg ??= new(akne))
            },

            {
                source.efg.dop(),
                new(source.efg, CacheSlots.aksx ??= new(akkg))
            },

            {
                source.ein.dop(),
                new(source.ein, CacheSlots.akwj ??= new(aknc))
            },

            {
                source.edu.dop(),
                new(source.edu, CacheSlots.akwi ??= new(akdw))
            },

            {
                source.ekb.dop(),
                new(source.ekb, CacheSlots.aktt ??= new(akin))
            },

            {
                source.eii.dop(),
                new(source.eii, CacheSlots.akvr ??= new(akgv))
            },

            {
                source.eep.dop(),
                new(source.eep, CacheSlots.akss ??= new(akhb))
            },

            {
                source.edw.dop(),
                new(source.edw, CacheSlots.aktf ??= new(akdc))
            },

            {
                source.ehm.dop(),
                new(source.ehm, CacheSlots.aktp ??= new(akil))
            },

            {
                source.eim.dop(),
                new(source.eim, CacheSlots.akwe ??= new(aklt))
            },

            {
                source.eeq.dop(),
                new(source.eeq, CacheSlots.akrz ??= new(akev))
            },

            {
                source.eit.dop(),
                new(source.eit, CacheSlots.akys ??= new(akpm))
            },

            {
                source.ekk.dop(),
                new(source.ekk, CacheSlots.aksf ??= new(akgp))
            },

            {
                source.ego.dop(),
                new(source.ego, CacheSlots.akxg ??= new(akif))
            },

            {
                source.efp.dop(),
                new(source.efp, CacheSlots.akwp ??= new(aklj))
            },

            {
                source.eid.dop(),
                new(source.eid, CacheSlots.akvx ??= new(akem))
            },

            {
                source.efu.dop(),
                new(source.efu, CacheSlots.akyq ??= new(akks))
            },

            {
                source.ejf.dop(),
                new(source.ejf, CacheSlots.akrn ??= new(aklq))
            },

            {
                source.eer.dop(),
                new(source.eer, CacheSlots.akvj ??= new(akgx))
            },

            {
                source.eld.dop(),
                new(source.eld, CacheSlots.akrb ??= new(akgj))
            },

            {
                source.egy.dop(),
                new(source.egy, CacheSlots.akvv ??= new(akna))
            },

            {
                source.ehj.dop(),
                new(source.ehj, CacheSlots.akwl ??= new(akle))
            },

            {
                source.ehn.dop(),
                new(source.ehn, CacheSlots.aksa ??= new(akck))
            },

            {
                source.eei.dop(),
                new(source.eei, CacheSlots.akxk ??= new(akel))
            },

            {
                source.ehp.dop(),
                new(source.ehp, CacheSlots.aksc ??= new(akmb))
            },

            {
                source.ejo.dop(),
                new(source.ejo, CacheSlots.akuo ??= new(akig))
            },

            {
                source.eiw.dop(),
                new(source.eiw, CacheSlots.aktb ??= new(akln))
            },

            {
                source.eka.dop(),
                new(source.eka, CacheSlots.aktk ??= new(akpe))
            },

            {
                source.eic.dop(),
                new(source.eic, CacheSlots.akrk ??= new(akfp))
            },

            {
                source.eeu.dop(),
                new(source.eeu, CacheSlots.akuw ??= new(akkk))
            },

            {
                source.efh.dop(),
                new(source.efh, CacheSlots.akxn ??= new(akdd))
            },

            {
                source.eds.dop(),
                new(source.eds, CacheSlots.aktm ??= new(akhg))
            },

            {
                source.eko.dop(),
                new(source.eko, CacheSlots.akrf ??= new(akfb))
            },

            {
                source.elk.dop(),
                new(source.elk, CacheSlots.akur ??= new(aklo))
            },

            {
                source.efn.dop(),
                new(source.efn, CacheSlots.akxw ??= new(aknu))
            },

            {
                source.egv.dop(),
                new(source.egv, CacheSlots.akst ??= new(akny))
            },

            {
                source.eju.dop(),
                new(source.eju, CacheSlots.akxj ??= new(akno))
            },

            {
                source.eip.dop(),
                new(source.eip, CacheSlots.akyk ??= new(akeb))
            },

            {
                source.ell.dop(),
                new(source.ell, CacheSlots.akuh ??= new(akko))
            },

            {
                source.egw.dop(),
                new(source.egw, CacheSlots.aksu ??= new(akfw))
            },

            {
                source.ekp.dop(),
                new(source.ekp, CacheSlots.akvh ??= new(akkp))
            },

            {
                source.ele.dop(),
                new(source.ele, CacheSlots.akxi ??= new(aken))
            },

            {
                source.elo.dop(),
                new(source.elo, CacheSlots.akuf ??= new(akof))
            },

            {
                source.efe.dop(),
                new(source.efe, CacheSlots.akyj ??= new(akmt))
            },

            {
                source.eky.dop(),
                new(source.eky, CacheSlots.akym ??= new(akkc))
            },

            {
                source.ehy.dop(),
                new(source.ehy, CacheSlots.akyh ??= new(akio))
            },

            {
                source.egd.dop(),
                new(source.egd, CacheSlots.akul ??= new(akkh))
            },

            {
                source.edy.dop(),
                new(source.edy, CacheSlots.akut ??= new(akdh))
            },

            {
                source.eeg.dop(),
                new(source.eeg, CacheSlots.aksn ??= new(akcn))
            },

            {
                source.elf.dop(),
                new(source.elf, CacheSlots.akxd ??= new(akit))
            },

            {
                source.egg.dop(),
                new(source.egg, CacheSlots.aksq ??= new(akje))
            },

            {
                source.ees.dop(),
                new(source.ees, CacheSlots.akrt ??= new(akiy))
            },

            {
                source.elp.dop(),
                new(source.elp, CacheSlots.akwt ??= new(akff))
            },

            {
                source.ehv.dop(),
                new(source.ehv, CacheSlots.akxa ??= new(akfg))
            },

            {
                source.eiu.dop(),
                new(source.eiu, CacheSlots.akyn ??= new(akla))
            },

            {
                source.ejn.dop(),
                new(source.ejn, CacheSlots.akyc ??= new(akft))
            },

            {
                source.ejp.dop(),
                new(source.ejp, CacheSlots.akux ??= new(akgn))
            },

            {
                source.eki.dop(),
                new(source.eki, CacheSlots.akva ??= new(akog))
            },

            {
                source.ejl.dop(),
                new(source.ejl, CacheSlots.akrw ??= new(akcd))
            },

            {
                source.egf.dop(),
                new(source.egf, CacheSlots.akua ??= new(akom))
            },

            {
                source.ejt.dop(),
                new(source.ejt, CacheSlots.akrx ??= new(akdi))
            },

            {
                source.ehk.dop(),
                new(source.ehk, CacheSlots.akrs ??= new(akee))
            },

            {
                source.ekr.dop(),
                new(source.ekr, CacheSlots.akyt ??= new(aklu))
            },

            {
                source.eeo.dop(),
                new(source.eeo, CacheSlots.akyi ??= new(aknt))
            },

            {
                source.edq.dop(),
                new(source.edq, CacheSlots.aksw ??= new(akik))
            },

            {
                source.egb.dop(),
                new(source.egb, CacheSlots.akyr ??= new(aknz))
            },

            {
                source.edl.dop(),
                new(source.edl, CacheSlots.akxt ??= new(akjy))
            },

            {
                source.ekg.dop(),
                new(source.ekg, CacheSlots.aksl ??= new(akdq))
            },

            {
                source.egj.dop(),
                new(source.egj, CacheSlots.aktr ??= new(akhx))
            },

            {
                source.egn.dop(),
                new(source.egn, CacheSlots.akud ??= new(akjf))
            },

            {
                source.ejz.dop(),
                new(source.ejz, CacheSlots.akuu ??= new(akpl))
            },

            {
                source.elq.dop(),
                new(source.elq, CacheSlots.akvs ??= new(aklc))
            },

            {
                source.eiq.dop(),
                new(source.eiq, CacheSlots.akuj ??= new(akjr))
            },

            {
                source.egx.dop(),
                new(source.egx, CacheSlots.akyl ??= new(akhz))
            },

            {
                source.ela.dop(),
                new(source.ela, CacheSlots.akvi ??= new(akjg))
            },

            {
                source.ejs.dop(),
                new(source.ejs, CacheSlots.akxf ??= new(akmc))
            },

            {
                source.eej.dop(),
                new(source.eej, CacheSlots.akxs ??= new(akfa))
            },

            {
                source.ehb.dop(),
                new(source.ehb, CacheSlots.aktd ??= new(akpp))
            },

            {
                source.ekd.dop(),
                new(source.ekd, CacheSlots.akuk ??= new(akim))
            },

            {
                source.egr.dop(),
                new(source.egr, CacheSlots.akwz ??= new(akih))
            },

            {
                source.efz.dop(),
                new(source.efz, CacheSlots.akvd ??= new(aknr))
            },

            {
                source.eem.dop(),
                new(source.eem, CacheSlots.akyp ??= new(akdz))
            },

            {
                source.ehr.dop(),
                new(source.ehr, CacheSlots.akse ??= new(akdp))
            },

            {
                source.edn.dop(),
                new(source.edn, CacheSlots.akwc ??= new(akcp))
            },

            {
                source.eis.dop(),
                new(source.eis, CacheSlots.akyu ??= new(akpf))
            },

            {
                source.egq.dop(),
                new(source.egq, CacheSlots.akyb ??= new(akkn))
            },

            {
                source.eez.dop(),
                new(source.eez, CacheSlots.akxh ??= new(aknb))
            },

            {
                source.ekq.dop(),
                new(source.ekq, CacheSlots.akvn ??= new(akon))
            },

            {
                source.ejx.dop(),
                new(source.ejx, CacheSlots.akyf ??= new(akmo))
            },

            {
                source.ehg.dop(),
                new(source.ehg, CacheSlots.akwh ??= new(akli))
            },

            {
                source.efq.dop(),
                new(source.efq, CacheSlots.aktz ??= new(akip))
            },

            {
                source.eeh.dop(),
                new(source.eeh, CacheSlots.akub ??= new(aknf))
            },

            {
                source.ega.dop(),
                new(source.ega, CacheSlots.akuc ??= new(akez))
            },

            {
                source.eek.dop(),
                new(source.eek, CacheSlots.aksp ??= new(akdv))
            },

            {
                source.eew.dop(),
                new(source.eew, CacheSlots.akwy ??= new(akhc))
            },

            {
                source.ejq.dop(),
                new(source.ejq, CacheSlots.akvm ??= new(akfz))
            },

            {
                source.eey.dop(),
                new(source.eey, CacheSlots.aktv ??= new(akpb))
            },

            {
                source.egm.dop(),
                new(source.egm, CacheSlots.akvl ??= new(akok))
            },

            {
                source.eel.dop(),
                new(source.eel, CacheSlots.akxl ??= new(akcc))
            },

            {
                source.edo.dop(),
                new(source.edo, CacheSlots.akue ??= new(akoy))
            },

            {
                source.eft.dop(),
                new(source.eft, CacheSlots.akra ??= new(akhu))
            },

            {
                source.ehe.dop(),
                new(source.ehe, CacheSlots.aksg ??= new(akch))
            },

            {
                source.egt.dop(),
                new(source.egt, CacheSlots.akws ??= new(akbz))
            },

            {
                source.eio.dop(),
                new(source.eio, CacheSlots.akye ??= new(akhj))
            },

            {
                source.ege.dop(),
                new(source.ege, CacheSlots.akte ??= new(akji))
            },

            {
                source.eff.dop(),
                new(source.eff, CacheSlots.akqz ??= new(akia))
            },

            {
                source.eeb.dop(),
                new(source.eeb, CacheSlots.akvo ??= new(akdg))
            },

            {
                source.eie.dop(),
                new(source.eie, CacheSlots.akvw ??= new(akpj))
            },

            {
                source.ejk.dop(),
                new(source.ejk, CacheSlots.akyd ??= new(akkt))
            },

            {
                source.eig.dop(),
                new(source.eig, CacheSlots.akxu ??= new(akmz))
            },

            {
                source.ehh.dop(),
                new(source.ehh, CacheSlots.akvt ??= new(aklh))
            },

            {
                source.eha.dop(),
                new(source.eha, CacheSlots.akrm ??= new(akda))
            },

            {
                source.eij.dop(),
                new(source.eij, CacheSlots.akug ??= new(akmp))
            },

            {
                source.egz.dop(),
                new(source.egz, CacheSlots.akxq ??= new(akgb))
            },

            {
                source.ejw.dop(),
                new(source.ejw, CacheSlots.akwa ??= new(akca))
            },

            {
                source.ehi.dop(),
                new(source.ehi, CacheSlots.akvp ??= new(akfh))
            },

            {
                source.efb.dop(),
                new(source.efb, CacheSlots.akxo ??= new(akjj))
            },

            {
                source.eec.dop(),
                new(source.eec, CacheSlots.akui ??= new(akhk))
            },

            {
                source.egk.dop(),
                new(source.egk, CacheSlots.akwd ??= new(akoc))
            },

            {
                source.ekx.dop(),
                new(source.ekx, CacheSlots.aksz ??= new(akir))
            },

            {
                source.ehc.dop(),
                new(source.ehc, CacheSlots.akwm ??= new(akmk))
            },

            {
                source.eji.dop(),
                new(source.eji, CacheSlots.akww ??= new(akcw))
            },

            {
                source.eht.dop(),
                new(source.eht, CacheSlots.akwr ??= new(akgt))
            },

            {
                source.efm.dop(),
                new(source.efm, CacheSlots.aksy ??= new(akhi))
            },

            {
                source.ejv.dop(),
                new(source.ejv, CacheSlots.akvu ??= new(akjh))
            },

            {
                source.elr.dop(),
                new(source.elr, CacheSlots.akto ??= new(akek))
            },

            {
                source.edz.dop(),
                new(source.edz, CacheSlots.akyg ??= new(akos))
            },

            {
                source.eje.dop(),
                new(source.eje, CacheSlots.aktl ??= new(akds))
            },

            {
                source.een.dop(),
                new(source.een, CacheSlots.akwo ??= new(aklp))
            },

            {
                source.efx.dop(),
                new(source.efx, CacheSlots.akwv ??= new(akkq))
            },

            {
                source.egu.dop(),
                new(source.egu, CacheSlots.aksv ??= new(akid))
            },

            {
                source.edv.dop(),
                new(source.edv, CacheSlots.akrd ??= new(akdu))
            },

            {
                source.efk.dop(),
                new(source.efk, CacheSlots.akxz ??= new(akgg))
            },

            {
                source.efw.dop(),
                new(source.efw, CacheSlots.akth ??= new(akoh))
            },

            {
                source.ehq.dop(),
                new(source.ehq, CacheSlots.aksd ??= new(akfm))
            },

            {
                source.elh.dop(),
                new(source.elh, CacheSlots.aksj ??= new(akib))
            },

            {
                source.ejy.dop(),
                new(source.ejy, CacheSlots.aktu ??= new(akhh))
            },

            {
                source.ekj.dop(),
                new(source.ekj, CacheSlots.akre ??= new(aknm))
            }
        };
        // The dictionary is handed to the caller without being copied. The TableEntry values
        // inside it refer to the shared CacheSlots objects, so those slot objects are not owned
        // only by this map.
        return entries;
    }
}
