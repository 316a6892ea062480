/*
 * Builds a lookup table that maps an integer key, got by calling dsv() on one of many members of a
 * ck instance, to a dip object that pairs that same member with a dhm built from one of this
 * class's methods. The dhm instances are created lazily and kept in static fields of dhp. The
 * first call of ajli constructs each one, and later calls reuse the cached instances while still
 * building a fresh dictionary and fresh dip objects. The table gets exactly 205 entries, one per
 * Add call, and a repeated key makes Add throw, so no table is returned.
 */
using System.Collections.Generic;

internal sealed partial class dje_qFKWC7SXLKX7FEC6G4LKNL3KS2U7N4KJ57XECGERRXSW7DRZ7727Q_ejd
    {
        /// <summary>
        /// Reads each listed member of source twice: once to compute its key with dsv() and once to
        /// store it in the dip, so the key and the wrapped member come from the same object at the
        /// moment of the call. If source is a null reference, the first member read throws
        /// NullReferenceException before any entry is added. The key is a snapshot: if a member's
        /// dsv() would later return a different int, the returned dictionary keeps the old key.
        /// </summary>
        private static Dictionary<int, dip> ajli(ck source)
        {
            // The capacity of 256 is above the 205 entries added below, so the dictionary never
            // has to grow while it is being filled. Adding more than 51 further lines would pass
            // 256 and cause one internal resize, which still works and only costs that resize.
            Dictionary<int, dip> accessors = new Dictionary<int, dip>(256);
            // All entries follow this pattern. The arguments are evaluated left to right: first
            // the key source.eig.dsv(), then source.eig for the dip, then dhp.ajwg. On the first
            // call ever, ajwg is null, so a new dhm(ajrw) is stored in it and also passed on. On
            // any later call the field is already set, the right side of ?? is skipped, and the
            // same dhm object goes into the new dip.
            accessors.Add(source.eig.dsv(), new dip(source.eig, dhp.ajwg ?? (dhp.ajwg = new dhm(ajrw))));
            // Add is used rather than the indexer, so a key that is already present throws
            // ArgumentException instead of silently replacing an entry. For example, if
            // source.ehc.dsv() returned the same int as source.eig.dsv(), this call would throw
            // with one entry in the table. The dictionary would then be lost, but dhp.ajwg and
            // dhp.ajuw would both stay set, because the dip argument is evaluated before Add runs.
            accessors.Add(source.ehc.dsv(), new dip(source.ehc, dhp.ajuw ?? (dhp.ajuw = new dhm(ajnq))));
            accessors.Add(source.ehx.dsv(), new dip(source.ehx, dhp.ajzv ?? (dhp.ajzv = new dhm(ajkh))));
            // Because ?? only tests the field for null, this entry uses whatever dhp.ajws already
            // holds when ajli runs. If other code has already put a handler there that was not
            // built from ajiq, this dip gets that handler and ajiq is never wrapped here.
            accessors.Add(source.ejd.dsv(), new dip(source.ejd, dhp.ajws ?? (dhp.ajws = new dhm(ajiq))));
            accessors.Add(source.eid.dsv(), new dip(source.eid, dhp.ajye ?? (dhp.ajye = new dhm(ajrr))));
            accessors.Add(source.ebf.dsv(), new dip(source.ebf, dhp.ajyx ?? (dhp.ajyx = new dhm(ajny))));
            accessors.Add(source.efh.dsv(), new dip(source.efh, dhp.ajun ?? (dhp.ajun = new dhm(ajjf))));
            accessors.Add(source.eer.dsv(), new dip(source.eer, dhp.ajvj ?? (dhp.ajvj = new dhm(ajll))));
            accessors.Add(source.ejb.dsv(), new dip(source.ejb, dhp.ajvg ?? (dhp.ajvg = new dhm(ajor))));
            accessors.Add(source.egs.dsv(), new dip(source.egs, dhp.ajvi ?? (dhp.ajvi = new dhm(ajno))));
            accessors.Add(source.edb.dsv(), new dip(source.edb, dhp.ajxd ?? (dhp.ajxd = new dhm(ajhv))));
            // The pairing of a dhp field with a method is fixed only by this line. If an edit made
            // two lines name the same dhp field with different methods, the line that runs second
            // would get the handler cached by the first, because the field would no longer be
            // null. Its own method would never be used, and no error would be raised.
            accessors.Add(source.eix.dsv(), new dip(source.eix, dhp.akac ?? (dhp.akac = new dhm(ajkw))));
            accessors.Add(source.eda.dsv(), new dip(source.eda, dhp.ajuq ?? (dhp.ajuq = new dhm(ajfj))));
            accessors.Add(source.efd.dsv(), new dip(source.efd, dhp.ajzq ?? (dhp.ajzq = new dhm(ajso))));
            accessors.Add(source.ecp.dsv(), new dip(source.ecp, dhp.ajwa ?? (dhp.ajwa = new dhm(ajnb))));
            accessors.Add(source.egn.dsv(), new dip(source.egn, dhp.ajth ?? (dhp.ajth = new dhm(ajmi))));
            accessors.Add(source.efa.dsv(), new dip(source.efa, dhp.ajyk ?? (dhp.ajyk = new dhm(ajog))));
            accessors.Add(source.ecl.dsv(), new dip(source.ecl, dhp.ajzw ?? (dhp.ajzw = new dhm(ajlc))));
            accessors.Add(source.eho.dsv(), new dip(source.eho, dhp.ajts ?? (dhp.ajts = new dhm(ajhh))));
            accessors.Add(source.ecv.dsv(), new dip(source.ecv, dhp.ajyu ?? (dhp.ajyu = new dhm(ajlu))));
            accessors.Add(source.eea.dsv(), new dip(source.eea, dhp.ajyg ?? (dhp.ajyg = new dhm(ajod))));
            // Lookups by key do not depend on where a line sits in this list. Order only matters
            // for which line throws first when two members share a key, and for which dhp fields
            // are already filled in if an exception stops the method partway.
            accessors.Add(source.efz.dsv(), new dip(source.efz, dhp.ajyn ?? (dhp.ajyn = new dhm(ajng))));
            accessors.Add(source.ejh.dsv(), new dip(source.ejh, dhp.ajwp ?? (dhp.ajwp = new dhm(ajtd))));
            accessors.Add(source.ehe.dsv(), new dip(source.ehe, dhp.ajzx ?? (dhp.ajzx = new dhm(ajoh))));
            accessors.Add(source.eja.dsv(), new dip(source.eja, dhp.ajtu ?? (dhp.ajtu = new dhm(ajoz))));
            accessors.Add(source.eic.dsv(), new dip(source.eic, dhp.ajvz ?? (dhp.ajvz = new dhm(ajgr))));
            accessors.Add(source.ehp.dsv(), new dip(source.ehp, dhp.ajzi ?? (dhp.ajzi = new dhm(ajpj))));
            accessors.Add(source.eif.dsv(), new dip(source.eif, dhp.ajxo ?? (dhp.ajxo = new dhm(ajnm))));
            accessors.Add(source.efx.dsv(), new dip(source.efx, dhp.ajvt ?? (dhp.ajvt = new dhm(ajpv))));
            accessors.Add(source.ebu.dsv(), new dip(source.ebu, dhp.ajvy ?? (dhp.ajvy = new dhm(ajsf))));
            accessors.Add(source.edl.dsv(), new dip(source.edl, dhp.ajzs ?? (dhp.ajzs = new dhm(ajjh))));
            // Adding an entry takes four things that must agree: a member on ck that has dsv(), a
            // key that differs from every other key produced here, a dhp field not used by another
            // line, and a method that dhm can be built from. Leaving out any of these causes a
            // compile error or an exception in Add, or the handler cross-over described above.
            accessors.Add(source.ecz.dsv(), new dip(source.ecz, dhp.akax ?? (dhp.akax = new dhm(ajjq))));
            accessors.Add(source.ebr.dsv(), new dip(source.ebr, dhp.ajxk ?? (dhp.ajxk = new dhm(ajiu))));
            accessors.Add(source.eex.dsv(), new dip(source.eex, dhp.ajwm ?? (dhp.ajwm = new dhm(ajle))));
            accessors.Add(source.ehz.dsv(), new dip(source.ehz, dhp.ajvu ?? (dhp.ajvu = new dhm(ajgj))));
            accessors.Add(source.edk.dsv(), new dip(source.edk, dhp.akak ?? (dhp.akak = new dhm(ajjg))));
            accessors.Add(source.egb.dsv(), new dip(source.egb, dhp.ajyw ?? (dhp.ajyw = new dhm(ajja))));
            accessors.Add(source.eff.dsv(), new dip(source.eff, dhp.ajvk ?? (dhp.ajvk = new dhm(ajlk))));
            accessors.Add(source.ece.dsv(), new dip(source.ece, dhp.ajuc ?? (dhp.ajuc = new dhm(ajqm))));
            accessors.Add(source.edh.dsv(), new dip(source.edh, dhp.ajvp ?? (dhp.ajvp = new dhm(ajkm))));
            accessors.Add(source.eeb.dsv(), new dip(source.eeb, dhp.ajww ?? (dhp.ajww = new dhm(ajqn))));
            // This is the 42nd Add, so after it returns the dictionary holds 42 entries. Each
            // entry number equals its position in the list, counting from the eig entry as 1.
            accessors.Add(source.ega.dsv(), new dip(source.ega, dhp.ajvb ?? (dhp.ajvb = new dhm(ajjd))));
            accessors.Add(source.ebh.dsv(), new dip(source.ebh, dhp.ajzd ?? (dhp.ajzd = new dhm(ajko))));
            accessors.Add(source.ebw.dsv(), new dip(source.ebw, dhp.akap ?? (dhp.akap = new dhm(ajfp))));
            accessors.Add(source.ede.dsv(), new dip(source.ede, dhp.ajyf ?? (dhp.ajyf = new dhm(ajhy))));
            accessors.Add(source.ehd.dsv(), new dip(source.ehd, dhp.ajug ?? (dhp.ajug = new dhm(ajml))));
            accessors.Add(source.ehn.dsv(), new dip(source.ehn, dhp.ajuv ?? (dhp.ajuv = new dhm(ajqa))));
            accessors.Add(source.ebx.dsv(), new dip(source.ebx, dhp.ajwr ?? (dhp.ajwr = new dhm(ajqo))));
            accessors.Add(source.eib.dsv(), new dip(source.eib, dhp.ajxf ?? (dhp.ajxf = new dhm(ajsb))));
            accessors.Add(source.edd.dsv(), new dip(source.edd, dhp.ajxs ?? (dhp.ajxs = new dhm(ajop))));
            accessors.Add(source.ejg.dsv(), new dip(source.ejg, dhp.ajzo ?? (dhp.ajzo = new dhm(ajjl))));
            // Each call of ajli creates a new dip for every entry, so dip objects are never shared
            // between two returned dictionaries. The dhm inside them is the same object across
            // calls, so code that compares handlers by reference will find them equal between
            // dictionaries.
            accessors.Add(source.eev.dsv(), new dip(source.eev, dhp.ajxu ?? (dhp.ajxu = new dhm(ajou))));
            accessors.Add(source.ehr.dsv(), new dip(source.ehr, dhp.ajud ?? (dhp.ajud = new dhm(ajnk))));
            accessors.Add(source.ehq.dsv(), new dip(source.ehq, dhp.ajvl ?? (dhp.ajvl = new dhm(ajfn))));
            accessors.Add(source.edw.dsv(), new dip(source.edw, dhp.ajxr ?? (dhp.ajxr = new dhm(ajln))));
            accessors.Add(source.efm.dsv(), new dip(source.efm, dhp.ajwv ?? (dhp.ajwv = new dhm(ajgb))));
            accessors.Add(source.efj.dsv(), new dip(source.efj, dhp.ajtt ?? (dhp.ajtt = new dhm(ajiw))));
            accessors.Add(source.eep.dsv(), new dip(source.eep, dhp.ajzy ?? (dhp.ajzy = new dhm(ajsm))));
            accessors.Add(source.ehf.dsv(), new dip(source.ehf, dhp.ajui ?? (dhp.ajui = new dhm(ajfv))));
            accessors.Add(source.eht.dsv(), new dip(source.eht, dhp.akaw ?? (dhp.akaw = new dhm(ajht))));
            accessors.Add(source.eei.dsv(), new dip(source.eei, dhp.ajyp ?? (dhp.ajyp = new dhm(ajfl))));
            // A dhp field is filled in only when execution reaches its line. If an exception is
            // thrown on an earlier line during the very first call, this field and every field
            // after it stay null until a later call gets past them.
            accessors.Add(source.ebi.dsv(), new dip(source.ebi, dhp.akaz ?? (dhp.akaz = new dhm(ajiv))));
            accessors.Add(source.egm.dsv(), new dip(source.egm, dhp.ajum ?? (dhp.ajum = new dhm(ajlg))));
            accessors.Add(source.ehk.dsv(), new dip(source.ehk, dhp.ajul ?? (dhp.ajul = new dhm(ajhe))));
            accessors.Add(source.eih.dsv(), new dip(source.eih, dhp.ajze ?? (dhp.ajze = new dhm(ajqd))));
            accessors.Add(source.ees.dsv(), new dip(source.ees, dhp.ajvq ?? (dhp.ajvq = new dhm(ajmk))));
            accessors.Add(source.ehl.dsv(), new dip(source.ehl, dhp.ajwx ?? (dhp.ajwx = new dhm(ajgf))));
            accessors.Add(source.eha.dsv(), new dip(source.eha, dhp.ajtw ?? (dhp.ajtw = new dhm(ajlp))));
            accessors.Add(source.ebm.dsv(), new dip(source.ebm, dhp.ajtv ?? (dhp.ajtv = new dhm(ajqc))));
            accessors.Add(source.eis.dsv(), new dip(source.eis, dhp.ajzg ?? (dhp.ajzg = new dhm(ajit))));
            accessors.Add(source.egk.dsv(), new dip(source.egk, dhp.ajyz ?? (dhp.ajyz = new dhm(ajsx))));
            // Entry 72 of 205. The key comes only from egj.dsv(), so two different ck instances
            // whose egj members give different ints produce dictionaries where the same cached
            // handler, dhp.akau, sits under different keys.
            accessors.Add(source.egj.dsv(), new dip(source.egj, dhp.akau ?? (dhp.akau = new dhm(ajnj))));
            accessors.Add(source.eez.dsv(), new dip(source.eez, dhp.ajxg ?? (dhp.ajxg = new dhm(ajnr))));
            accessors.Add(source.eik.dsv(), new dip(source.eik, dhp.akae ?? (dhp.akae = new dhm(ajhj))));
            accessors.Add(source.eje.dsv(), new dip(source.eje, dhp.ajzz ?? (dhp.ajzz = new dhm(ajfz))));
            accessors.Add(source.ebg.dsv(), new dip(source.ebg, dhp.akbb ?? (dhp.akbb = new dhm(ajnh))));
            accessors.Add(source.edp.dsv(), new dip(source.edp, dhp.ajvn ?? (dhp.ajvn = new dhm(ajsd))));
            accessors.Add(source.ecm.dsv(), new dip(source.ecm, dhp.ajwn ?? (dhp.ajwn = new dhm(ajpy))));
            accessors.Add(source.egq.dsv(), new dip(source.egq, dhp.ajyo ?? (dhp.ajyo = new dhm(ajku))));
            accessors.Add(source.ehb.dsv(), new dip(source.ehb, dhp.ajvm ?? (dhp.ajvm = new dhm(ajre))));
            accessors.Add(source.edv.dsv(), new dip(source.edv, dhp.ajux ?? (dhp.ajux = new dhm(ajnn))));
            // Removing a line such as this one only drops the entry from new dictionaries. The dhp
            // field it fills would then stay null for this method, and its method would never be
            // wrapped here, while every other entry works as before.
            accessors.Add(source.ejc.dsv(), new dip(source.ejc, dhp.ajtx ?? (dhp.ajtx = new dhm(ajhp))));
            accessors.Add(source.edt.dsv(), new dip(source.edt, dhp.akal ?? (dhp.akal = new dhm(ajqp))));
            accessors.Add(source.ebo.dsv(), new dip(source.ebo, dhp.ajuk ?? (dhp.ajuk = new dhm(ajqi))));
            accessors.Add(source.ect.dsv(), new dip(source.ect, dhp.ajxj ?? (dhp.ajxj = new dhm(ajkf))));
            accessors.Add(source.eeo.dsv(), new dip(source.eeo, dhp.ajyc ?? (dhp.ajyc = new dhm(ajgs))));
            accessors.Add(source.eiv.dsv(), new dip(source.eiv, dhp.ajtl ?? (dhp.ajtl = new dhm(ajry))));
            accessors.Add(source.ech.dsv(), new dip(source.ech, dhp.ajzb ?? (dhp.ajzb = new dhm(ajmc))));
            accessors.Add(source.edy.dsv(), new dip(source.edy, dhp.ajwj ?? (dhp.ajwj = new dhm(ajji))));
            accessors.Add(source.egy.dsv(), new dip(source.egy, dhp.ajva ?? (dhp.ajva = new dhm(ajlo))));
            accessors.Add(source.egv.dsv(), new dip(source.egv, dhp.akaj ?? (dhp.akaj = new dhm(ajkz))));
            // Entry 92. No key is checked against a range, so negative values and zero are valid
            // keys as long as they are unique within this one call.
            accessors.Add(source.egu.dsv(), new dip(source.egu, dhp.ajuy ?? (dhp.ajuy = new dhm(ajsh))));
            accessors.Add(source.eft.dsv(), new dip(source.eft, dhp.ajwq ?? (dhp.ajwq = new dhm(ajmf))));
            accessors.Add(source.eiq.dsv(), new dip(source.eiq, dhp.akag ?? (dhp.akag = new dhm(ajsu))));
            accessors.Add(source.eiy.dsv(), new dip(source.eiy, dhp.ajwb ?? (dhp.ajwb = new dhm(ajft))));
            accessors.Add(source.eiz.dsv(), new dip(source.eiz, dhp.ajvc ?? (dhp.ajvc = new dhm(ajhd))));
            accessors.Add(source.eio.dsv(), new dip(source.eio, dhp.ajyl ?? (dhp.ajyl = new dhm(ajpq))));
            accessors.Add(source.ehy.dsv(), new dip(source.ehy, dhp.ajzm ?? (dhp.ajzm = new dhm(ajov))));
            accessors.Add(source.ecy.dsv(), new dip(source.ecy, dhp.ajzr ?? (dhp.ajzr = new dhm(ajsn))));
            accessors.Add(source.eco.dsv(), new dip(source.eco, dhp.ajti ?? (dhp.ajti = new dhm(ajrd))));
            accessors.Add(source.ecb.dsv(), new dip(source.ecb, dhp.akba ?? (dhp.akba = new dhm(ajfy))));
            // The value of source.eds is passed to the dip exactly as read. If that member is
            // null, the dip still receives null. Whether dsv() can be called on it first depends
            // on what kind of member eds is, because the key is computed from it before the dip is
            // built.
            accessors.Add(source.eds.dsv(), new dip(source.eds, dhp.ajzu ?? (dhp.ajzu = new dhm(ajlj))));
            accessors.Add(source.eeu.dsv(), new dip(source.eeu, dhp.ajwc ?? (dhp.ajwc = new dhm(ajio))));
            accessors.Add(source.egt.dsv(), new dip(source.egt, dhp.ajxz ?? (dhp.ajxz = new dhm(ajgn))));
            accessors.Add(source.ebd.dsv(), new dip(source.ebd, dhp.akaf ?? (dhp.akaf = new dhm(ajjs))));
            accessors.Add(source.efk.dsv(), new dip(source.efk, dhp.ajvx ?? (dhp.ajvx = new dhm(ajrp))));
            accessors.Add(source.ebs.dsv(), new dip(source.ebs, dhp.akai ?? (dhp.akai = new dhm(ajpw))));
            accessors.Add(source.ehs.dsv(), new dip(source.ehs, dhp.ajyy ?? (dhp.ajyy = new dhm(ajps))));
            accessors.Add(source.eek.dsv(), new dip(source.eek, dhp.ajue ?? (dhp.ajue = new dhm(ajgc))));
            accessors.Add(source.eil.dsv(), new dip(source.eil, dhp.ajvv ?? (dhp.ajvv = new dhm(ajjk))));
            accessors.Add(source.edu.dsv(), new dip(source.edu, dhp.ajub ?? (dhp.ajub = new dhm(ajpl))));
            // Entry 112. Lines are not grouped by key, field name or method name, so finding the
            // line for a given key means evaluating dsv() on the members. The source text gives no
            // key values.
            accessors.Add(source.ebz.dsv(), new dip(source.ebz, dhp.ajza ?? (dhp.ajza = new dhm(ajiy))));
            accessors.Add(source.efc.dsv(), new dip(source.efc, dhp.ajxq ?? (dhp.ajxq = new dhm(ajkk))));
            accessors.Add(source.eit.dsv(), new dip(source.eit, dhp.akaq ?? (dhp.akaq = new dhm(ajta))));
            accessors.Add(source.efu.dsv(), new dip(source.efu, dhp.ajvo ?? (dhp.ajvo = new dhm(ajsl))));
            accessors.Add(source.eir.dsv(), new dip(source.eir, dhp.ajxc ?? (dhp.ajxc = new dhm(ajqx))));
            accessors.Add(source.eiw.dsv(), new dip(source.eiw, dhp.ajuf ?? (dhp.ajuf = new dhm(ajiz))));
            accessors.Add(source.eel.dsv(), new dip(source.eel, dhp.ajwf ?? (dhp.ajwf = new dhm(ajmv))));
            accessors.Add(source.ebe.dsv(), new dip(source.ebe, dhp.ajwy ?? (dhp.ajwy = new dhm(ajmt))));
            accessors.Add(source.ebc.dsv(), new dip(source.ebc, dhp.ajzf ?? (dhp.ajzf = new dhm(ajkg))));
            accessors.Add(source.eem.dsv(), new dip(source.eem, dhp.ajuj ?? (dhp.ajuj = new dhm(ajpx))));
            accessors.Add(source.edr.dsv(), new dip(source.edr, dhp.ajtz ?? (dhp.ajtz = new dhm(ajkt))));
            accessors.Add(source.edq.dsv(), new dip(source.edq, dhp.ajxl ?? (dhp.ajxl = new dhm(ajkx))));
            accessors.Add(source.eec.dsv(), new dip(source.eec, dhp.ajto ?? (dhp.ajto = new dhm(ajpe))));
            accessors.Add(source.eca.dsv(), new dip(source.eca, dhp.ajzp ?? (dhp.ajzp = new dhm(ajmo))));
            accessors.Add(source.eed.dsv(), new dip(source.eed, dhp.ajxn ?? (dhp.ajxn = new dhm(ajsq))));
            accessors.Add(source.efl.dsv(), new dip(source.efl, dhp.ajyd ?? (dhp.ajyd = new dhm(ajlm))));
            accessors.Add(source.eip.dsv(), new dip(source.eip, dhp.ajzc ?? (dhp.ajzc = new dhm(ajqj))));
            accessors.Add(source.ege.dsv(), new dip(source.ege, dhp.ajut ?? (dhp.ajut = new dhm(ajmz))));
            accessors.Add(source.egl.dsv(), new dip(source.egl, dhp.ajym ?? (dhp.ajym = new dhm(ajoc))));
            accessors.Add(source.ehi.dsv(), new dip(source.ehi, dhp.akao ?? (dhp.akao = new dhm(ajmy))));
            // Entry 132. The cached handler depends only on the method named here, not on source.
            // Passing a different ck on a later call changes the keys and the wrapped members but
            // never which method the dhm stored in dhp.ajzl was built from.
            accessors.Add(source.eee.dsv(), new dip(source.eee, dhp.ajzl ?? (dhp.ajzl = new dhm(ajnl))));
            accessors.Add(source.efb.dsv(), new dip(source.efb, dhp.ajya ?? (dhp.ajya = new dhm(ajsz))));
            accessors.Add(source.edx.dsv(), new dip(source.edx, dhp.ajxw ?? (dhp.ajxw = new dhm(ajsv))));
            accessors.Add(source.edi.dsv(), new dip(source.edi, dhp.ajyq ?? (dhp.ajyq = new dhm(ajsa))));
            accessors.Add(source.eey.dsv(), new dip(source.eey, dhp.ajyh ?? (dhp.ajyh = new dhm(ajqb))));
            accessors.Add(source.ebj.dsv(), new dip(source.ebj, dhp.ajup ?? (dhp.ajup = new dhm(ajlb))));
            accessors.Add(source.ego.dsv(), new dip(source.ego, dhp.ajxy ?? (dhp.ajxy = new dhm(ajpk))));
            accessors.Add(source.ein.dsv(), new dip(source.ein, dhp.ajvw ?? (dhp.ajvw = new dhm(ajia))));
            accessors.Add(source.efy.dsv(), new dip(source.efy, dhp.ajwl ?? (dhp.ajwl = new dhm(ajhg))));
            accessors.Add(source.efe.dsv(), new dip(source.efe, dhp.ajwz ?? (dhp.ajwz = new dhm(ajgd))));
            accessors.Add(source.efp.dsv(), new dip(source.efp, dhp.ajxh ?? (dhp.ajxh = new dhm(ajla))));
            accessors.Add(source.eeq.dsv(), new dip(source.eeq, dhp.ajwe ?? (dhp.ajwe = new dhm(ajpg))));
            accessors.Add(source.ecq.dsv(), new dip(source.ecq, dhp.ajzh ?? (dhp.ajzh = new dhm(ajgv))));
            accessors.Add(source.ecs.dsv(), new dip(source.ecs, dhp.akat ?? (dhp.akat = new dhm(ajjt))));
            accessors.Add(source.edf.dsv(), new dip(source.edf, dhp.ajus ?? (dhp.ajus = new dhm(ajqt))));
            accessors.Add(source.ecw.dsv(), new dip(source.ecw, dhp.ajuz ?? (dhp.ajuz = new dhm(ajse))));
            accessors.Add(source.eet.dsv(), new dip(source.eet, dhp.ajtr ?? (dhp.ajtr = new dhm(ajhs))));
            accessors.Add(source.edz.dsv(), new dip(source.edz, dhp.ajyt ?? (dhp.ajyt = new dhm(ajri))));
            accessors.Add(source.ehw.dsv(), new dip(source.ehw, dhp.ajzt ?? (dhp.ajzt = new dhm(ajoi))));
            accessors.Add(source.egd.dsv(), new dip(source.egd, dhp.ajwh ?? (dhp.ajwh = new dhm(ajls))));
            // Entry 152. The dip gets the ehj member from this call's source, but the handler in
            // dhp.ajtq was fixed by the first call that reached this line. Replacing the method
            // named here after that first call would not change the handler already cached.
            accessors.Add(source.ehj.dsv(), new dip(source.ehj, dhp.ajtq ?? (dhp.ajtq = new dhm(ajos))));
            accessors.Add(source.efs.dsv(), new dip(source.efs, dhp.ajvs ?? (dhp.ajvs = new dhm(ajhx))));
            accessors.Add(source.ecn.dsv(), new dip(source.ecn, dhp.ajxx ?? (dhp.ajxx = new dhm(ajoy))));
            accessors.Add(source.eij.dsv(), new dip(source.eij, dhp.akar ?? (dhp.akar = new dhm(ajmb))));
            accessors.Add(source.ebb.dsv(), new dip(source.ebb, dhp.akas ?? (dhp.akas = new dhm(ajjb))));
            accessors.Add(source.edo.dsv(), new dip(source.edo, dhp.ajwk ?? (dhp.ajwk = new dhm(ajjm))));
            accessors.Add(source.ebl.dsv(), new dip(source.ebl, dhp.akbc ?? (dhp.akbc = new dhm(ajkj))));
            accessors.Add(source.eeh.dsv(), new dip(source.eeh, dhp.akad ?? (dhp.akad = new dhm(ajpu))));
            accessors.Add(source.edg.dsv(), new dip(source.edg, dhp.ajtn ?? (dhp.ajtn = new dhm(ajlt))));
            accessors.Add(source.efn.dsv(), new dip(source.efn, dhp.akab ?? (dhp.akab = new dhm(ajga))));
            accessors.Add(source.ecf.dsv(), new dip(source.ecf, dhp.ajxa ?? (dhp.ajxa = new dhm(ajpt))));
            accessors.Add(source.edn.dsv(), new dip(source.edn, dhp.ajur ?? (dhp.ajur = new dhm(ajrj))));
            accessors.Add(source.eia.dsv(), new dip(source.eia, dhp.ajyi ?? (dhp.ajyi = new dhm(ajlw))));
            accessors.Add(source.ebk.dsv(), new dip(source.ebk, dhp.ajuo ?? (dhp.ajuo = new dhm(ajhn))));
            accessors.Add(source.edc.dsv(), new dip(source.edc, dhp.ajtk ?? (dhp.ajtk = new dhm(ajix))));
            accessors.Add(source.eew.dsv(), new dip(source.eew, dhp.ajzk ?? (dhp.ajzk = new dhm(ajrb))));
            accessors.Add(source.efo.dsv(), new dip(source.efo, dhp.ajvf ?? (dhp.ajvf = new dhm(ajrg))));
            accessors.Add(source.ebq.dsv(), new dip(source.ebq, dhp.ajzn ?? (dhp.ajzn = new dhm(ajoo))));
            accessors.Add(source.efq.dsv(), new dip(source.efq, dhp.akav ?? (dhp.akav = new dhm(ajid))));
            accessors.Add(source.ecg.dsv(), new dip(source.ecg, dhp.akam ?? (dhp.akam = new dhm(ajmn))));
            // Entry 172. Changing the capacity or the order of these calls does not change the
            // contents of the returned dictionary, as long as every key stays unique and each dhp
            // field stays paired with the same method.
            accessors.Add(source.efg.dsv(), new dip(source.efg, dhp.ajwi ?? (dhp.ajwi = new dhm(ajke))));
            accessors.Add(source.efv.dsv(), new dip(source.efv, dhp.akah ?? (dhp.akah = new dhm(ajfo))));
            accessors.Add(source.ehg.dsv(), new dip(source.ehg, dhp.ajxt ?? (dhp.ajxt = new dhm(ajfk))));
            accessors.Add(source.egc.dsv(), new dip(source.egc, dhp.ajxi ?? (dhp.ajxi = new dhm(ajpb))));
            accessors.Add(source.ebn.dsv(), new dip(source.ebn, dhp.ajyj ?? (dhp.ajyj = new dhm(ajhq))));
            accessors.Add(source.efw.dsv(), new dip(source.efw, dhp.akan ?? (dhp.akan = new dhm(ajmh))));
            accessors.Add(source.edj.dsv(), new dip(source.edj, dhp.ajxv ?? (dhp.ajxv = new dhm(ajij))));
            accessors.Add(source.eie.dsv(), new dip(source.eie, dhp.ajvr ?? (dhp.ajvr = new dhm(ajmg))));
            accessors.Add(source.egi.dsv(), new dip(source.egi, dhp.ajwu ?? (dhp.ajwu = new dhm(ajfm))));
            accessors.Add(source.ehm.dsv(), new dip(source.ehm, dhp.ajua ?? (dhp.ajua = new dhm(ajst))));
            accessors.Add(source.ecu.dsv(), new dip(source.ecu, dhp.ajty ?? (dhp.ajty = new dhm(ajhu))));
            accessors.Add(source.eck.dsv(), new dip(source.eck, dhp.akbd ?? (dhp.akbd = new dhm(ajjv))));
            accessors.Add(source.egp.dsv(), new dip(source.egp, dhp.ajvh ?? (dhp.ajvh = new dhm(ajkd))));
            accessors.Add(source.ecj.dsv(), new dip(source.ecj, dhp.ajuu ?? (dhp.ajuu = new dhm(ajgk))));
            accessors.Add(source.egz.dsv(), new dip(source.egz, dhp.ajyb ?? (dhp.ajyb = new dhm(ajoe))));
            accessors.Add(source.eby.dsv(), new dip(source.eby, dhp.ajxb ?? (dhp.ajxb = new dhm(ajnz))));
            accessors.Add(source.eci.dsv(), new dip(source.eci, dhp.ajyv ?? (dhp.ajyv = new dhm(ajss))));
            accessors.Add(source.ehh.dsv(), new dip(source.ehh, dhp.ajwt ?? (dhp.ajwt = new dhm(ajir))));
            accessors.Add(source.eji.dsv(), new dip(source.eji, dhp.akay ?? (dhp.akay = new dhm(ajqy))));
            accessors.Add(source.egr.dsv(), new dip(source.egr, dhp.ajxm ?? (dhp.ajxm = new dhm(ajpn))));
            // Entry 192. The dictionary uses the default equality comparer for int, so keys match
            // only when their numeric values are exactly equal.
            accessors.Add(source.een.dsv(), new dip(source.een, dhp.ajxe ?? (dhp.ajxe = new dhm(ajmd))));
            accessors.Add(source.eiu.dsv(), new dip(source.eiu, dhp.ajwo ?? (dhp.ajwo = new dhm(ajsp))));
            accessors.Add(source.ehv.dsv(), new dip(source.ehv, dhp.ajvd ?? (dhp.ajvd = new dhm(ajqh))));
            accessors.Add(source.ebv.dsv(), new dip(source.ebv, dhp.ajys ?? (dhp.ajys = new dhm(ajqq))));
            accessors.Add(source.eim.dsv(), new dip(source.eim, dhp.ajxp ?? (dhp.ajxp = new dhm(ajrx))));
            accessors.Add(source.efr.dsv(), new dip(source.efr, dhp.ajve ?? (dhp.ajve = new dhm(ajjr))));
            accessors.Add(source.ecx.dsv(), new dip(source.ecx, dhp.ajtj ?? (dhp.ajtj = new dhm(ajfq))));
            accessors.Add(source.egh.dsv(), new dip(source.egh, dhp.ajtm ?? (dhp.ajtm = new dhm(ajjz))));
            accessors.Add(source.ecd.dsv(), new dip(source.ecd, dhp.ajwd ?? (dhp.ajwd = new dhm(ajhl))));
            accessors.Add(source.efi.dsv(), new dip(source.efi, dhp.ajzj ?? (dhp.ajzj = new dhm(ajqr))));
            accessors.Add(source.eii.dsv(), new dip(source.eii, dhp.ajtp ?? (dhp.ajtp = new dhm(ajpz))));
            accessors.Add(source.eej.dsv(), new dip(source.eej, dhp.ajuh ?? (dhp.ajuh = new dhm(ajnd))));
            accessors.Add(source.eef.dsv(), new dip(source.eef, dhp.akaa ?? (dhp.akaa = new dhm(ajmw))));
            // The last entry, number 205. Once it is added, the count is 205, which is below the
            // 256 capacity set at the start. Every dhp field named in the list is now non-null, so
            // any later call of ajli builds no new dhm at all.
            accessors.Add(source.egf.dsv(), new dip(source.egf, dhp.ajyr ?? (dhp.ajyr = new dhm(ajpa))));
            // The caller gets the only reference to this dictionary, so changes it makes to the
            // dictionary are not seen by other calls of ajli. The handlers inside it are the
            // shared instances in dhp's fields.
            return accessors;
        }
    }
