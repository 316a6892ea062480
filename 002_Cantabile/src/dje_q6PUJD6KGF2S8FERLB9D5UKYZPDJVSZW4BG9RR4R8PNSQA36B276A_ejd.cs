/*
 * Builds a lookup table from integer codes to handlers. For each of the 205 members of the w
 * argument listed here, the member's enx() result becomes the key. The value is a dlv that pairs
 * that member with a dme delegate over a fixed method. The single method akoz fills the table in
 * one pass and returns it, so a caller can look up an int and get both the source member and the
 * delegate to run. Nothing is kept between calls, and which member goes with which method is fixed
 * in the code.
 */
using System.Collections.Generic;

internal sealed partial class dje_q6PUJD6KGF2S8FERLB9D5UKYZPDJVSZW4BG9RR4R8PNSQA36B276A_ejd
{
    /// <summary>
    /// Takes a w whose members supply both the key, through enx(), and the first constructor
    /// argument of each dlv. If a is null, the first member access throws NullReferenceException
    /// before any entry is added. The method is static, so every method group wrapped in a dme
    /// below must be usable without an instance.
    /// </summary>
    private static Dictionary<int, dlv> akoz(w a)
    {
        // The capacity of 256 is above the 205 entries added, so the dictionary does not have to
        // grow or rehash while it is being filled. Adding more than 51 further entries would bring
        // back resizing, which costs time but does not change results.
        var o = new Dictionary<int, dlv>(256);
        // Every entry follows one pattern: call enx() on a member of a, use that int as the key,
        // and store the same member together with a dme built from a method group. Dictionary.Add
        // throws ArgumentException when the key is already present. So if two members return the
        // same enx() value, building stops at the second one and nothing is returned. Keys must
        // therefore be unique across all members listed here.
        o.Add(a.duf.enx(), new dlv(a.duf, new dme(akpa)));
        // The member and its delegate travel together in one dlv. A single lookup by key returns
        // both the source object and the method to call, with no second table to consult.
        o.Add(a.dvr.enx(), new dlv(a.dvr, new dme(akdu)));
        o.Add(a.dxb.enx(), new dlv(a.dxb, new dme(akeo)));
        o.Add(a.dtd.enx(), new dlv(a.dtd, new dme(akfq)));
        o.Add(a.dtc.enx(), new dlv(a.dtc, new dme(akmb)));
        o.Add(a.dyg.enx(), new dlv(a.dyg, new dme(akck)));
        o.Add(a.dti.enx(), new dlv(a.dti, new dme(aknv)));
        o.Add(a.dtm.enx(), new dlv(a.dtm, new dme(akjt)));
        o.Add(a.dyp.enx(), new dlv(a.dyp, new dme(akhu)));
        o.Add(a.dzg.enx(), new dlv(a.dzg, new dme(akna)));
        o.Add(a.duz.enx(), new dlv(a.duz, new dme(akhw)));
        o.Add(a.dyf.enx(), new dlv(a.dyf, new dme(akmk)));
        o.Add(a.dww.enx(), new dlv(a.dww, new dme(akcp)));
        o.Add(a.dwb.enx(), new dlv(a.dwb, new dme(akpc)));
        o.Add(a.dvm.enx(), new dlv(a.dvm, new dme(akca)));
        o.Add(a.dwv.enx(), new dlv(a.dwv, new dme(akeh)));
        o.Add(a.dvz.enx(), new dlv(a.dvz, new dme(akjx)));
        o.Add(a.dxz.enx(), new dlv(a.dxz, new dme(akik)));
        o.Add(a.dru.enx(), new dlv(a.dru, new dme(akfc)));
        o.Add(a.duc.enx(), new dlv(a.duc, new dme(akpg)));
        o.Add(a.drl.enx(), new dlv(a.drl, new dme(akld)));
        o.Add(a.dwt.enx(), new dlv(a.dwt, new dme(aklq)));
        o.Add(a.dtl.enx(), new dlv(a.dtl, new dme(akmo)));
        o.Add(a.dwe.enx(), new dlv(a.dwe, new dme(akle)));
        o.Add(a.dxw.enx(), new dlv(a.dxw, new dme(akip)));
        o.Add(a.dtf.enx(), new dlv(a.dtf, new dme(akbt)));
        o.Add(a.dwx.enx(), new dlv(a.dwx, new dme(akme)));
        o.Add(a.dyt.enx(), new dlv(a.dyt, new dme(akgg)));
        o.Add(a.dxy.enx(), new dlv(a.dxy, new dme(akdj)));
        o.Add(a.dvf.enx(), new dlv(a.dvf, new dme(akjl)));
        o.Add(a.drx.enx(), new dlv(a.drx, new dme(akgx)));
        o.Add(a.drj.enx(), new dlv(a.drj, new dme(akop)));
        o.Add(a.dws.enx(), new dlv(a.dws, new dme(akjf)));
        o.Add(a.dwp.enx(), new dlv(a.dwp, new dme(akcj)));
        o.Add(a.dtw.enx(), new dlv(a.dtw, new dme(akhj)));
        o.Add(a.dzm.enx(), new dlv(a.dzm, new dme(akoa)));
        o.Add(a.dzc.enx(), new dlv(a.dzc, new dme(akeg)));
        o.Add(a.dwr.enx(), new dlv(a.dwr, new dme(akci)));
        o.Add(a.dyw.enx(), new dlv(a.dyw, new dme(akdq)));
        o.Add(a.dvi.enx(), new dlv(a.dvi, new dme(akhl)));
        o.Add(a.dyq.enx(), new dlv(a.dyq, new dme(akhe)));
        o.Add(a.dvv.enx(), new dlv(a.dvv, new dme(akko)));
        o.Add(a.dvq.enx(), new dlv(a.dvq, new dme(aklx)));
        o.Add(a.dwu.enx(), new dlv(a.dwu, new dme(aklk)));
        o.Add(a.dum.enx(), new dlv(a.dum, new dme(akjv)));
        o.Add(a.dux.enx(), new dlv(a.dux, new dme(aknp)));
        o.Add(a.dza.enx(), new dlv(a.dza, new dme(aknc)));
        o.Add(a.dzh.enx(), new dlv(a.dzh, new dme(akfb)));
        o.Add(a.dwf.enx(), new dlv(a.dwf, new dme(akcr)));
        o.Add(a.dsw.enx(), new dlv(a.dsw, new dme(akjw)));
        o.Add(a.dtp.enx(), new dlv(a.dtp, new dme(akbx)));
        // Lookups go by key only, not by the position of an entry in this list. A new pair can be
        // inserted anywhere without changing which handler an existing key reaches.
        o.Add(a.dxd.enx(), new dlv(a.dxd, new dme(aknh)));
        o.Add(a.drz.enx(), new dlv(a.drz, new dme(akim)));
        o.Add(a.dsn.enx(), new dlv(a.dsn, new dme(akma)));
        o.Add(a.duj.enx(), new dlv(a.duj, new dme(akge)));
        o.Add(a.dyh.enx(), new dlv(a.dyh, new dme(akhf)));
        o.Add(a.dym.enx(), new dlv(a.dym, new dme(akno)));
        o.Add(a.dxa.enx(), new dlv(a.dxa, new dme(akbq)));
        o.Add(a.dyn.enx(), new dlv(a.dyn, new dme(aknt)));
        o.Add(a.dsx.enx(), new dlv(a.dsx, new dme(akom)));
        o.Add(a.dyv.enx(), new dlv(a.dyv, new dme(akbp)));
        o.Add(a.dry.enx(), new dlv(a.dry, new dme(aklr)));
        o.Add(a.dyo.enx(), new dlv(a.dyo, new dme(akgk)));
        o.Add(a.dxg.enx(), new dlv(a.dxg, new dme(akgm)));
        o.Add(a.dvo.enx(), new dlv(a.dvo, new dme(akkd)));
        o.Add(a.dsp.enx(), new dlv(a.dsp, new dme(akkj)));
        o.Add(a.dzd.enx(), new dlv(a.dzd, new dme(akeu)));
        o.Add(a.dsr.enx(), new dlv(a.dsr, new dme(akmw)));
        o.Add(a.dta.enx(), new dlv(a.dta, new dme(akjy)));
        o.Add(a.dwh.enx(), new dlv(a.dwh, new dme(akmu)));
        o.Add(a.dro.enx(), new dlv(a.dro, new dme(akdo)));
        o.Add(a.dxv.enx(), new dlv(a.dxv, new dme(akif)));
        o.Add(a.dwc.enx(), new dlv(a.dwc, new dme(akgn)));
        o.Add(a.dsj.enx(), new dlv(a.dsj, new dme(akgt)));
        o.Add(a.drq.enx(), new dlv(a.drq, new dme(akcu)));
        o.Add(a.dvg.enx(), new dlv(a.dvg, new dme(akid)));
        o.Add(a.dwg.enx(), new dlv(a.dwg, new dme(akll)));
        o.Add(a.dsk.enx(), new dlv(a.dsk, new dme(aken)));
        o.Add(a.dwn.enx(), new dlv(a.dwn, new dme(akpe)));
        o.Add(a.dye.enx(), new dlv(a.dye, new dme(akgh)));
        o.Add(a.dui.enx(), new dlv(a.dui, new dme(akhx)));
        o.Add(a.dtj.enx(), new dlv(a.dtj, new dme(aklb)));
        o.Add(a.dvx.enx(), new dlv(a.dvx, new dme(akee)));
        o.Add(a.dto.enx(), new dlv(a.dto, new dme(akkk)));
        o.Add(a.dwz.enx(), new dlv(a.dwz, new dme(akli)));
        o.Add(a.dsl.enx(), new dlv(a.dsl, new dme(akgp)));
        o.Add(a.dyx.enx(), new dlv(a.dyx, new dme(akgb)));
        o.Add(a.dus.enx(), new dlv(a.dus, new dme(akms)));
        o.Add(a.dvd.enx(), new dlv(a.dvd, new dme(akkw)));
        o.Add(a.dvh.enx(), new dlv(a.dvh, new dme(akcc)));
        o.Add(a.dsc.enx(), new dlv(a.dsc, new dme(aked)));
        o.Add(a.dvj.enx(), new dlv(a.dvj, new dme(aklt)));
        o.Add(a.dxi.enx(), new dlv(a.dxi, new dme(akhy)));
        o.Add(a.dwq.enx(), new dlv(a.dwq, new dme(aklf)));
        o.Add(a.dxu.enx(), new dlv(a.dxu, new dme(akow)));
        o.Add(a.dvw.enx(), new dlv(a.dvw, new dme(akfh)));
        o.Add(a.dso.enx(), new dlv(a.dso, new dme(akkc)));
        o.Add(a.dtb.enx(), new dlv(a.dtb, new dme(akcv)));
        o.Add(a.drm.enx(), new dlv(a.drm, new dme(akgy)));
        o.Add(a.dyi.enx(), new dlv(a.dyi, new dme(aket)));
        o.Add(a.dze.enx(), new dlv(a.dze, new dme(aklg)));
        // To pair a member with a different method, edit only the dme argument on its line. The
        // key still comes from that member's enx(), so callers that look up the same int reach the
        // new method.
        o.Add(a.dth.enx(), new dlv(a.dth, new dme(aknm)));
        o.Add(a.dup.enx(), new dlv(a.dup, new dme(aknq)));
        o.Add(a.dxo.enx(), new dlv(a.dxo, new dme(akng)));
        o.Add(a.dwj.enx(), new dlv(a.dwj, new dme(akdt)));
        o.Add(a.dzf.enx(), new dlv(a.dzf, new dme(akkg)));
        o.Add(a.duq.enx(), new dlv(a.duq, new dme(akfo)));
        o.Add(a.dyj.enx(), new dlv(a.dyj, new dme(akkh)));
        o.Add(a.dyy.enx(), new dlv(a.dyy, new dme(akef)));
        o.Add(a.dzi.enx(), new dlv(a.dzi, new dme(aknx)));
        o.Add(a.dsy.enx(), new dlv(a.dsy, new dme(akml)));
        o.Add(a.dys.enx(), new dlv(a.dys, new dme(akju)));
        o.Add(a.dvs.enx(), new dlv(a.dvs, new dme(akig)));
        o.Add(a.dtx.enx(), new dlv(a.dtx, new dme(akjz)));
        o.Add(a.drs.enx(), new dlv(a.drs, new dme(akcz)));
        o.Add(a.dsa.enx(), new dlv(a.dsa, new dme(akcf)));
        o.Add(a.dyz.enx(), new dlv(a.dyz, new dme(akil)));
        o.Add(a.dua.enx(), new dlv(a.dua, new dme(akiw)));
        o.Add(a.dsm.enx(), new dlv(a.dsm, new dme(akiq)));
        o.Add(a.dzj.enx(), new dlv(a.dzj, new dme(akex)));
        o.Add(a.dvp.enx(), new dlv(a.dvp, new dme(akey)));
        o.Add(a.dwo.enx(), new dlv(a.dwo, new dme(akks)));
        o.Add(a.dxh.enx(), new dlv(a.dxh, new dme(akfl)));
        o.Add(a.dxj.enx(), new dlv(a.dxj, new dme(akgf)));
        o.Add(a.dyc.enx(), new dlv(a.dyc, new dme(akny)));
        o.Add(a.dxf.enx(), new dlv(a.dxf, new dme(akbv)));
        o.Add(a.dtz.enx(), new dlv(a.dtz, new dme(akoe)));
        o.Add(a.dxn.enx(), new dlv(a.dxn, new dme(akda)));
        o.Add(a.dve.enx(), new dlv(a.dve, new dme(akdw)));
        o.Add(a.dyl.enx(), new dlv(a.dyl, new dme(aklm)));
        o.Add(a.dsi.enx(), new dlv(a.dsi, new dme(aknl)));
        o.Add(a.drk.enx(), new dlv(a.drk, new dme(akic)));
        o.Add(a.dtv.enx(), new dlv(a.dtv, new dme(aknr)));
        o.Add(a.drf.enx(), new dlv(a.drf, new dme(akjq)));
        o.Add(a.dya.enx(), new dlv(a.dya, new dme(akdi)));
        o.Add(a.dud.enx(), new dlv(a.dud, new dme(akhp)));
        o.Add(a.duh.enx(), new dlv(a.duh, new dme(akix)));
        o.Add(a.dxt.enx(), new dlv(a.dxt, new dme(akpd)));
        o.Add(a.dzk.enx(), new dlv(a.dzk, new dme(akku)));
        o.Add(a.dwk.enx(), new dlv(a.dwk, new dme(akjj)));
        o.Add(a.dur.enx(), new dlv(a.dur, new dme(akhr)));
        o.Add(a.dyu.enx(), new dlv(a.dyu, new dme(akiy)));
        o.Add(a.dxm.enx(), new dlv(a.dxm, new dme(aklu)));
        o.Add(a.dsd.enx(), new dlv(a.dsd, new dme(akes)));
        o.Add(a.duv.enx(), new dlv(a.duv, new dme(akph)));
        o.Add(a.dxx.enx(), new dlv(a.dxx, new dme(akie)));
        o.Add(a.dul.enx(), new dlv(a.dul, new dme(akhz)));
        o.Add(a.dtt.enx(), new dlv(a.dtt, new dme(aknj)));
        o.Add(a.dsg.enx(), new dlv(a.dsg, new dme(akdr)));
        o.Add(a.dvl.enx(), new dlv(a.dvl, new dme(akdh)));
        o.Add(a.drh.enx(), new dlv(a.drh, new dme(akch)));
        // enx() is called at the moment akoz runs, and the result is not cached here. Each key
        // reflects what enx() returns for that member at that time. If those results differ
        // between calls, two tables built from the same w can have different keys.
        o.Add(a.dwm.enx(), new dlv(a.dwm, new dme(akox)));
        o.Add(a.duk.enx(), new dlv(a.duk, new dme(akkf)));
        o.Add(a.dst.enx(), new dlv(a.dst, new dme(akmt)));
        o.Add(a.dyk.enx(), new dlv(a.dyk, new dme(akof)));
        o.Add(a.dxr.enx(), new dlv(a.dxr, new dme(akmg)));
        o.Add(a.dva.enx(), new dlv(a.dva, new dme(akla)));
        o.Add(a.dtk.enx(), new dlv(a.dtk, new dme(akih)));
        o.Add(a.dsb.enx(), new dlv(a.dsb, new dme(akmx)));
        o.Add(a.dtu.enx(), new dlv(a.dtu, new dme(aker)));
        o.Add(a.dse.enx(), new dlv(a.dse, new dme(akdn)));
        o.Add(a.dsq.enx(), new dlv(a.dsq, new dme(akgu)));
        o.Add(a.dxk.enx(), new dlv(a.dxk, new dme(akfr)));
        o.Add(a.dss.enx(), new dlv(a.dss, new dme(akot)));
        o.Add(a.dug.enx(), new dlv(a.dug, new dme(akoc)));
        o.Add(a.dsf.enx(), new dlv(a.dsf, new dme(akbu)));
        o.Add(a.dri.enx(), new dlv(a.dri, new dme(akoq)));
        o.Add(a.dtn.enx(), new dlv(a.dtn, new dme(akhm)));
        o.Add(a.duy.enx(), new dlv(a.duy, new dme(akbz)));
        o.Add(a.dun.enx(), new dlv(a.dun, new dme(akbr)));
        o.Add(a.dwi.enx(), new dlv(a.dwi, new dme(akhb)));
        o.Add(a.dty.enx(), new dlv(a.dty, new dme(akja)));
        o.Add(a.dsz.enx(), new dlv(a.dsz, new dme(akhs)));
        o.Add(a.drv.enx(), new dlv(a.drv, new dme(akcy)));
        o.Add(a.dvy.enx(), new dlv(a.dvy, new dme(akpb)));
        o.Add(a.dxe.enx(), new dlv(a.dxe, new dme(akkl)));
        o.Add(a.dwa.enx(), new dlv(a.dwa, new dme(akmr)));
        o.Add(a.dvb.enx(), new dlv(a.dvb, new dme(akkz)));
        o.Add(a.duu.enx(), new dlv(a.duu, new dme(akcs)));
        o.Add(a.dwd.enx(), new dlv(a.dwd, new dme(akmh)));
        o.Add(a.dut.enx(), new dlv(a.dut, new dme(akft)));
        o.Add(a.dxq.enx(), new dlv(a.dxq, new dme(akbs)));
        o.Add(a.dvc.enx(), new dlv(a.dvc, new dme(akez)));
        o.Add(a.dsv.enx(), new dlv(a.dsv, new dme(akjb)));
        o.Add(a.drw.enx(), new dlv(a.drw, new dme(akhc)));
        o.Add(a.due.enx(), new dlv(a.due, new dme(aknu)));
        o.Add(a.dyr.enx(), new dlv(a.dyr, new dme(akij)));
        o.Add(a.duw.enx(), new dlv(a.duw, new dme(akmc)));
        o.Add(a.dxc.enx(), new dlv(a.dxc, new dme(akco)));
        o.Add(a.dvn.enx(), new dlv(a.dvn, new dme(akgl)));
        o.Add(a.dtg.enx(), new dlv(a.dtg, new dme(akha)));
        o.Add(a.dxp.enx(), new dlv(a.dxp, new dme(akiz)));
        o.Add(a.dzl.enx(), new dlv(a.dzl, new dme(akec)));
        o.Add(a.drt.enx(), new dlv(a.drt, new dme(akok)));
        o.Add(a.dwy.enx(), new dlv(a.dwy, new dme(akdk)));
        o.Add(a.dsh.enx(), new dlv(a.dsh, new dme(aklh)));
        o.Add(a.dtr.enx(), new dlv(a.dtr, new dme(akki)));
        o.Add(a.duo.enx(), new dlv(a.duo, new dme(akhv)));
        o.Add(a.drp.enx(), new dlv(a.drp, new dme(akdm)));
        o.Add(a.dte.enx(), new dlv(a.dte, new dme(akfy)));
        o.Add(a.dtq.enx(), new dlv(a.dtq, new dme(aknz)));
        o.Add(a.dvk.enx(), new dlv(a.dvk, new dme(akfe)));
        o.Add(a.dzb.enx(), new dlv(a.dzb, new dme(akht)));
        o.Add(a.dxs.enx(), new dlv(a.dxs, new dme(akgz)));
        // This is the last of the 205 entries. A pair added after it needs a member whose enx()
        // value differs from every key above, or Add throws and the whole table is lost.
        o.Add(a.dyd.enx(), new dlv(a.dyd, new dme(akne)));
        // Returns the newly built dictionary. Each call allocates a separate table along with
        // separate dlv and dme objects, so a caller that adds or removes entries affects only its
        // own copy and not any table from another call.
        return o;
    }
}
