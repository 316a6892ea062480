/*
 * Builds a lookup from integer keys to dod entries. For each of 205 members read off a bj
 * instance, the member's eoe() result becomes the key, and the value pairs that same member with
 * one of this class's ak-prefixed static members. BuildTable does all the work in one pass and
 * returns a new dictionary on every call, so nothing here is cached or shared between calls.
 * Because each key is computed from the object stored in its entry, a key found in the table leads
 * back to the member that produced it.
 */
using System.Collections.Generic;

internal sealed partial class DispatchTable
{
    /// <summary>
    /// Static, so every ak-prefixed name passed to the dod constructors below must be a static
    /// member, a constant or a static method of DispatchTable, because instance members cannot be
    /// referenced here. The dictionary stays local until the return, so a build that throws leaves
    /// no partly filled table visible to callers.
    /// </summary>
    private static Dictionary<int, dod> BuildTable(bj source)
    {
        // The initial capacity of 256 is above the 205 entries added below, so the dictionary does
        // not resize while filling. Adding more than 51 further entries would only cause an
        // automatic resize, not an error.
        var dict = new Dictionary<int, dod>(256);

        // Add is used rather than the indexer. If eoe() returns a key already in the table, Add
        // throws ArgumentException and the whole build fails, whereas assignment through the
        // indexer would silently replace the earlier entry. Keys therefore must be distinct across
        // all 205 members.
        dict.Add(source.ech.eoe(), new dod(source.ech, akhp));
        dict.Add(source.ecl.eoe(), new dod(source.ecl, akpx));
        dict.Add(source.een.eoe(), new dod(source.een, akgw));
        dict.Add(source.eay.eoe(), new dod(source.eay, aklf));
        dict.Add(source.eae.eoe(), new dod(source.eae, akgu));
        dict.Add(source.dze.eoe(), new dod(source.dze, akns));
        dict.Add(source.ebj.eoe(), new dod(source.ebj, akrc));
        dict.Add(source.dzn.eoe(), new dod(source.dzn, akkh));
        dict.Add(source.ecn.eoe(), new dod(source.ecn, akjp));
        dict.Add(source.eck.eoe(), new dod(source.eck, akkj));
        dict.Add(source.ecr.eoe(), new dod(source.ecr, akje));
        dict.Add(source.dzb.eoe(), new dod(source.dzb, akiw));
        dict.Add(source.eav.eoe(), new dod(source.eav, akpm));
        dict.Add(source.ede.eoe(), new dod(source.ede, aksa));
        dict.Add(source.efq.eoe(), new dod(source.efq, akjf));
        dict.Add(source.ebp.eoe(), new dod(source.ebp, aknw));
        dict.Add(source.efx.eoe(), new dod(source.efx, akrk));
        dict.Add(source.edw.eoe(), new dod(source.edw, akjl));
        dict.Add(source.efw.eoe(), new dod(source.efw, akps));
        dict.Add(source.edr.eoe(), new dod(source.edr, akkr));
        dict.Add(source.eea.eoe(), new dod(source.eea, akie));
        dict.Add(source.dzg.eoe(), new dod(source.dzg, akrl));
        dict.Add(source.ebq.eoe(), new dod(source.ebq, akip));
        dict.Add(source.eaj.eoe(), new dod(source.eaj, akmb));
        dict.Add(source.efs.eoe(), new dod(source.efs, akmc));
        dict.Add(source.ecg.eoe(), new dod(source.ecg, akhy));
        dict.Add(source.efk.eoe(), new dod(source.efk, akgr));
        dict.Add(source.dzr.eoe(), new dod(source.dzr, akte));
        dict.Add(source.eet.eoe(), new dod(source.eet, akjc));
        dict.Add(source.ecb.eoe(), new dod(source.ecb, akog));
        // The key is an int copied into the dictionary at Add time. If eoe() on a member would
        // later return a different value, the stored key stays at the value computed here.
        dict.Add(source.ecc.eoe(), new dod(source.ecc, akqe));
        dict.Add(source.eeo.eoe(), new dod(source.eeo, akis));
        dict.Add(source.efo.eoe(), new dod(source.efo, aksx));
        dict.Add(source.eaf.eoe(), new dod(source.eaf, akhc));
        dict.Add(source.dzl.eoe(), new dod(source.dzl, akti));
        dict.Add(source.eed.eoe(), new dod(source.eed, aktt));
        dict.Add(source.eam.eoe(), new dod(source.eam, aktj));
        dict.Add(source.efa.eoe(), new dod(source.efa, akom));
        dict.Add(source.dyv.eoe(), new dod(source.dyv, akst));
        dict.Add(source.eat.eoe(), new dod(source.eat, akmg));
        dict.Add(source.eek.eoe(), new dod(source.eek, aknn));
        dict.Add(source.ebc.eoe(), new dod(source.ebc, akjs));
        dict.Add(source.ebi.eoe(), new dod(source.ebi, akjh));
        dict.Add(source.efu.eoe(), new dod(source.efu, akhr));
        dict.Add(source.dzc.eoe(), new dod(source.dzc, aknl));
        dict.Add(source.eel.eoe(), new dod(source.eel, aksi));
        dict.Add(source.ecf.eoe(), new dod(source.ecf, akqj));
        dict.Add(source.eai.eoe(), new dod(source.eai, aktz));
        dict.Add(source.ebo.eoe(), new dod(source.ebo, akso));
        dict.Add(source.eez.eoe(), new dod(source.eez, akhl));
        // Entries go in one after another in this listed order. On a key clash, the exception
        // surfaces at the later of the two colliding Add calls, which points at the second member
        // rather than the first.
        dict.Add(source.eeh.eoe(), new dod(source.eeh, akoe));
        dict.Add(source.eci.eoe(), new dod(source.eci, akjz));
        dict.Add(source.egr.eoe(), new dod(source.egr, aknx));
        dict.Add(source.dyw.eoe(), new dod(source.dyw, aksl));
        dict.Add(source.eej.eoe(), new dod(source.eej, akjn));
        dict.Add(source.eby.eoe(), new dod(source.eby, akki));
        dict.Add(source.ecs.eoe(), new dod(source.ecs, akqf));
        dict.Add(source.edq.eoe(), new dod(source.edq, akrv));
        dict.Add(source.dyr.eoe(), new dod(source.dyr, akoo));
        dict.Add(source.eei.eoe(), new dod(source.eei, aklk));
        dict.Add(source.dzt.eoe(), new dod(source.dzt, aksy));
        dict.Add(source.ebv.eoe(), new dod(source.ebv, akma));
        dict.Add(source.eab.eoe(), new dod(source.eab, akit));
        dict.Add(source.ecu.eoe(), new dod(source.ecu, akov));
        dict.Add(source.efv.eoe(), new dod(source.efv, akhh));
        dict.Add(source.egs.eoe(), new dod(source.egs, akkb));
        dict.Add(source.eac.eoe(), new dod(source.eac, akkw));
        dict.Add(source.egg.eoe(), new dod(source.egg, akob));
        dict.Add(source.efz.eoe(), new dod(source.efz, aknh));
        dict.Add(source.ebw.eoe(), new dod(source.ebw, akqs));
        // If any of these member accesses or eoe() calls throws, the exception leaves BuildTable
        // immediately, and entries after the failing line are never added.
        dict.Add(source.ect.eoe(), new dod(source.ect, akoi));
        dict.Add(source.ebl.eoe(), new dod(source.ebl, akir));
        dict.Add(source.ebt.eoe(), new dod(source.ebt, akgp));
        dict.Add(source.eef.eoe(), new dod(source.eef, akjm));
        dict.Add(source.edu.eoe(), new dod(source.edu, akpg));
        dict.Add(source.eaq.eoe(), new dod(source.eaq, akhg));
        dict.Add(source.eah.eoe(), new dod(source.eah, akpw));
        dict.Add(source.ece.eoe(), new dod(source.ece, akmh));
        dict.Add(source.efp.eoe(), new dod(source.efp, akid));
        dict.Add(source.eal.eoe(), new dod(source.eal, aktw));
        dict.Add(source.eao.eoe(), new dod(source.eao, akqv));
        dict.Add(source.egb.eoe(), new dod(source.egb, aktd));
        dict.Add(source.edt.eoe(), new dod(source.edt, aklj));
        dict.Add(source.ebs.eoe(), new dod(source.ebs, aksm));
        dict.Add(source.eft.eoe(), new dod(source.eft, akmn));
        dict.Add(source.eaw.eoe(), new dod(source.eaw, akre));
        dict.Add(source.edx.eoe(), new dod(source.edx, akig));
        dict.Add(source.dza.eoe(), new dod(source.dza, akoc));
        dict.Add(source.egq.eoe(), new dod(source.egq, akty));
        dict.Add(source.ebe.eoe(), new dod(source.ebe, akme));
        // The member appears twice on each line, once to compute the key and once inside the dod.
        // Keeping both references on the same member is what ties a key to the object it was
        // computed from. Changing only one of them breaks that pairing without any compile error.
        dict.Add(source.eaz.eoe(), new dod(source.eaz, akny));
        dict.Add(source.ecz.eoe(), new dod(source.ecz, akhv));
        dict.Add(source.eaa.eoe(), new dod(source.eaa, akmz));
        dict.Add(source.eca.eoe(), new dod(source.eca, akln));
        dict.Add(source.dzq.eoe(), new dod(source.dzq, akju));
        dict.Add(source.dys.eoe(), new dod(source.dys, akqp));
        dict.Add(source.eex.eoe(), new dod(source.eex, aklt));
        dict.Add(source.ecv.eoe(), new dod(source.ecv, akku));
        dict.Add(source.eds.eoe(), new dod(source.eds, aknu));
        dict.Add(source.ebr.eoe(), new dod(source.ebr, aklv));
        dict.Add(source.egt.eoe(), new dod(source.egt, akpb));
        dict.Add(source.eco.eoe(), new dod(source.eco, akro));
        dict.Add(source.edf.eoe(), new dod(source.edf, akmu));
        dict.Add(source.edm.eoe(), new dod(source.edm, akpf));
        dict.Add(source.efr.eoe(), new dod(source.efr, akqd));
        dict.Add(source.edc.eoe(), new dod(source.edc, aktr));
        dict.Add(source.eev.eoe(), new dod(source.eev, akpi));
        dict.Add(source.eap.eoe(), new dod(source.eap, akta));
        dict.Add(source.eey.eoe(), new dod(source.eey, akkt));
        dict.Add(source.ebu.eoe(), new dod(source.ebu, aksq));
        dict.Add(source.efm.eoe(), new dod(source.efm, akrb));
        dict.Add(source.ecq.eoe(), new dod(source.ecq, akhe));
        dict.Add(source.dzx.eoe(), new dod(source.dzx, akol));
        dict.Add(source.ebf.eoe(), new dod(source.ebf, akon));
        dict.Add(source.edy.eoe(), new dod(source.edy, akhq));
        dict.Add(source.eax.eoe(), new dod(source.eax, akgv));
        dict.Add(source.efg.eoe(), new dod(source.efg, aktv));
        dict.Add(source.eag.eoe(), new dod(source.eag, akoj));
        dict.Add(source.edh.eoe(), new dod(source.edh, akub));
        dict.Add(source.ecx.eoe(), new dod(source.ecx, akrz));
        // Duplicate detection covers only keys. Two different members may share the same
        // ak-prefixed second argument without any error, since values in a Dictionary need not be
        // unique.
        dict.Add(source.dzo.eoe(), new dod(source.dzo, akiy));
        dict.Add(source.edb.eoe(), new dod(source.edb, akkm));
        dict.Add(source.efl.eoe(), new dod(source.efl, akhx));
        dict.Add(source.ean.eoe(), new dod(source.ean, akqh));
        dict.Add(source.eda.eoe(), new dod(source.eda, akim));
        dict.Add(source.ecm.eoe(), new dod(source.ecm, akoq));
        dict.Add(source.egn.eoe(), new dod(source.egn, akhs));
        dict.Add(source.egp.eoe(), new dod(source.egp, akib));
        dict.Add(source.dyp.eoe(), new dod(source.dyp, akne));
        dict.Add(source.egc.eoe(), new dod(source.egc, akrd));
        dict.Add(source.ebh.eoe(), new dod(source.ebh, aktl));
        dict.Add(source.dzd.eoe(), new dod(source.dzd, aktx));
        dict.Add(source.ebb.eoe(), new dod(source.ebb, akke));
        dict.Add(source.dzw.eoe(), new dod(source.dzw, akpq));
        dict.Add(source.dzf.eoe(), new dod(source.dzf, akhu));
        dict.Add(source.eak.eoe(), new dod(source.eak, akpk));
        dict.Add(source.efn.eoe(), new dod(source.efn, akjq));
        dict.Add(source.egf.eoe(), new dod(source.egf, akrn));
        dict.Add(source.ead.eoe(), new dod(source.ead, akko));
        dict.Add(source.eff.eoe(), new dod(source.eff, akgq));
        // To change what a member maps to, edit only the second constructor argument. The key
        // stays the same because it is computed solely from the member.
        dict.Add(source.efh.eoe(), new dod(source.efh, aktb));
        dict.Add(source.ear.eoe(), new dod(source.ear, akod));
        dict.Add(source.eeu.eoe(), new dod(source.eeu, akha));
        dict.Add(source.edd.eoe(), new dod(source.edd, akot));
        dict.Add(source.eer.eoe(), new dod(source.eer, akgi));
        dict.Add(source.edl.eoe(), new dod(source.edl, akop));
        dict.Add(source.ecp.eoe(), new dod(source.ecp, aksh));
        dict.Add(source.dyu.eoe(), new dod(source.dyu, akmd));
        dict.Add(source.egh.eoe(), new dod(source.egh, akqb));
        dict.Add(source.edv.eoe(), new dod(source.edv, akpt));
        dict.Add(source.efe.eoe(), new dod(source.efe, akng));
        dict.Add(source.eba.eoe(), new dod(source.eba, akld));
        dict.Add(source.ecd.eoe(), new dod(source.ecd, akmo));
        dict.Add(source.eem.eoe(), new dod(source.eem, aksf));
        dict.Add(source.edz.eoe(), new dod(source.edz, akmw));
        dict.Add(source.egi.eoe(), new dod(source.egi, akgm));
        dict.Add(source.ees.eoe(), new dod(source.ees, akhf));
        dict.Add(source.ebm.eoe(), new dod(source.ebm, akmf));
        dict.Add(source.ebk.eoe(), new dod(source.ebk, akok));
        dict.Add(source.dzz.eoe(), new dod(source.dzz, aklb));
        dict.Add(source.dzm.eoe(), new dod(source.dzm, akqc));
        dict.Add(source.edi.eoe(), new dod(source.edi, aklm));
        dict.Add(source.edg.eoe(), new dod(source.edg, akic));
        dict.Add(source.edn.eoe(), new dod(source.edn, aksk));
        dict.Add(source.eew.eoe(), new dod(source.eew, akts));
        dict.Add(source.egj.eoe(), new dod(source.egj, akho));
        dict.Add(source.ebd.eoe(), new dod(source.ebd, akor));
        dict.Add(source.dzv.eoe(), new dod(source.dzv, aknf));
        dict.Add(source.eep.eoe(), new dod(source.eep, akmm));
        dict.Add(source.efb.eoe(), new dod(source.efb, akkp));
        // eoe() runs once per entry during the build, so 205 calls in total for one table. Any
        // cost or side effect of eoe() is paid again each time BuildTable is called, since nothing
        // is cached.
        dict.Add(source.edj.eoe(), new dod(source.edj, akpz));
        dict.Add(source.eas.eoe(), new dod(source.eas, akio));
        dict.Add(source.eec.eoe(), new dod(source.eec, akmv));
        dict.Add(source.efj.eoe(), new dod(source.efj, aknv));
        dict.Add(source.dzs.eoe(), new dod(source.dzs, aknk));
        dict.Add(source.efy.eoe(), new dod(source.efy, aklg));
        dict.Add(source.egm.eoe(), new dod(source.egm, akkv));
        dict.Add(source.ecw.eoe(), new dod(source.ecw, akle));
        dict.Add(source.edk.eoe(), new dod(source.edk, akrq));
        dict.Add(source.dyy.eoe(), new dod(source.dyy, akoh));
        dict.Add(source.eeb.eoe(), new dod(source.eeb, akna));
        dict.Add(source.egk.eoe(), new dod(source.egk, aktk));
        dict.Add(source.ege.eoe(), new dod(source.ege, akto));
        dict.Add(source.dyt.eoe(), new dod(source.dyt, akgs));
        dict.Add(source.dzh.eoe(), new dod(source.dzh, akpr));
        dict.Add(source.dzj.eoe(), new dod(source.dzj, aksg));
        dict.Add(source.efc.eoe(), new dod(source.efc, aksr));
        dict.Add(source.dzu.eoe(), new dod(source.dzu, akua));
        dict.Add(source.ebz.eoe(), new dod(source.ebz, aknc));
        dict.Add(source.dzi.eoe(), new dod(source.dzi, akja));
        // The dictionary uses the default int equality comparer, so keys are matched by exact
        // integer value. Negative values and zero are ordinary keys like any other.
        dict.Add(source.ebg.eoe(), new dod(source.ebg, akqo));
        dict.Add(source.eee.eoe(), new dod(source.eee, akmr));
        dict.Add(source.ebn.eoe(), new dod(source.ebn, akni));
        dict.Add(source.ecy.eoe(), new dod(source.ecy, aknz));
        dict.Add(source.dzk.eoe(), new dod(source.dzk, akgk));
        dict.Add(source.dyo.eoe(), new dod(source.dyo, akmj));
        dict.Add(source.egl.eoe(), new dod(source.egl, akkn));
        dict.Add(source.dyx.eoe(), new dod(source.dyx, akhm));
        dict.Add(source.eeq.eoe(), new dod(source.eeq, akgo));
        dict.Add(source.dyn.eoe(), new dod(source.dyn, akph));
        dict.Add(source.dym.eoe(), new dod(source.dym, aksj));
        dict.Add(source.dzy.eoe(), new dod(source.dzy, akrp));
        dict.Add(source.dyq.eoe(), new dod(source.dyq, akou));
        dict.Add(source.dyz.eoe(), new dod(source.dyz, akls));
        // This is the last of the 205 entries. A new mapping can be appended after this line as
        // long as its member yields a key not already produced by an earlier eoe() call.
        dict.Add(source.ebx.eoe(), new dod(source.ebx, akqa));
        // Returns the freshly built dictionary, holding 205 entries when no Add threw. The caller
        // receives the only reference, and BuildTable keeps none.
        return dict;
    }
}
