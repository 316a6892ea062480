/*
 * Builds a lookup table that maps an integer, got from duj() on each of many members of a bh, to a
 * dlo built from that same member and a dlw around a handler method named on the same row. Each
 * dlw is created only the first time its row runs. It is then kept in a static field of dlx, so
 * later calls reuse the same delegate instances while still building a new dictionary and new dlo
 * objects. The table's contents come entirely from the fixed list of rows. No loop or input other
 * than a decides the keys or the pairing.
 */
using System.Collections.Generic;

namespace Cantabile;

internal sealed partial class dje_q3ACJ8BEVQQC65E6TB3LQLDW2VJQAT74JY6L9BCTQGRCC336Z23WA_ejd
{
    /// <summary>
    /// Reads each listed member of a once per call, so a null a makes the first row throw
    /// NullReferenceException before any result exists. Entries go in through Dictionary.Add, so if
    /// two members give the same duj() value, Add throws ArgumentException and no dictionary
    /// reaches the caller. When every key is distinct, the result holds 205 entries.
    /// </summary>
    static Dictionary<int, dlo> akon(bh a)
    {
        // The capacity of 256 is above the 205 rows added below: 50 up to the a.ebu row and 155
        // from the a.ebr row on. The table therefore never has to grow while it is filled. Room
        // remains for 51 more rows before a resize, and a resize would change only speed, not the
        // result.
        Dictionary<int, dlo> o = new Dictionary<int, dlo>(256);
        // C# evaluates the Add arguments left to right, so duj() runs before the dlo or any dlw is
        // built. The ?? expression returns dlx.akvs when it is already set. When it is null, the
        // assignment stores a new dlw over akie, and the value of that assignment, the same
        // instance, is what the dlo receives. So the first call creates the delegate, and every
        // later call reuses it.
        o.Add(a.eat.duj(), new dlo(a.eat, dlx.akvs ?? (dlx.akvs = new dlw(akie))));
        // Every row follows this shape with its own member, dlx field and handler. When editing a
        // row, the field tested by ?? and the field assigned must be the same name. If they
        // differ, the tested field stays null and a new dlw is built on every call, while the
        // assigned field may overwrite a delegate that another row reads.
        o.Add(a.efy.duj(), new dlo(a.efy, dlx.alab ?? (dlx.alab = new dlw(akqq))));
        o.Add(a.eez.duj(), new dlo(a.eez, dlx.akud ?? (dlx.akud = new dlw(akkb))));
        o.Add(a.ecy.duj(), new dlo(a.ecy, dlx.akvc ?? (dlx.akvc = new dlw(akqz))));
        o.Add(a.eid.duj(), new dlo(a.eid, dlx.akxs ?? (dlx.akxs = new dlw(aknt))));
        o.Add(a.ehx.duj(), new dlo(a.ehx, dlx.akxd ?? (dlx.akxd = new dlw(akqr))));
        o.Add(a.edj.duj(), new dlo(a.edj, dlx.albf ?? (dlx.albf = new dlw(aksc))));
        o.Add(a.ebe.duj(), new dlo(a.ebe, dlx.akts ?? (dlx.akts = new dlw(aknw))));
        o.Add(a.eel.duj(), new dlo(a.eel, dlx.akwk ?? (dlx.akwk = new dlw(akky))));
        o.Add(a.eew.duj(), new dlo(a.eew, dlx.aktq ?? (dlx.aktq = new dlw(aksb))));
        o.Add(a.edx.duj(), new dlo(a.edx, dlx.alax ?? (dlx.alax = new dlw(aket))));
        o.Add(a.ead.duj(), new dlo(a.ead, dlx.akzq ?? (dlx.akzq = new dlw(akfi))));
        o.Add(a.efl.duj(), new dlo(a.efl, dlx.akxc ?? (dlx.akxc = new dlw(akrq))));
        o.Add(a.egq.duj(), new dlo(a.egq, dlx.akvf ?? (dlx.akvf = new dlw(akmf))));
        o.Add(a.eaz.duj(), new dlo(a.eaz, dlx.akwz ?? (dlx.akwz = new dlw(akfp))));
        o.Add(a.ehu.duj(), new dlo(a.ehu, dlx.akuf ?? (dlx.akuf = new dlw(akge))));
        o.Add(a.ebf.duj(), new dlo(a.ebf, dlx.akxr ?? (dlx.akxr = new dlw(akkn))));
        o.Add(a.ego.duj(), new dlo(a.ego, dlx.akwf ?? (dlx.akwf = new dlw(akjw))));
        o.Add(a.eca.duj(), new dlo(a.eca, dlx.akzv ?? (dlx.akzv = new dlw(akis))));
        // Each dlx field is static and is set as soon as its row runs. An exception on a later
        // row, such as a repeated key, therefore still leaves the fields set by earlier rows in
        // place. The next call reuses those delegates and creates only the ones it had not reached
        // before.
        o.Add(a.ech.duj(), new dlo(a.ech, dlx.alam ?? (dlx.alam = new dlw(akjc))));
        o.Add(a.ecm.duj(), new dlo(a.ecm, dlx.akut ?? (dlx.akut = new dlw(akkj))));
        o.Add(a.efu.duj(), new dlo(a.efu, dlx.akyk ?? (dlx.akyk = new dlw(akid))));
        o.Add(a.eex.duj(), new dlo(a.eex, dlx.akxa ?? (dlx.akxa = new dlw(akkt))));
        o.Add(a.efs.duj(), new dlo(a.efs, dlx.akzb ?? (dlx.akzb = new dlw(akih))));
        o.Add(a.edc.duj(), new dlo(a.edc, dlx.akuc ?? (dlx.akuc = new dlw(akjk))));
        o.Add(a.ebc.duj(), new dlo(a.ebc, dlx.akyb ?? (dlx.akyb = new dlw(akrt))));
        o.Add(a.edk.duj(), new dlo(a.edk, dlx.alac ?? (dlx.alac = new dlw(aklz))));
        o.Add(a.egu.duj(), new dlo(a.egu, dlx.akyu ?? (dlx.akyu = new dlw(akiv))));
        o.Add(a.egz.duj(), new dlo(a.egz, dlx.akuo ?? (dlx.akuo = new dlw(akhe))));
        o.Add(a.eem.duj(), new dlo(a.eem, dlx.akyn ?? (dlx.akyn = new dlw(aksd))));
        o.Add(a.ehc.duj(), new dlo(a.ehc, dlx.akwj ?? (dlx.akwj = new dlw(akkf))));
        o.Add(a.eav.duj(), new dlo(a.eav, dlx.akxf ?? (dlx.akxf = new dlw(akfn))));
        o.Add(a.eck.duj(), new dlo(a.eck, dlx.alan ?? (dlx.alan = new dlw(akly))));
        o.Add(a.ehq.duj(), new dlo(a.ehq, dlx.akxq ?? (dlx.akxq = new dlw(akql))));
        // Each dlo is built from the member and the delegate together. Whatever a caller later
        // finds under a key therefore came from this one row, with no second read of a needed to
        // pair them.
        o.Add(a.ehp.duj(), new dlo(a.ehp, dlx.akvk ?? (dlx.akvk = new dlw(akrm))));
        o.Add(a.ebm.duj(), new dlo(a.ebm, dlx.akzn ?? (dlx.akzn = new dlw(akqy))));
        o.Add(a.egc.duj(), new dlo(a.egc, dlx.akyg ?? (dlx.akyg = new dlw(aklv))));
        o.Add(a.efq.duj(), new dlo(a.efq, dlx.alav ?? (dlx.alav = new dlw(akjz))));
        o.Add(a.ebt.duj(), new dlo(a.ebt, dlx.alaa ?? (dlx.alaa = new dlw(akjf))));
        o.Add(a.eeh.duj(), new dlo(a.eeh, dlx.akzr ?? (dlx.akzr = new dlw(akkq))));
        o.Add(a.efc.duj(), new dlo(a.efc, dlx.alal ?? (dlx.alal = new dlw(akfm))));
        o.Add(a.eei.duj(), new dlo(a.eei, dlx.akzm ?? (dlx.akzm = new dlw(akml))));
        o.Add(a.edt.duj(), new dlo(a.edt, dlx.akyz ?? (dlx.akyz = new dlw(akqx))));
        o.Add(a.een.duj(), new dlo(a.een, dlx.akvz ?? (dlx.akvz = new dlw(akja))));
        o.Add(a.eha.duj(), new dlo(a.eha, dlx.aktx ?? (dlx.aktx = new dlw(akqk))));
        o.Add(a.ebb.duj(), new dlo(a.ebb, dlx.akze ?? (dlx.akze = new dlw(akgv))));
        o.Add(a.eeu.duj(), new dlo(a.eeu, dlx.akzp ?? (dlx.akzp = new dlw(akfy))));
        o.Add(a.egh.duj(), new dlo(a.egh, dlx.aktz ?? (dlx.aktz = new dlw(akqf))));
        o.Add(a.efz.duj(), new dlo(a.efz, dlx.albd ?? (dlx.albd = new dlw(aklg))));
        o.Add(a.ebu.duj(), new dlo(a.ebu, dlx.akwa ?? (dlx.akwa = new dlw(akmg))));
        // On this line both the key and the item stored in the dlo come from a.ebr. The
        // cached delegate in albg is separate from the one in albf used with a.edj above.
        o.Add(a.ebr.duj(), new dlo(a.ebr, dlx.albg ?? (dlx.albg = new dlw(akli))));
        // Row order decides which row fails when two members share a key. The later Add throws,
        // and the rows after it, including their delegate caching, never run on that call.
        o.Add(a.eic.duj(), new dlo(a.eic, dlx.akya ?? (dlx.akya = new dlw(aklo))));
        o.Add(a.edy.duj(), new dlo(a.edy, dlx.akuw ?? (dlx.akuw = new dlw(akfe))));
        o.Add(a.ecq.duj(), new dlo(a.ecq, dlx.akwg ?? (dlx.akwg = new dlw(akmj))));
        o.Add(a.eai.duj(), new dlo(a.eai, dlx.akys ?? (dlx.akys = new dlw(akpd))));
        o.Add(a.egr.duj(), new dlo(a.egr, dlx.akxw ?? (dlx.akxw = new dlw(akil))));
        o.Add(a.efp.duj(), new dlo(a.efp, dlx.akug ?? (dlx.akug = new dlw(akib))));
        o.Add(a.egg.duj(), new dlo(a.egg, dlx.akwx ?? (dlx.akwx = new dlw(akin))));
        o.Add(a.ecj.duj(), new dlo(a.ecj, dlx.akzc ?? (dlx.akzc = new dlw(akpc))));
        o.Add(a.ebi.duj(), new dlo(a.ebi, dlx.akzx ?? (dlx.akzx = new dlw(akgz))));
        o.Add(a.eeo.duj(), new dlo(a.eeo, dlx.akwh ?? (dlx.akwh = new dlw(akpk))));
        o.Add(a.ebg.duj(), new dlo(a.ebg, dlx.akux ?? (dlx.akux = new dlw(akld))));
        o.Add(a.eec.duj(), new dlo(a.eec, dlx.akxl ?? (dlx.akxl = new dlw(akqh))));
        o.Add(a.efo.duj(), new dlo(a.efo, dlx.albb ?? (dlx.albb = new dlw(akga))));
        o.Add(a.ebl.duj(), new dlo(a.ebl, dlx.aktu ?? (dlx.aktu = new dlw(akna))));
        o.Add(a.ear.duj(), new dlo(a.ear, dlx.akzy ?? (dlx.akzy = new dlw(akgy))));
        o.Add(a.ecr.duj(), new dlo(a.ecr, dlx.akui ?? (dlx.akui = new dlw(akiu))));
        // A lookup by integer finds an entry only when the integer equals the duj() value computed
        // on that row. Any change in what duj() returns for a member therefore moves that member's
        // entry to a different key.
        o.Add(a.ecb.duj(), new dlo(a.ecb, dlx.akyj ?? (dlx.akyj = new dlw(akkz))));
        o.Add(a.eho.duj(), new dlo(a.eho, dlx.akwp ?? (dlx.akwp = new dlw(akfo))));
        o.Add(a.eba.duj(), new dlo(a.eba, dlx.akwo ?? (dlx.akwo = new dlw(akif))));
        o.Add(a.ehm.duj(), new dlo(a.ehm, dlx.akuu ?? (dlx.akuu = new dlw(akhc))));
        o.Add(a.ecd.duj(), new dlo(a.ecd, dlx.akvg ?? (dlx.akvg = new dlw(aknq))));
        o.Add(a.ees.duj(), new dlo(a.ees, dlx.akxt ?? (dlx.akxt = new dlw(akkk))));
        o.Add(a.egi.duj(), new dlo(a.egi, dlx.akwc ?? (dlx.akwc = new dlw(akkg))));
        o.Add(a.edd.duj(), new dlo(a.edd, dlx.akzh ?? (dlx.akzh = new dlw(akmr))));
        o.Add(a.egn.duj(), new dlo(a.egn, dlx.akvw ?? (dlx.akvw = new dlw(aksg))));
        o.Add(a.eci.duj(), new dlo(a.eci, dlx.akzd ?? (dlx.akzd = new dlw(akfx))));
        o.Add(a.eac.duj(), new dlo(a.eac, dlx.akyq ?? (dlx.akyq = new dlw(akhl))));
        o.Add(a.eej.duj(), new dlo(a.eej, dlx.akwt ?? (dlx.akwt = new dlw(akhb))));
        o.Add(a.eev.duj(), new dlo(a.eev, dlx.alaj ?? (dlx.alaj = new dlw(akrs))));
        o.Add(a.eae.duj(), new dlo(a.eae, dlx.akve ?? (dlx.akve = new dlw(aknj))));
        o.Add(a.efj.duj(), new dlo(a.efj, dlx.akto ?? (dlx.akto = new dlw(akou))));
        o.Add(a.ebz.duj(), new dlo(a.ebz, dlx.akwv ?? (dlx.akwv = new dlw(akqt))));
        o.Add(a.eig.duj(), new dlo(a.eig, dlx.alap ?? (dlx.alap = new dlw(akrr))));
        o.Add(a.edz.duj(), new dlo(a.edz, dlx.akvn ?? (dlx.akvn = new dlw(akmv))));
        o.Add(a.ehn.duj(), new dlo(a.ehn, dlx.akwr ?? (dlx.akwr = new dlw(akol))));
        o.Add(a.edn.duj(), new dlo(a.edn, dlx.alat ?? (dlx.alat = new dlw(akks))));
        // To add a row, use a member whose duj() value is not yet present, a dlx field not used by
        // another row, and a handler that dlw accepts in its constructor. Reusing an existing dlx
        // field would hand the new row the delegate already cached for a different handler.
        o.Add(a.efn.duj(), new dlo(a.efn, dlx.alba ?? (dlx.alba = new dlw(akmx))));
        o.Add(a.ecv.duj(), new dlo(a.ecv, dlx.akzs ?? (dlx.akzs = new dlw(akke))));
        o.Add(a.egd.duj(), new dlo(a.egd, dlx.akzw ?? (dlx.akzw = new dlw(aksk))));
        o.Add(a.edp.duj(), new dlo(a.edp, dlx.akvq ?? (dlx.akvq = new dlw(akij))));
        o.Add(a.eih.duj(), new dlo(a.eih, dlx.akzg ?? (dlx.akzg = new dlw(aknx))));
        o.Add(a.eii.duj(), new dlo(a.eii, dlx.akyd ?? (dlx.akyd = new dlw(akha))));
        o.Add(a.edu.duj(), new dlo(a.edu, dlx.akzi ?? (dlx.akzi = new dlw(akni))));
        o.Add(a.ebs.duj(), new dlo(a.ebs, dlx.akus ?? (dlx.akus = new dlw(aknn))));
        o.Add(a.ecl.duj(), new dlo(a.ecl, dlx.akyx ?? (dlx.akyx = new dlw(aklm))));
        o.Add(a.eas.duj(), new dlo(a.eas, dlx.aktt ?? (dlx.aktt = new dlw(akki))));
        o.Add(a.ecs.duj(), new dlo(a.ecs, dlx.akyr ?? (dlx.akyr = new dlw(akjs))));
        o.Add(a.ecf.duj(), new dlo(a.ecf, dlx.akxh ?? (dlx.akxh = new dlw(akpe))));
        o.Add(a.eek.duj(), new dlo(a.eek, dlx.akvi ?? (dlx.akvi = new dlw(akle))));
        o.Add(a.egj.duj(), new dlo(a.egj, dlx.albc ?? (dlx.albc = new dlw(akiz))));
        o.Add(a.edm.duj(), new dlo(a.edm, dlx.aktw ?? (dlx.aktw = new dlw(akjl))));
        o.Add(a.ean.duj(), new dlo(a.ean, dlx.akwi ?? (dlx.akwi = new dlw(akpw))));
        o.Add(a.eda.duj(), new dlo(a.eda, dlx.akxg ?? (dlx.akxg = new dlw(akoa))));
        o.Add(a.edv.duj(), new dlo(a.edv, dlx.akvv ?? (dlx.akvv = new dlw(akla))));
        o.Add(a.ehd.duj(), new dlo(a.ehd, dlx.akyw ?? (dlx.akyw = new dlw(akip))));
        o.Add(a.efh.duj(), new dlo(a.efh, dlx.akyf ?? (dlx.akyf = new dlw(akjr))));
        o.Add(a.eet.duj(), new dlo(a.eet, dlx.akxo ?? (dlx.akxo = new dlw(akqm))));
        o.Add(a.efm.duj(), new dlo(a.efm, dlx.akyp ?? (dlx.akyp = new dlw(aklf))));
        o.Add(a.ebp.duj(), new dlo(a.ebp, dlx.akup ?? (dlx.akup = new dlw(akfh))));
        o.Add(a.ebo.duj(), new dlo(a.ebo, dlx.akwy ?? (dlx.akwy = new dlw(akgx))));
        o.Add(a.ege.duj(), new dlo(a.ege, dlx.akvr ?? (dlx.akvr = new dlw(akmw))));
        o.Add(a.ehk.duj(), new dlo(a.ehk, dlx.akyv ?? (dlx.akyv = new dlw(akor))));
        o.Add(a.eib.duj(), new dlo(a.eib, dlx.akyy ?? (dlx.akyy = new dlw(akps))));
        o.Add(a.egf.duj(), new dlo(a.egf, dlx.akur ?? (dlx.akur = new dlw(akof))));
        o.Add(a.ecw.duj(), new dlo(a.ecw, dlx.aktp ?? (dlx.aktp = new dlw(akqi))));
        o.Add(a.egl.duj(), new dlo(a.egl, dlx.akub ?? (dlx.akub = new dlw(aknm))));
        o.Add(a.ehs.duj(), new dlo(a.ehs, dlx.alaf ?? (dlx.alaf = new dlw(akpq))));
        o.Add(a.eeb.duj(), new dlo(a.eeb, dlx.akyt ?? (dlx.akyt = new dlw(akgn))));
        o.Add(a.egm.duj(), new dlo(a.egm, dlx.akwq ?? (dlx.akwq = new dlw(akir))));
        o.Add(a.ebj.duj(), new dlo(a.ebj, dlx.akwd ?? (dlx.akwd = new dlw(akgg))));
        o.Add(a.eco.duj(), new dlo(a.eco, dlx.akyh ?? (dlx.akyh = new dlw(akrh))));
        o.Add(a.ect.duj(), new dlo(a.ect, dlx.akzu ?? (dlx.akzu = new dlw(akpg))));
        o.Add(a.eaf.duj(), new dlo(a.eaf, dlx.akvb ?? (dlx.akvb = new dlw(akpa))));
        o.Add(a.eie.duj(), new dlo(a.eie, dlx.akuh ?? (dlx.akuh = new dlw(akri))));
        o.Add(a.ehi.duj(), new dlo(a.ehi, dlx.akxb ?? (dlx.akxb = new dlw(akhp))));
        o.Add(a.efw.duj(), new dlo(a.efw, dlx.alaw ?? (dlx.alaw = new dlw(akob))));
        // If several threads call this method at once, two of them can both see a null field and
        // each build a dlw. The last assignment stays in dlx for later calls, while each
        // dictionary already returned keeps whichever instance its own call obtained.
        o.Add(a.efd.duj(), new dlo(a.efd, dlx.akxj ?? (dlx.akxj = new dlw(akoh))));
        o.Add(a.eed.duj(), new dlo(a.eed, dlx.akwb ?? (dlx.akwb = new dlw(akra))));
        o.Add(a.eij.duj(), new dlo(a.eij, dlx.akws ?? (dlx.akws = new dlw(aknk))));
        o.Add(a.egw.duj(), new dlo(a.egw, dlx.aktm ?? (dlx.aktm = new dlw(akqw))));
        o.Add(a.eax.duj(), new dlo(a.eax, dlx.albe ?? (dlx.albe = new dlw(akno))));
        o.Add(a.eaq.duj(), new dlo(a.eaq, dlx.akuq ?? (dlx.akuq = new dlw(akrj))));
        o.Add(a.edo.duj(), new dlo(a.edo, dlx.akxx ?? (dlx.akxx = new dlw(akqd))));
        o.Add(a.edw.duj(), new dlo(a.edw, dlx.akzk ?? (dlx.akzk = new dlw(aksh))));
        o.Add(a.ega.duj(), new dlo(a.ega, dlx.alag ?? (dlx.alag = new dlw(akrv))));
        o.Add(a.ehl.duj(), new dlo(a.ehl, dlx.albi ?? (dlx.albi = new dlw(akom))));
        o.Add(a.eaw.duj(), new dlo(a.eaw, dlx.akum ?? (dlx.akum = new dlw(akju))));
        o.Add(a.ehw.duj(), new dlo(a.ehw, dlx.akww ?? (dlx.akww = new dlw(akqg))));
        o.Add(a.ecx.duj(), new dlo(a.ecx, dlx.akwe ?? (dlx.akwe = new dlw(akik))));
        o.Add(a.ebh.duj(), new dlo(a.ebh, dlx.akym ?? (dlx.akym = new dlw(akll))));
        o.Add(a.efg.duj(), new dlo(a.efg, dlx.akyi ?? (dlx.akyi = new dlw(akhv))));
        o.Add(a.ehe.duj(), new dlo(a.ehe, dlx.akzf ?? (dlx.akzf = new dlw(akii))));
        o.Add(a.ehy.duj(), new dlo(a.ehy, dlx.akwl ?? (dlx.akwl = new dlw(akic))));
        o.Add(a.eht.duj(), new dlo(a.eht, dlx.akzl ?? (dlx.akzl = new dlw(akrc))));
        o.Add(a.ebn.duj(), new dlo(a.ebn, dlx.akzj ?? (dlx.akzj = new dlw(akoi))));
        o.Add(a.ehh.duj(), new dlo(a.ehh, dlx.alad ?? (dlx.alad = new dlw(aknd))));
        // Keys are ints, so Add never meets a null key. A duplicate duj() value is the only way
        // Add itself rejects a row.
        o.Add(a.ebw.duj(), new dlo(a.ebw, dlx.alae ?? (dlx.alae = new dlw(akjm))));
        o.Add(a.egb.duj(), new dlo(a.egb, dlx.alai ?? (dlx.alai = new dlw(aknv))));
        o.Add(a.efb.duj(), new dlo(a.efb, dlx.akvp ?? (dlx.akvp = new dlw(akoq))));
        o.Add(a.eee.duj(), new dlo(a.eee, dlx.akxm ?? (dlx.akxm = new dlw(akov))));
        o.Add(a.ecn.duj(), new dlo(a.ecn, dlx.alak ?? (dlx.alak = new dlw(aknz))));
        o.Add(a.eao.duj(), new dlo(a.eao, dlx.akvu ?? (dlx.akvu = new dlw(akqs))));
        o.Add(a.eeg.duj(), new dlo(a.eeg, dlx.alaz ?? (dlx.alaz = new dlw(akjy))));
        o.Add(a.edr.duj(), new dlo(a.edr, dlx.akvd ?? (dlx.akvd = new dlw(akfz))));
        o.Add(a.eer.duj(), new dlo(a.eer, dlx.akzz ?? (dlx.akzz = new dlw(akhf))));
        o.Add(a.ecg.duj(), new dlo(a.ecg, dlx.akye ?? (dlx.akye = new dlw(akhn))));
        o.Add(a.eam.duj(), new dlo(a.eam, dlx.akuy ?? (dlx.akuy = new dlw(akrn))));
        o.Add(a.egs.duj(), new dlo(a.egs, dlx.akxk ?? (dlx.akxk = new dlw(akrx))));
        o.Add(a.ehg.duj(), new dlo(a.ehg, dlx.akua ?? (dlx.akua = new dlw(akqu))));
        o.Add(a.efk.duj(), new dlo(a.efk, dlx.akuk ?? (dlx.akuk = new dlw(akhs))));
        o.Add(a.egk.duj(), new dlo(a.egk, dlx.akva ?? (dlx.akva = new dlw(akpv))));
        o.Add(a.ehv.duj(), new dlo(a.ehv, dlx.akvh ?? (dlx.akvh = new dlw(akqn))));
        o.Add(a.ede.duj(), new dlo(a.ede, dlx.akxp ?? (dlx.akxp = new dlw(akko))));
        o.Add(a.ecc.duj(), new dlo(a.ecc, dlx.akwm ?? (dlx.akwm = new dlw(akro))));
        o.Add(a.eah.duj(), new dlo(a.eah, dlx.akxe ?? (dlx.akxe = new dlw(akow))));
        o.Add(a.edi.duj(), new dlo(a.edi, dlx.alaq ?? (dlx.alaq = new dlw(akgm))));
        // The ?? test only checks for null. If code elsewhere assigns a dlx field before this
        // method runs, that delegate is used here unchanged instead of one built over the handler
        // named on the row.
        o.Add(a.ece.duj(), new dlo(a.ece, dlx.akxy ?? (dlx.akxy = new dlw(aklx))));
        o.Add(a.eaj.duj(), new dlo(a.eaj, dlx.akvy ?? (dlx.akvy = new dlw(akng))));
        o.Add(a.ebd.duj(), new dlo(a.ebd, dlx.akzt ?? (dlx.akzt = new dlw(akhj))));
        o.Add(a.efe.duj(), new dlo(a.efe, dlx.akza ?? (dlx.akza = new dlw(akqa))));
        o.Add(a.edb.duj(), new dlo(a.edb, dlx.akuz ?? (dlx.akuz = new dlw(akgb))));
        o.Add(a.ecu.duj(), new dlo(a.ecu, dlx.akuv ?? (dlx.akuv = new dlw(akjh))));
        o.Add(a.egp.duj(), new dlo(a.egp, dlx.akty ?? (dlx.akty = new dlw(akhy))));
        o.Add(a.efx.duj(), new dlo(a.efx, dlx.akue ?? (dlx.akue = new dlw(akok))));
        o.Add(a.eff.duj(), new dlo(a.eff, dlx.akvo ?? (dlx.akvo = new dlw(akre))));
        o.Add(a.ehr.duj(), new dlo(a.ehr, dlx.akwn ?? (dlx.akwn = new dlw(akew))));
        o.Add(a.egy.duj(), new dlo(a.egy, dlx.akvl ?? (dlx.akvl = new dlw(akse))));
        o.Add(a.eag.duj(), new dlo(a.eag, dlx.aktn ?? (dlx.aktn = new dlw(aklu))));
        o.Add(a.edf.duj(), new dlo(a.edf, dlx.akwu ?? (dlx.akwu = new dlw(akpr))));
        o.Add(a.edq.duj(), new dlo(a.edq, dlx.alay ?? (dlx.alay = new dlw(aknh))));
        o.Add(a.egx.duj(), new dlo(a.egx, dlx.aktr ?? (dlx.aktr = new dlw(aknp))));
        o.Add(a.efr.duj(), new dlo(a.efr, dlx.akyl ?? (dlx.akyl = new dlw(aklp))));
        o.Add(a.eal.duj(), new dlo(a.eal, dlx.alau ?? (dlx.alau = new dlw(akqc))));
        o.Add(a.eep.duj(), new dlo(a.eep, dlx.akxu ?? (dlx.akxu = new dlw(akeu))));
        o.Add(a.edl.duj(), new dlo(a.edl, dlx.akvm ?? (dlx.akvm = new dlw(akit))));
        o.Add(a.ebx.duj(), new dlo(a.ebx, dlx.akxi ?? (dlx.akxi = new dlw(akoo))));
        o.Add(a.efv.duj(), new dlo(a.efv, dlx.alas ?? (dlx.alas = new dlw(akmb))));
        o.Add(a.ebk.duj(), new dlo(a.ebk, dlx.akun ?? (dlx.akun = new dlw(akoc))));
        o.Add(a.efi.duj(), new dlo(a.efi, dlx.akxn ?? (dlx.akxn = new dlw(aklk))));
        o.Add(a.efa.duj(), new dlo(a.efa, dlx.alah ?? (dlx.alah = new dlw(akjn))));
        o.Add(a.egt.duj(), new dlo(a.egt, dlx.alar ?? (dlx.alar = new dlw(akrd))));
        o.Add(a.ehz.duj(), new dlo(a.ehz, dlx.akul ?? (dlx.akul = new dlw(akhr))));
        o.Add(a.ehb.duj(), new dlo(a.ehb, dlx.akzo ?? (dlx.akzo = new dlw(akmy))));
        o.Add(a.ebq.duj(), new dlo(a.ebq, dlx.albh ?? (dlx.albh = new dlw(akhh))));
        o.Add(a.eft.duj(), new dlo(a.eft, dlx.alao ?? (dlx.alao = new dlw(aklt))));
        o.Add(a.edg.duj(), new dlo(a.edg, dlx.akuj ?? (dlx.akuj = new dlw(akmu))));
        o.Add(a.eey.duj(), new dlo(a.eey, dlx.akvt ?? (dlx.akvt = new dlw(akrf))));
        o.Add(a.ehf.duj(), new dlo(a.ehf, dlx.akvj ?? (dlx.akvj = new dlw(akod))));
        o.Add(a.ehj.duj(), new dlo(a.ehj, dlx.akyo ?? (dlx.akyo = new dlw(akfa))));
        o.Add(a.eak.duj(), new dlo(a.eak, dlx.akvx ?? (dlx.akvx = new dlw(akgd))));
        o.Add(a.eia.duj(), new dlo(a.eia, dlx.akxv ?? (dlx.akxv = new dlw(akpx))));
        o.Add(a.eif.duj(), new dlo(a.eif, dlx.akxz ?? (dlx.akxz = new dlw(akls))));
        o.Add(a.eby.duj(), new dlo(a.eby, dlx.akyc ?? (dlx.akyc = new dlw(akpt))));
        // The a.eea row is the 205th and last. It is reached only if none of the rows above threw.
        o.Add(a.eea.duj(), new dlo(a.eea, dlx.aktv ?? (dlx.aktv = new dlw(akpj))));
        // Each call returns a new Dictionary holding new dlo objects, so a caller can add or
        // remove entries without touching the table another call returned. Only the dlw instances
        // taken from dlx are shared between the tables built by different calls.
        return o;
    }
}
