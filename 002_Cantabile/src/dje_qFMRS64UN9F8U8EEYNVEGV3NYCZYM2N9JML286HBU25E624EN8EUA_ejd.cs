/*
 * Builds a lookup from an integer key to a dkf pairing for a long, fixed list of members of an r
 * instance. For each member the key comes from that member's eob(), and the value is a new dkf
 * holding the member plus a dli built around one method of this class. The dli objects are kept in
 * static fields of dlh and created only the first time an entry needs them, so repeated builds
 * share handler objects while the dictionary and every dkf are new on each call. Keys must be
 * distinct across members, because Dictionary.Add rejects a repeated key.
 */
using System.Collections.Generic;

internal sealed partial class dje_qFMRS64UN9F8U8EEYNVEGV3NYCZYM2N9JML286HBU25E624EN8EUA_ejd {
    /// <summary>
    /// Makes one straight pass that adds 205 entries and returns the filled map. There is no
    /// branching, so either every entry is added or an exception ends the call and nothing is
    /// returned. Each entry reads the same member of source twice, once for the key and once to
    /// hand to dkf. The key therefore describes the stored member only if both reads yield the same
    /// object.
    /// </summary>
    private static Dictionary<int, dkf> ajwk(r source)
    {
        // 256 is more than the 205 entries added below, so the dictionary does not have to grow
        // while it is filled. At least 51 further entries could be added before that changes; past
        // that the map still works but resizes while being built.
        var handlers = new Dictionary<int, dkf>(256);
        // On the first build dlh.akku is null, so the right side of ?? runs: a dli is made from
        // ajvq and stored in dlh.akku, and the value of that assignment, the same object, goes to
        // dkf. On every later build dlh.akku is already set and is used as is, so no second dli is
        // made for this entry.
        handlers.Add(source.dql.eob(), new dkf(source.dql, dlh.akku ?? (dlh.akku = new dli(ajvq))));
        // Add's arguments are evaluated left to right. eob() on the member runs first, then the
        // cache check, then the dkf constructor. If eob throws, no dkf and no dli for this entry
        // are created, and the map built so far is dropped along with the exception.
        handlers.Add(source.dqg.eob(), new dkf(source.dqg, dlh.akqd ?? (dlh.akqd = new dli(akez))));
        handlers.Add(source.dsv.eob(), new dkf(source.dsv, dlh.aknq ?? (dlh.aknq = new dli(akel))));
        handlers.Add(source.dxc.eob(), new dkf(source.dxc, dlh.akor ?? (dlh.akor = new dli(akar))));
        handlers.Add(source.drw.eob(), new dkf(source.drw, dlh.akmr ?? (dlh.akmr = new dli(akap))));
        handlers.Add(source.dqa.eob(), new dkf(source.dqa, dlh.akqn ?? (dlh.akqn = new dli(akgf))));
        // Each entry's dlh field belongs to that entry alone. Suppose one field were shared by two
        // entries with different methods, say akku used again alongside akez. The second entry
        // would find akku already set by the first and would receive the dli built from ajvq
        // instead of one built from akez.
        handlers.Add(source.dqr.eob(), new dkf(source.dqr, dlh.akjq ?? (dlh.akjq = new dli(ajza))));
        handlers.Add(source.dqt.eob(), new dkf(source.dqt, dlh.akke ?? (dlh.akke = new dli(ajwc))));
        handlers.Add(source.dsf.eob(), new dkf(source.dsf, dlh.aklo ?? (dlh.aklo = new dli(akck))));
        handlers.Add(source.dxz.eob(), new dkf(source.dxz, dlh.akny ?? (dlh.akny = new dli(ajxd))));
        handlers.Add(source.dvg.eob(), new dkf(source.dvg, dlh.akll ?? (dlh.akll = new dli(akfo))));
        handlers.Add(source.duh.eob(), new dkf(source.duh, dlh.akqx ?? (dlh.akqx = new dli(akcb))));
        // Suppose two members' eob both return the same int, say 7. The later Add throws
        // ArgumentException and the whole map is lost. Any dlh fields already filled by earlier
        // entries stay set, so a later call reuses those handlers rather than making new ones.
        handlers.Add(source.dqi.eob(), new dkf(source.dqi, dlh.akou ?? (dlh.akou = new dli(akik))));
        handlers.Add(source.dwz.eob(), new dkf(source.dwz, dlh.akof ?? (dlh.akof = new dli(ajxz))));
        handlers.Add(source.dsy.eob(), new dkf(source.dsy, dlh.aklv ?? (dlh.aklv = new dli(akew))));
        handlers.Add(source.dsp.eob(), new dkf(source.dsp, dlh.akmu ?? (dlh.akmu = new dli(ajzv))));
        handlers.Add(source.dua.eob(), new dkf(source.dua, dlh.akmh ?? (dlh.akmh = new dli(ajxg))));
        handlers.Add(source.dwl.eob(), new dkf(source.dwl, dlh.akkd ?? (dlh.akkd = new dli(ajvr))));
        handlers.Add(source.dtm.eob(), new dkf(source.dtm, dlh.akph ?? (dlh.akph = new dli(ajyb))));
        handlers.Add(source.dte.eob(), new dkf(source.dte, dlh.akoz ?? (dlh.akoz = new dli(ajxp))));
        handlers.Add(source.dti.eob(), new dkf(source.dti, dlh.aknh ?? (dlh.aknh = new dli(ajzx))));
        handlers.Add(source.dqd.eob(), new dkf(source.dqd, dlh.akls ?? (dlh.akls = new dli(ajwq))));
        // Lookups go by key only, so an entry's position in this list does not change what a
        // lookup returns. Entries can be moved freely as long as each keeps its own member, dlh
        // field and method together.
        handlers.Add(source.dum.eob(), new dkf(source.dum, dlh.akpf ?? (dlh.akpf = new dli(akgr))));
        handlers.Add(source.dtq.eob(), new dkf(source.dtq, dlh.aknx ?? (dlh.aknx = new dli(ajyt))));
        handlers.Add(source.dry.eob(), new dkf(source.dry, dlh.akjm ?? (dlh.akjm = new dli(ajvv))));
        handlers.Add(source.dqy.eob(), new dkf(source.dqy, dlh.akqp ?? (dlh.akqp = new dli(akbr))));
        handlers.Add(source.drp.eob(), new dkf(source.drp, dlh.akpr ?? (dlh.akpr = new dli(ajzj))));
        handlers.Add(source.dvy.eob(), new dkf(source.dvy, dlh.akkc ?? (dlh.akkc = new dli(akai))));
        handlers.Add(source.dsl.eob(), new dkf(source.dsl, dlh.akkv ?? (dlh.akkv = new dli(akbp))));
        handlers.Add(source.dtj.eob(), new dkf(source.dtj, dlh.akmb ?? (dlh.akmb = new dli(akek))));
        handlers.Add(source.dtl.eob(), new dkf(source.dtl, dlh.akjr ?? (dlh.akjr = new dli(akhl))));
        handlers.Add(source.dqk.eob(), new dkf(source.dqk, dlh.akkn ?? (dlh.akkn = new dli(akdb))));
        // Keys are plain ints with no range check here. Zero and negative values are accepted as
        // keys just as positive ones are.
        handlers.Add(source.dwt.eob(), new dkf(source.dwt, dlh.akoc ?? (dlh.akoc = new dli(akbu))));
        handlers.Add(source.dpz.eob(), new dkf(source.dpz, dlh.akjz ?? (dlh.akjz = new dli(akfr))));
        handlers.Add(source.duo.eob(), new dkf(source.duo, dlh.aknm ?? (dlh.aknm = new dli(ajzn))));
        handlers.Add(source.dut.eob(), new dkf(source.dut, dlh.akjy ?? (dlh.akjy = new dli(akhe))));
        handlers.Add(source.dqq.eob(), new dkf(source.dqq, dlh.akno ?? (dlh.akno = new dli(akhv))));
        handlers.Add(source.drf.eob(), new dkf(source.drf, dlh.akpa ?? (dlh.akpa = new dli(akey))));
        handlers.Add(source.drd.eob(), new dkf(source.drd, dlh.akma ?? (dlh.akma = new dli(akgi))));
        handlers.Add(source.dvs.eob(), new dkf(source.dvs, dlh.akmw ?? (dlh.akmw = new dli(ajwv))));
        handlers.Add(source.dyc.eob(), new dkf(source.dyc, dlh.akpx ?? (dlh.akpx = new dli(akex))));
        handlers.Add(source.dsm.eob(), new dkf(source.dsm, dlh.akos ?? (dlh.akos = new dli(ajwl))));
        handlers.Add(source.dwj.eob(), new dkf(source.dwj, dlh.akld ?? (dlh.akld = new dli(akgp))));
        handlers.Add(source.dud.eob(), new dkf(source.dud, dlh.akqf ?? (dlh.akqf = new dli(ajxo))));
        handlers.Add(source.dpy.eob(), new dkf(source.dpy, dlh.aklc ?? (dlh.aklc = new dli(ajuy))));
        handlers.Add(source.dvw.eob(), new dkf(source.dvw, dlh.akjl ?? (dlh.akjl = new dli(ajzf))));
        handlers.Add(source.dto.eob(), new dkf(source.dto, dlh.aknk ?? (dlh.aknk = new dli(akay))));
        // A new dkf is constructed for every entry even when its dli comes from the cache.
        // Comparing the dkf for one key from two separate builds by reference gives false.
        // Comparing the handlers they hold gives true once the cache field has been filled.
        handlers.Add(source.dvl.eob(), new dkf(source.dvl, dlh.akka ?? (dlh.akka = new dli(akfy))));
        handlers.Add(source.dqs.eob(), new dkf(source.dqs, dlh.akrb ?? (dlh.akrb = new dli(akbq))));
        handlers.Add(source.dst.eob(), new dkf(source.dst, dlh.akmm ?? (dlh.akmm = new dli(akgl))));
        handlers.Add(source.dsj.eob(), new dkf(source.dsj, dlh.akqe ?? (dlh.akqe = new dli(ajww))));
        handlers.Add(source.dqp.eob(), new dkf(source.dqp, dlh.akkl ?? (dlh.akkl = new dli(akhi))));
        handlers.Add(source.dtv.eob(), new dkf(source.dtv, dlh.aklu ?? (dlh.aklu = new dli(ajyj))));
        handlers.Add(source.duk.eob(), new dkf(source.duk, dlh.akmf ?? (dlh.akmf = new dli(ajvp))));
        handlers.Add(source.drc.eob(), new dkf(source.drc, dlh.akql ?? (dlh.akql = new dli(akgv))));
        handlers.Add(source.drx.eob(), new dkf(source.drx, dlh.akoq ?? (dlh.akoq = new dli(ajvc))));
        handlers.Add(source.drl.eob(), new dkf(source.drl, dlh.akni ?? (dlh.akni = new dli(akgj))));
        handlers.Add(source.dux.eob(), new dkf(source.dux, dlh.akmo ?? (dlh.akmo = new dli(ajzi))));
        handlers.Add(source.dvb.eob(), new dkf(source.dvb, dlh.akmx ?? (dlh.akmx = new dli(ajve))));
        handlers.Add(source.dsw.eob(), new dkf(source.dsw, dlh.akpl ?? (dlh.akpl = new dli(akcs))));
        handlers.Add(source.dve.eob(), new dkf(source.dve, dlh.akjo ?? (dlh.akjo = new dli(akbi))));
        handlers.Add(source.dva.eob(), new dkf(source.dva, dlh.akqi ?? (dlh.akqi = new dli(akbs))));
        // Adding an entry takes a member of r whose eob value no other entry uses and a dlh field
        // no other entry uses. It also takes a method of this class that dli accepts, written in
        // the same member, cache, method shape as the lines around it.
        handlers.Add(source.dtk.eob(), new dkf(source.dtk, dlh.akra ?? (dlh.akra = new dli(ajyh))));
        handlers.Add(source.dvc.eob(), new dkf(source.dvc, dlh.aknw ?? (dlh.aknw = new dli(ajxt))));
        handlers.Add(source.dwm.eob(), new dkf(source.dwm, dlh.akqc ?? (dlh.akqc = new dli(akia))));
        handlers.Add(source.dwr.eob(), new dkf(source.dwr, dlh.akkx ?? (dlh.akkx = new dli(akcn))));
        handlers.Add(source.dse.eob(), new dkf(source.dse, dlh.akrg ?? (dlh.akrg = new dli(akab))));
        handlers.Add(source.dvo.eob(), new dkf(source.dvo, dlh.aklt ?? (dlh.aklt = new dli(ajzy))));
        handlers.Add(source.dyb.eob(), new dkf(source.dyb, dlh.akoh ?? (dlh.akoh = new dli(ajxr))));
        handlers.Add(source.dvr.eob(), new dkf(source.dvr, dlh.akmk ?? (dlh.akmk = new dli(ajyx))));
        handlers.Add(source.dxv.eob(), new dkf(source.dxv, dlh.akms ?? (dlh.akms = new dli(ajxe))));
        handlers.Add(source.drk.eob(), new dkf(source.drk, dlh.aklr ?? (dlh.aklr = new dli(akin))));
        handlers.Add(source.dtd.eob(), new dkf(source.dtd, dlh.akmi ?? (dlh.akmi = new dli(ajxm))));
        handlers.Add(source.dvn.eob(), new dkf(source.dvn, dlh.akqt ?? (dlh.akqt = new dli(akch))));
        handlers.Add(source.dsa.eob(), new dkf(source.dsa, dlh.akpv ?? (dlh.akpv = new dli(akhh))));
        handlers.Add(source.dul.eob(), new dkf(source.dul, dlh.akpe ?? (dlh.akpe = new dli(ajxi))));
        handlers.Add(source.dxl.eob(), new dkf(source.dxl, dlh.akog ?? (dlh.akog = new dli(ajwx))));
        handlers.Add(source.dvz.eob(), new dkf(source.dvz, dlh.akmy ?? (dlh.akmy = new dli(akii))));
        handlers.Add(source.dwf.eob(), new dkf(source.dwf, dlh.akoj ?? (dlh.akoj = new dli(akil))));
        handlers.Add(source.duz.eob(), new dkf(source.duz, dlh.akpp ?? (dlh.akpp = new dli(akaf))));
        handlers.Add(source.dui.eob(), new dkf(source.dui, dlh.aklx ?? (dlh.aklx = new dli(ajxh))));
        handlers.Add(source.dri.eob(), new dkf(source.dri, dlh.aknc ?? (dlh.aknc = new dli(akds))));
        // Deleting an entry leaves its key out of the returned map. Its dlh field is then no
        // longer filled by this method; a value stored in it earlier is not cleared.
        handlers.Add(source.dqm.eob(), new dkf(source.dqm, dlh.akjw ?? (dlh.akjw = new dli(akcz))));
        handlers.Add(source.dtz.eob(), new dkf(source.dtz, dlh.akmp ?? (dlh.akmp = new dli(akeg))));
        handlers.Add(source.dvt.eob(), new dkf(source.dvt, dlh.akod ?? (dlh.akod = new dli(akde))));
        handlers.Add(source.dxh.eob(), new dkf(source.dxh, dlh.aknf ?? (dlh.aknf = new dli(akgd))));
        handlers.Add(source.dvx.eob(), new dkf(source.dvx, dlh.akmd ?? (dlh.akmd = new dli(akhq))));
        handlers.Add(source.dqh.eob(), new dkf(source.dqh, dlh.akpy ?? (dlh.akpy = new dli(ajyu))));
        handlers.Add(source.dsd.eob(), new dkf(source.dsd, dlh.akqm ?? (dlh.akqm = new dli(ajzt))));
        handlers.Add(source.dts.eob(), new dkf(source.dts, dlh.akmg ?? (dlh.akmg = new dli(akei))));
        handlers.Add(source.drm.eob(), new dkf(source.drm, dlh.akpt ?? (dlh.akpt = new dli(ajvl))));
        handlers.Add(source.due.eob(), new dkf(source.due, dlh.aklj ?? (dlh.aklj = new dli(akdn))));
        handlers.Add(source.drt.eob(), new dkf(source.drt, dlh.akju ?? (dlh.akju = new dli(ajvy))));
        handlers.Add(source.dws.eob(), new dkf(source.dws, dlh.aknt ?? (dlh.aknt = new dli(aker))));
        handlers.Add(source.drb.eob(), new dkf(source.drb, dlh.akmn ?? (dlh.akmn = new dli(akhx))));
        handlers.Add(source.dwo.eob(), new dkf(source.dwo, dlh.akoo ?? (dlh.akoo = new dli(ajuw))));
        handlers.Add(source.dxr.eob(), new dkf(source.dxr, dlh.akjn ?? (dlh.akjn = new dli(ajzg))));
        handlers.Add(source.drr.eob(), new dkf(source.drr, dlh.akns ?? (dlh.akns = new dli(akfb))));
        handlers.Add(source.dqn.eob(), new dkf(source.dqn, dlh.akpn ?? (dlh.akpn = new dli(akdf))));
        handlers.Add(source.dwh.eob(), new dkf(source.dwh, dlh.akrf ?? (dlh.akrf = new dli(akbg))));
        handlers.Add(source.dsu.eob(), new dkf(source.dsu, dlh.akkq ?? (dlh.akkq = new dli(akba))));
        handlers.Add(source.dsi.eob(), new dkf(source.dsi, dlh.aknp ?? (dlh.aknp = new dli(ajwy))));
        // A dli stored in a dlh field stays referenced from that static field after this method
        // returns. Handlers therefore outlive any one map built here.
        handlers.Add(source.dvd.eob(), new dkf(source.dvd, dlh.akrc ?? (dlh.akrc = new dli(akfp))));
        handlers.Add(source.dru.eob(), new dkf(source.dru, dlh.akjx ?? (dlh.akjx = new dli(ajwb))));
        handlers.Add(source.dsh.eob(), new dkf(source.dsh, dlh.akkg ?? (dlh.akkg = new dli(akcw))));
        handlers.Add(source.dxj.eob(), new dkf(source.dxj, dlh.akle ?? (dlh.akle = new dli(akeh))));
        handlers.Add(source.dyf.eob(), new dkf(source.dyf, dlh.akky ?? (dlh.akky = new dli(akbf))));
        handlers.Add(source.dsn.eob(), new dkf(source.dsn, dlh.aknb ?? (dlh.aknb = new dli(akdq))));
        handlers.Add(source.dya.eob(), new dkf(source.dya, dlh.akok ?? (dlh.akok = new dli(akbj))));
        handlers.Add(source.dtf.eob(), new dkf(source.dtf, dlh.akqv ?? (dlh.akqv = new dli(ajxn))));
        handlers.Add(source.dur.eob(), new dkf(source.dur, dlh.akot ?? (dlh.akot = new dli(akfc))));
        handlers.Add(source.drv.eob(), new dkf(source.drv, dlh.akqq ?? (dlh.akqq = new dli(akfd))));
        handlers.Add(source.dqc.eob(), new dkf(source.dqc, dlh.akom ?? (dlh.akom = new dli(ajyd))));
        handlers.Add(source.dqe.eob(), new dkf(source.dqe, dlh.akob ?? (dlh.akob = new dli(ajxf))));
        handlers.Add(source.dqw.eob(), new dkf(source.dqw, dlh.akpg ?? (dlh.akpg = new dli(ajxj))));
        handlers.Add(source.drj.eob(), new dkf(source.drj, dlh.akks ?? (dlh.akks = new dli(akfg))));
        handlers.Add(source.dwk.eob(), new dkf(source.dwk, dlh.akne ?? (dlh.akne = new dli(akav))));
        handlers.Add(source.dxp.eob(), new dkf(source.dxp, dlh.akmj ?? (dlh.akmj = new dli(ajyw))));
        handlers.Add(source.dtt.eob(), new dkf(source.dtt, dlh.akna ?? (dlh.akna = new dli(ajvj))));
        handlers.Add(source.duy.eob(), new dkf(source.duy, dlh.aklg ?? (dlh.aklg = new dli(ajwo))));
        handlers.Add(source.dwy.eob(), new dkf(source.dwy, dlh.akme ?? (dlh.akme = new dli(akdh))));
        handlers.Add(source.drq.eob(), new dkf(source.drq, dlh.aklf ?? (dlh.aklf = new dli(ajzk))));
        handlers.Add(source.dun.eob(), new dkf(source.dun, dlh.akli ?? (dlh.akli = new dli(akhz))));
        handlers.Add(source.duf.eob(), new dkf(source.duf, dlh.akoi ?? (dlh.akoi = new dli(akbm))));
        handlers.Add(source.dvp.eob(), new dkf(source.dvp, dlh.akjv ?? (dlh.akjv = new dli(akhp))));
        handlers.Add(source.dxn.eob(), new dkf(source.dxn, dlh.akop ?? (dlh.akop = new dli(akbn))));
        handlers.Add(source.dxw.eob(), new dkf(source.dxw, dlh.akpq ?? (dlh.akpq = new dli(ajvf))));
        handlers.Add(source.dvj.eob(), new dkf(source.dvj, dlh.akqg ?? (dlh.akqg = new dli(akdl))));
        handlers.Add(source.dre.eob(), new dkf(source.dre, dlh.akjt ?? (dlh.akjt = new dli(ajuu))));
        handlers.Add(source.dtu.eob(), new dkf(source.dtu, dlh.akjs ?? (dlh.akjs = new dli(akcj))));
        // In this entry the key and the dkf are taken from the same command. A lookup by this key
        // therefore gets that command together with this entry's
        // handler.
        handlers.Add(source.dwc.eob(), new dkf(source.dwc, dlh.akre ?? (dlh.akre = new dli(akae))));
        handlers.Add(source.dtn.eob(), new dkf(source.dtn, dlh.akqb ?? (dlh.akqb = new dli(akfq))));
        handlers.Add(source.dsq.eob(), new dkf(source.dsq, dlh.akox ?? (dlh.akox = new dli(akio))));
        handlers.Add(source.dwi.eob(), new dkf(source.dwi, dlh.aknz ?? (dlh.aknz = new dli(ajwi))));
        handlers.Add(source.dxo.eob(), new dkf(source.dxo, dlh.akmz ?? (dlh.akmz = new dli(akbo))));
        handlers.Add(source.dxa.eob(), new dkf(source.dxa, dlh.aklk ?? (dlh.aklk = new dli(akdt))));
        handlers.Add(source.dro.eob(), new dkf(source.dro, dlh.akkw ?? (dlh.akkw = new dli(ajyo))));
        handlers.Add(source.dvh.eob(), new dkf(source.dvh, dlh.akow ?? (dlh.akow = new dli(ajxa))));
        handlers.Add(source.duw.eob(), new dkf(source.duw, dlh.akpi ?? (dlh.akpi = new dli(ajya))));
        handlers.Add(source.dxe.eob(), new dkf(source.dxe, dlh.akps ?? (dlh.akps = new dli(akbc))));
        handlers.Add(source.dvf.eob(), new dkf(source.dvf, dlh.aknu ?? (dlh.aknu = new dli(akat))));
        handlers.Add(source.dty.eob(), new dkf(source.dty, dlh.akpm ?? (dlh.akpm = new dli(ajzs))));
        handlers.Add(source.dta.eob(), new dkf(source.dta, dlh.akpb ?? (dlh.akpb = new dli(akhs))));
        handlers.Add(source.dso.eob(), new dkf(source.dso, dlh.akpu ?? (dlh.akpu = new dli(ajws))));
        handlers.Add(source.dwe.eob(), new dkf(source.dwe, dlh.akon ?? (dlh.akon = new dli(ajxc))));
        handlers.Add(source.drs.eob(), new dkf(source.drs, dlh.akpw ?? (dlh.akpw = new dli(akga))));
        handlers.Add(source.dqb.eob(), new dkf(source.dqb, dlh.akqh ?? (dlh.akqh = new dli(akad))));
        handlers.Add(source.dra.eob(), new dkf(source.dra, dlh.akkm ?? (dlh.akkm = new dli(akcp))));
        handlers.Add(source.dsx.eob(), new dkf(source.dsx, dlh.akko ?? (dlh.akko = new dli(ajye))));
        // Every member is read from the one source argument. Building with a different r instance
        // gives keys and stored members taken from that instance, but the same cached handlers,
        // since the dlh fields do not depend on source.
        handlers.Add(source.dsc.eob(), new dkf(source.dsc, dlh.akqo ?? (dlh.akqo = new dli(ajzu))));
        handlers.Add(source.dvm.eob(), new dkf(source.dvm, dlh.akpd ?? (dlh.akpd = new dli(akbw))));
        handlers.Add(source.dwn.eob(), new dkf(source.dwn, dlh.aknd ?? (dlh.aknd = new dli(akcv))));
        handlers.Add(source.duv.eob(), new dkf(source.duv, dlh.akkj ?? (dlh.akkj = new dli(akam))));
        handlers.Add(source.dvi.eob(), new dkf(source.dvi, dlh.akly ?? (dlh.akly = new dli(ajwa))));
        handlers.Add(source.dtg.eob(), new dkf(source.dtg, dlh.akoe ?? (dlh.akoe = new dli(akgs))));
        handlers.Add(source.dwb.eob(), new dkf(source.dwb, dlh.akoy ?? (dlh.akoy = new dli(akea))));
        handlers.Add(source.drg.eob(), new dkf(source.drg, dlh.akln ?? (dlh.akln = new dli(akdz))));
        handlers.Add(source.dss.eob(), new dkf(source.dss, dlh.akqr ?? (dlh.akqr = new dli(ajzp))));
        handlers.Add(source.dsg.eob(), new dkf(source.dsg, dlh.akjk ?? (dlh.akjk = new dli(akhk))));
        handlers.Add(source.dwg.eob(), new dkf(source.dwg, dlh.aklw ?? (dlh.aklw = new dli(akcu))));
        handlers.Add(source.dsr.eob(), new dkf(source.dsr, dlh.akov ?? (dlh.akov = new dli(akih))));
        handlers.Add(source.dxu.eob(), new dkf(source.dxu, dlh.akkh ?? (dlh.akkh = new dli(ajwz))));
        handlers.Add(source.drz.eob(), new dkf(source.drz, dlh.aklh ?? (dlh.aklh = new dli(ajyn))));
        handlers.Add(source.dwp.eob(), new dkf(source.dwp, dlh.aklm ?? (dlh.aklm = new dli(akdx))));
        handlers.Add(source.dqz.eob(), new dkf(source.dqz, dlh.akjp ?? (dlh.akjp = new dli(akgy))));
        handlers.Add(source.dqf.eob(), new dkf(source.dqf, dlh.akpo ?? (dlh.akpo = new dli(akhu))));
        handlers.Add(source.dwq.eob(), new dkf(source.dwq, dlh.aklz ?? (dlh.aklz = new dli(akfa))));
        handlers.Add(source.dth.eob(), new dkf(source.dth, dlh.akrd ?? (dlh.akrd = new dli(ajvw))));
        handlers.Add(source.dqu.eob(), new dkf(source.dqu, dlh.akkk ?? (dlh.akkk = new dli(ajxw))));
        handlers.Add(source.dyd.eob(), new dkf(source.dyd, dlh.akkb ?? (dlh.akkb = new dli(akhm))));
        handlers.Add(source.dtw.eob(), new dkf(source.dtw, dlh.aknv ?? (dlh.aknv = new dli(ajvb))));
        handlers.Add(source.dqo.eob(), new dkf(source.dqo, dlh.aknj ?? (dlh.aknj = new dli(akfm))));
        handlers.Add(source.dxm.eob(), new dkf(source.dxm, dlh.akqa ?? (dlh.akqa = new dli(akca))));
        handlers.Add(source.dxy.eob(), new dkf(source.dxy, dlh.akki ?? (dlh.akki = new dli(akha))));
        handlers.Add(source.dxb.eob(), new dkf(source.dxb, dlh.akpc ?? (dlh.akpc = new dli(akbt))));
        handlers.Add(source.dxx.eob(), new dkf(source.dxx, dlh.akkz ?? (dlh.akkz = new dli(akcr))));
        handlers.Add(source.dxk.eob(), new dkf(source.dxk, dlh.akml ?? (dlh.akml = new dli(akcd))));
        handlers.Add(source.dxg.eob(), new dkf(source.dxg, dlh.akmv ?? (dlh.akmv = new dli(ajvs))));
        handlers.Add(source.dye.eob(), new dkf(source.dye, dlh.akmc ?? (dlh.akmc = new dli(ajzl))));
        // Every method named in these entries goes through the same dli constructor, so each must
        // have a signature dli accepts. A method that does not fit is rejected when the code is
        // compiled, not when this runs.
        handlers.Add(source.dwa.eob(), new dkf(source.dwa, dlh.akqw ?? (dlh.akqw = new dli(ajwh))));
        handlers.Add(source.dqx.eob(), new dkf(source.dqx, dlh.akqy ?? (dlh.akqy = new dli(akge))));
        handlers.Add(source.duc.eob(), new dkf(source.duc, dlh.akkf ?? (dlh.akkf = new dli(akij))));
        handlers.Add(source.dug.eob(), new dkf(source.dug, dlh.akpj ?? (dlh.akpj = new dli(ajxy))));
        handlers.Add(source.dxt.eob(), new dkf(source.dxt, dlh.akmq ?? (dlh.akmq = new dli(akdi))));
        handlers.Add(source.dqj.eob(), new dkf(source.dqj, dlh.akpk ?? (dlh.akpk = new dli(akft))));
        handlers.Add(source.dsk.eob(), new dkf(source.dsk, dlh.aknl ?? (dlh.aknl = new dli(ajvm))));
        handlers.Add(source.dtc.eob(), new dkf(source.dtc, dlh.akkt ?? (dlh.akkt = new dli(akao))));
        handlers.Add(source.dvk.eob(), new dkf(source.dvk, dlh.akqz ?? (dlh.akqz = new dli(akag))));
        handlers.Add(source.dxi.eob(), new dkf(source.dxi, dlh.akoa ?? (dlh.akoa = new dli(ajvh))));
        handlers.Add(source.dwd.eob(), new dkf(source.dwd, dlh.akol ?? (dlh.akol = new dli(akaj))));
        handlers.Add(source.dtp.eob(), new dkf(source.dtp, dlh.akkr ?? (dlh.akkr = new dli(akac))));
        handlers.Add(source.dtr.eob(), new dkf(source.dtr, dlh.akpz ?? (dlh.akpz = new dli(aket))));
        handlers.Add(source.dww.eob(), new dkf(source.dww, dlh.akkp ?? (dlh.akkp = new dli(akgg))));
        handlers.Add(source.duu.eob(), new dkf(source.duu, dlh.akmt ?? (dlh.akmt = new dli(ajwn))));
        handlers.Add(source.dxq.eob(), new dkf(source.dxq, dlh.aklb ?? (dlh.aklb = new dli(akcg))));
        handlers.Add(source.dwv.eob(), new dkf(source.dwv, dlh.akqk ?? (dlh.akqk = new dli(ajvt))));
        handlers.Add(source.dxf.eob(), new dkf(source.dxf, dlh.aklq ?? (dlh.aklq = new dli(akif))));
        handlers.Add(source.dvv.eob(), new dkf(source.dvv, dlh.akng ?? (dlh.akng = new dli(akgn))));
        handlers.Add(source.dxs.eob(), new dkf(source.dxs, dlh.akqu ?? (dlh.akqu = new dli(akib))));
        handlers.Add(source.drn.eob(), new dkf(source.drn, dlh.aknn ?? (dlh.aknn = new dli(ajwu))));
        handlers.Add(source.dub.eob(), new dkf(source.dub, dlh.akqj ?? (dlh.akqj = new dli(ajwf))));
        handlers.Add(source.dsz.eob(), new dkf(source.dsz, dlh.aknr ?? (dlh.aknr = new dli(ajyv))));
        handlers.Add(source.dsb.eob(), new dkf(source.dsb, dlh.aklp ?? (dlh.aklp = new dli(akgh))));
        handlers.Add(source.duq.eob(), new dkf(source.duq, dlh.akla ?? (dlh.akla = new dli(ajwr))));
        handlers.Add(source.drh.eob(), new dkf(source.drh, dlh.akqs ?? (dlh.akqs = new dli(akct))));
        // The map is not kept anywhere by this method; the caller owns it. Changes the caller
        // makes to it do not reach later builds, which start from a new dictionary.
        return handlers;
    }
}
