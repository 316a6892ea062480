/*
 * Builds a lookup table that maps an integer key, obtained by calling djs() on each RouteId held
 * by a RouteSet, to a RouteBinding that pairs that RouteId with a RouteHandler delegate. The
 * method ahor reads a fixed list of members of the RouteSet it is given and computes a key for
 * each one. It adds one entry per member, 205 in total, to a new dictionary and returns that
 * dictionary to the caller. No state is shared between calls, because every call allocates its own
 * dictionary and its own delegates. The whole build fails if any two routes produce the same key,
 * because Dictionary.Add rejects a duplicate.
 */
using System.Collections.Generic;

internal sealed partial class BindingTableBuilder
{
    /// <summary>
    /// The method creates new RouteBinding and RouteHandler values on every call and caches
    /// nothing, so two calls give two independent tables. Lookups against the result use the int
    /// key, not the RouteId. A caller that wants the binding for a route must therefore compute the
    /// same djs() value for that route that was used here.
    /// </summary>
    private static Dictionary<int, RouteBinding> ahor(RouteSet routes)
    {
        // The initial capacity of 256 is above the 205 entries added below. The table is sized
        // once up front and does not have to grow and rehash while it is being filled. More
        // entries past 256 would still be accepted, at the cost of a resize during the build.
        Dictionary<int, RouteBinding> bindings = new Dictionary<int, RouteBinding>(256);
        
        // Each entry in this first group copies its route into the local variable before computing
        // the key, while the binding is built by reading the same RouteSet member again. The later
        // group drops the local and calls djs() directly on the member, but otherwise follows the
        // same steps.
        RouteId route = routes.drq;
        // Every entry follows one pattern: djs() on the route supplies the key, and the handler is
        // an explicitly constructed RouteHandler over a method named by its simple name. Inside
        // this static method such a name can only bind to a static method, not an instance one.
        // For example, if drq.djs() returned 7, a later lookup of key 7 would give the binding for
        // drq, whose handler calls ahls.
        bindings.Add(route.djs(), new RouteBinding(routes.drq, new RouteHandler(ahls)));
        
        // Reusing one local for every route causes no mix-up, because each key is computed and
        // passed to Add before the next assignment overwrites the local.
        route = routes.dtb;
        bindings.Add(route.djs(), new RouteBinding(routes.dtb, new RouteHandler(ahsx)));
        
        route = routes.dxk;
        bindings.Add(route.djs(), new RouteBinding(routes.dxk, new RouteHandler(ahoj)));
        
        route = routes.drc;
        bindings.Add(route.djs(), new RouteBinding(routes.drc, new RouteHandler(ahxa)));
        
        route = routes.drt;
        bindings.Add(route.djs(), new RouteBinding(routes.drt, new RouteHandler(ahuw)));
        
        route = routes.dxq;
        bindings.Add(route.djs(), new RouteBinding(routes.dxq, new RouteHandler(ahym)));
        
        // Suppose djs() on this route returned the same int as on an earlier route, for example
        // both 7. Add would then throw ArgumentException here, the entries added so far would be
        // lost with the unreturned dictionary, and no table would be produced. It is Add, unlike
        // the indexer setter, that turns such a clash into a failure instead of letting the later
        // binding replace the earlier one.
        route = routes.dti;
        bindings.Add(route.djs(), new RouteBinding(routes.dti, new RouteHandler(ahtr)));
        
        route = routes.dze;
        bindings.Add(route.djs(), new RouteBinding(routes.dze, new RouteHandler(ahoa)));
        
        route = routes.dty;
        bindings.Add(route.djs(), new RouteBinding(routes.dty, new RouteHandler(ahrj)));
        
        route = routes.due;
        bindings.Add(route.djs(), new RouteBinding(routes.due, new RouteHandler(ahsa)));
        
        route = routes.drk;
        bindings.Add(route.djs(), new RouteBinding(routes.drk, new RouteHandler(ahxb)));
        
        route = routes.dwf;
        bindings.Add(route.djs(), new RouteBinding(routes.dwf, new RouteHandler(ahlx)));
        
        route = routes.dzi;
        // Each route is passed into its RouteBinding next to its handler, so every entry carries
        // its RouteId as well as being filed under the RouteId's key.
        bindings.Add(route.djs(), new RouteBinding(routes.dzi, new RouteHandler(ahta)));
        
        route = routes.dwn;
        bindings.Add(route.djs(), new RouteBinding(routes.dwn, new RouteHandler(ahyn)));
        
        route = routes.dwr;
        bindings.Add(route.djs(), new RouteBinding(routes.dwr, new RouteHandler(ahsv)));
        
        route = routes.dvf;
        bindings.Add(route.djs(), new RouteBinding(routes.dvf, new RouteHandler(ahpg)));
        
        route = routes.dxn;
        bindings.Add(route.djs(), new RouteBinding(routes.dxn, new RouteHandler(ahod)));
        
        route = routes.dsi;
        bindings.Add(route.djs(), new RouteBinding(routes.dsi, new RouteHandler(ahrr)));
        
        route = routes.dyb;
        bindings.Add(route.djs(), new RouteBinding(routes.dyb, new RouteHandler(ahqb)));
        
        route = routes.duc;
        bindings.Add(route.djs(), new RouteBinding(routes.duc, new RouteHandler(ahpi)));
        
        route = routes.drf;
        bindings.Add(route.djs(), new RouteBinding(routes.drf, new RouteHandler(ahof)));
        
        route = routes.dxu;
        bindings.Add(route.djs(), new RouteBinding(routes.dxu, new RouteHandler(ahwf)));
        
        route = routes.dvu;
        bindings.Add(route.djs(), new RouteBinding(routes.dvu, new RouteHandler(ahue)));
        
        route = routes.dzc;
        bindings.Add(route.djs(), new RouteBinding(routes.dzc, new RouteHandler(ahma)));
        
        route = routes.dxl;
        bindings.Add(route.djs(), new RouteBinding(routes.dxl, new RouteHandler(ahoz)));
        
        route = routes.dvi;
        bindings.Add(route.djs(), new RouteBinding(routes.dvi, new RouteHandler(ahsb)));
        
        route = routes.dtv;
        bindings.Add(route.djs(), new RouteBinding(routes.dtv, new RouteHandler(ahpr)));
        
        route = routes.dvr;
        bindings.Add(route.djs(), new RouteBinding(routes.dvr, new RouteHandler(ahxw)));
        
        route = routes.dxo;
        bindings.Add(route.djs(), new RouteBinding(routes.dxo, new RouteHandler(ahps)));
        
        route = routes.dub;
        // This is the last entry that goes through the local. The two written forms add the same
        // kind of entry, so a new route can be added in either form.
        bindings.Add(route.djs(), new RouteBinding(routes.dub, new RouteHandler(ahyj)));
        
        // From here on each key is computed inline. The order of the Add calls does not affect
        // lookups by key. It does decide which of two clashing routes raises the exception, since
        // the failure shows up on whichever of the two is added second.
        bindings.Add(routes.dxa.djs(), new RouteBinding(routes.dxa, new RouteHandler(ahwp)));
        bindings.Add(routes.dys.djs(), new RouteBinding(routes.dys, new RouteHandler(ahrw)));
        bindings.Add(routes.dyy.djs(), new RouteBinding(routes.dyy, new RouteHandler(ahxk)));
        bindings.Add(routes.dvg.djs(), new RouteBinding(routes.dvg, new RouteHandler(ahrq)));
        bindings.Add(routes.dxd.djs(), new RouteBinding(routes.dxd, new RouteHandler(ahvl)));
        bindings.Add(routes.dwz.djs(), new RouteBinding(routes.dwz, new RouteHandler(ahyr)));
        bindings.Add(routes.dwk.djs(), new RouteBinding(routes.dwk, new RouteHandler(ahsi)));
        bindings.Add(routes.dvw.djs(), new RouteBinding(routes.dvw, new RouteHandler(ahxl)));
        bindings.Add(routes.dtk.djs(), new RouteBinding(routes.dtk, new RouteHandler(ahmp)));
        bindings.Add(routes.dya.djs(), new RouteBinding(routes.dya, new RouteHandler(ahpa)));
        bindings.Add(routes.dui.djs(), new RouteBinding(routes.dui, new RouteHandler(ahsj)));
        bindings.Add(routes.dtx.djs(), new RouteBinding(routes.dtx, new RouteHandler(ahnl)));
        bindings.Add(routes.dtu.djs(), new RouteBinding(routes.dtu, new RouteHandler(ahvq)));
        bindings.Add(routes.dta.djs(), new RouteBinding(routes.dta, new RouteHandler(ahtm)));
        bindings.Add(routes.dwe.djs(), new RouteBinding(routes.dwe, new RouteHandler(ahva)));
        bindings.Add(routes.dtj.djs(), new RouteBinding(routes.dtj, new RouteHandler(ahno)));
        bindings.Add(routes.dvo.djs(), new RouteBinding(routes.dvo, new RouteHandler(ahpo)));
        bindings.Add(routes.dvj.djs(), new RouteBinding(routes.dvj, new RouteHandler(ahqv)));
        bindings.Add(routes.dul.djs(), new RouteBinding(routes.dul, new RouteHandler(ahqj)));
        bindings.Add(routes.dvq.djs(), new RouteBinding(routes.dvq, new RouteHandler(ahop)));
        bindings.Add(routes.drg.djs(), new RouteBinding(routes.drg, new RouteHandler(ahwd)));
        bindings.Add(routes.dtn.djs(), new RouteBinding(routes.dtn, new RouteHandler(ahqf)));
        bindings.Add(routes.dyo.djs(), new RouteBinding(routes.dyo, new RouteHandler(ahuu)));
        bindings.Add(routes.dwx.djs(), new RouteBinding(routes.dwx, new RouteHandler(ahvf)));
        bindings.Add(routes.dvs.djs(), new RouteBinding(routes.dvs, new RouteHandler(ahlv)));
        bindings.Add(routes.dyw.djs(), new RouteBinding(routes.dyw, new RouteHandler(ahsy)));
        bindings.Add(routes.drd.djs(), new RouteBinding(routes.drd, new RouteHandler(ahvu)));
        bindings.Add(routes.dri.djs(), new RouteBinding(routes.dri, new RouteHandler(ahwg)));
        bindings.Add(routes.dwq.djs(), new RouteBinding(routes.dwq, new RouteHandler(ahlm)));
        bindings.Add(routes.dru.djs(), new RouteBinding(routes.dru, new RouteHandler(ahpf)));
        bindings.Add(routes.dtf.djs(), new RouteBinding(routes.dtf, new RouteHandler(ahpl)));
        bindings.Add(routes.dwo.djs(), new RouteBinding(routes.dwo, new RouteHandler(ahpy)));
        bindings.Add(routes.dyd.djs(), new RouteBinding(routes.dyd, new RouteHandler(ahsp)));
        bindings.Add(routes.dyq.djs(), new RouteBinding(routes.dyq, new RouteHandler(ahpu)));
        bindings.Add(routes.dsy.djs(), new RouteBinding(routes.dsy, new RouteHandler(ahyi)));
        bindings.Add(routes.dsq.djs(), new RouteBinding(routes.dsq, new RouteHandler(ahol)));
        bindings.Add(routes.dur.djs(), new RouteBinding(routes.dur, new RouteHandler(ahpe)));
        bindings.Add(routes.dwj.djs(), new RouteBinding(routes.dwj, new RouteHandler(ahpw)));
        bindings.Add(routes.dws.djs(), new RouteBinding(routes.dws, new RouteHandler(ahxt)));
        bindings.Add(routes.dum.djs(), new RouteBinding(routes.dum, new RouteHandler(ahow)));
        // Building the table only creates delegates and never calls them. Creating a RouteHandler
        // over a method captures that method without running it, so no handler code runs while the
        // table is filled.
        bindings.Add(routes.dyn.djs(), new RouteBinding(routes.dyn, new RouteHandler(ahmb)));
        bindings.Add(routes.dwc.djs(), new RouteBinding(routes.dwc, new RouteHandler(ahnd)));
        bindings.Add(routes.dvk.djs(), new RouteBinding(routes.dvk, new RouteHandler(ahxc)));
        bindings.Add(routes.dsj.djs(), new RouteBinding(routes.dsj, new RouteHandler(ahss)));
        bindings.Add(routes.dyf.djs(), new RouteBinding(routes.dyf, new RouteHandler(ahmc)));
        bindings.Add(routes.dwv.djs(), new RouteBinding(routes.dwv, new RouteHandler(ahob)));
        bindings.Add(routes.dvz.djs(), new RouteBinding(routes.dvz, new RouteHandler(ahvg)));
        bindings.Add(routes.dss.djs(), new RouteBinding(routes.dss, new RouteHandler(ahwm)));
        bindings.Add(routes.dxs.djs(), new RouteBinding(routes.dxs, new RouteHandler(ahqa)));
        bindings.Add(routes.dvp.djs(), new RouteBinding(routes.dvp, new RouteHandler(ahxx)));
        bindings.Add(routes.duu.djs(), new RouteBinding(routes.duu, new RouteHandler(ahyp)));
        bindings.Add(routes.drs.djs(), new RouteBinding(routes.drs, new RouteHandler(ahyf)));
        bindings.Add(routes.dro.djs(), new RouteBinding(routes.dro, new RouteHandler(ahst)));
        bindings.Add(routes.duv.djs(), new RouteBinding(routes.duv, new RouteHandler(ahxg)));
        bindings.Add(routes.dvv.djs(), new RouteBinding(routes.dvv, new RouteHandler(ahvm)));
        bindings.Add(routes.dyc.djs(), new RouteBinding(routes.dyc, new RouteHandler(ahyh)));
        bindings.Add(routes.dsb.djs(), new RouteBinding(routes.dsb, new RouteHandler(ahte)));
        bindings.Add(routes.duf.djs(), new RouteBinding(routes.duf, new RouteHandler(ahpc)));
        bindings.Add(routes.dsa.djs(), new RouteBinding(routes.dsa, new RouteHandler(ahmh)));
        bindings.Add(routes.dwa.djs(), new RouteBinding(routes.dwa, new RouteHandler(ahlo)));
        // All handlers are wrapped in the same RouteHandler delegate type, so each listed method
        // must have a signature compatible with it. A method with different parameters would fail
        // to compile here rather than fail at lookup time.
        bindings.Add(routes.dtg.djs(), new RouteBinding(routes.dtg, new RouteHandler(ahvt)));
        bindings.Add(routes.dxf.djs(), new RouteBinding(routes.dxf, new RouteHandler(ahqe)));
        bindings.Add(routes.duz.djs(), new RouteBinding(routes.duz, new RouteHandler(ahqi)));
        bindings.Add(routes.dyz.djs(), new RouteBinding(routes.dyz, new RouteHandler(ahmq)));
        bindings.Add(routes.dtm.djs(), new RouteBinding(routes.dtm, new RouteHandler(ahnx)));
        bindings.Add(routes.dzh.djs(), new RouteBinding(routes.dzh, new RouteHandler(ahna)));
        bindings.Add(routes.dte.djs(), new RouteBinding(routes.dte, new RouteHandler(ahoq)));
        bindings.Add(routes.dse.djs(), new RouteBinding(routes.dse, new RouteHandler(ahws)));
        bindings.Add(routes.dva.djs(), new RouteBinding(routes.dva, new RouteHandler(ahmz)));
        bindings.Add(routes.drj.djs(), new RouteBinding(routes.drj, new RouteHandler(ahtn)));
        bindings.Add(routes.duh.djs(), new RouteBinding(routes.duh, new RouteHandler(ahoo)));
        bindings.Add(routes.drx.djs(), new RouteBinding(routes.drx, new RouteHandler(ahtz)));
        bindings.Add(routes.dxw.djs(), new RouteBinding(routes.dxw, new RouteHandler(ahnr)));
        bindings.Add(routes.dvx.djs(), new RouteBinding(routes.dvx, new RouteHandler(ahyz)));
        bindings.Add(routes.drh.djs(), new RouteBinding(routes.drh, new RouteHandler(ahvk)));
        bindings.Add(routes.dve.djs(), new RouteBinding(routes.dve, new RouteHandler(ahtd)));
        bindings.Add(routes.dyh.djs(), new RouteBinding(routes.dyh, new RouteHandler(ahsm)));
        bindings.Add(routes.dtq.djs(), new RouteBinding(routes.dtq, new RouteHandler(ahsq)));
        bindings.Add(routes.dvn.djs(), new RouteBinding(routes.dvn, new RouteHandler(ahse)));
        bindings.Add(routes.dyl.djs(), new RouteBinding(routes.dyl, new RouteHandler(ahwy)));
        bindings.Add(routes.dud.djs(), new RouteBinding(routes.dud, new RouteHandler(ahvh)));
        bindings.Add(routes.dsc.djs(), new RouteBinding(routes.dsc, new RouteHandler(ahqr)));
        bindings.Add(routes.dtp.djs(), new RouteBinding(routes.dtp, new RouteHandler(ahok)));
        bindings.Add(routes.dto.djs(), new RouteBinding(routes.dto, new RouteHandler(ahtx)));
        bindings.Add(routes.dvm.djs(), new RouteBinding(routes.dvm, new RouteHandler(ahrm)));
        bindings.Add(routes.dtr.djs(), new RouteBinding(routes.dtr, new RouteHandler(ahys)));
        bindings.Add(routes.dzb.djs(), new RouteBinding(routes.dzb, new RouteHandler(ahmi)));
        bindings.Add(routes.drp.djs(), new RouteBinding(routes.drp, new RouteHandler(ahom)));
        bindings.Add(routes.dyx.djs(), new RouteBinding(routes.dyx, new RouteHandler(ahpt)));
        bindings.Add(routes.dso.djs(), new RouteBinding(routes.dso, new RouteHandler(ahvi)));
        bindings.Add(routes.dyj.djs(), new RouteBinding(routes.dyj, new RouteHandler(ahty)));
        bindings.Add(routes.duq.djs(), new RouteBinding(routes.duq, new RouteHandler(ahsz)));
        bindings.Add(routes.dyu.djs(), new RouteBinding(routes.dyu, new RouteHandler(ahrv)));
        bindings.Add(routes.dxc.djs(), new RouteBinding(routes.dxc, new RouteHandler(ahqy)));
        bindings.Add(routes.dxx.djs(), new RouteBinding(routes.dxx, new RouteHandler(ahpn)));
        bindings.Add(routes.dvc.djs(), new RouteBinding(routes.dvc, new RouteHandler(ahwb)));
        bindings.Add(routes.drr.djs(), new RouteBinding(routes.drr, new RouteHandler(ahot)));
        bindings.Add(routes.dtz.djs(), new RouteBinding(routes.dtz, new RouteHandler(ahlu)));
        bindings.Add(routes.dsm.djs(), new RouteBinding(routes.dsm, new RouteHandler(ahyt)));
        bindings.Add(routes.dvy.djs(), new RouteBinding(routes.dvy, new RouteHandler(ahsd)));
        bindings.Add(routes.dxy.djs(), new RouteBinding(routes.dxy, new RouteHandler(ahox)));
        bindings.Add(routes.dsn.djs(), new RouteBinding(routes.dsn, new RouteHandler(ahye)));
        bindings.Add(routes.dzd.djs(), new RouteBinding(routes.dzd, new RouteHandler(ahro)));
        bindings.Add(routes.dwu.djs(), new RouteBinding(routes.dwu, new RouteHandler(ahny)));
        bindings.Add(routes.dxi.djs(), new RouteBinding(routes.dxi, new RouteHandler(ahnv)));
        bindings.Add(routes.dtt.djs(), new RouteBinding(routes.dtt, new RouteHandler(ahmd)));
        bindings.Add(routes.dsh.djs(), new RouteBinding(routes.dsh, new RouteHandler(ahxm)));
        bindings.Add(routes.dsg.djs(), new RouteBinding(routes.dsg, new RouteHandler(ahsf)));
        bindings.Add(routes.dwd.djs(), new RouteBinding(routes.dwd, new RouteHandler(ahtc)));
        bindings.Add(routes.dyg.djs(), new RouteBinding(routes.dyg, new RouteHandler(ahra)));
        // A key may be any int, including zero or a negative number, because the dictionary places
        // no range on its keys. The only requirement is that each route's djs() value differs from
        // every other route's value in this list.
        bindings.Add(routes.dyi.djs(), new RouteBinding(routes.dyi, new RouteHandler(ahyw)));
        bindings.Add(routes.drm.djs(), new RouteBinding(routes.drm, new RouteHandler(ahud)));
        bindings.Add(routes.dug.djs(), new RouteBinding(routes.dug, new RouteHandler(ahmo)));
        bindings.Add(routes.dxt.djs(), new RouteBinding(routes.dxt, new RouteHandler(ahxj)));
        bindings.Add(routes.duy.djs(), new RouteBinding(routes.duy, new RouteHandler(ahxh)));
        bindings.Add(routes.dtl.djs(), new RouteBinding(routes.dtl, new RouteHandler(ahti)));
        bindings.Add(routes.dtd.djs(), new RouteBinding(routes.dtd, new RouteHandler(ahur)));
        bindings.Add(routes.dsl.djs(), new RouteBinding(routes.dsl, new RouteHandler(ahxr)));
        bindings.Add(routes.dup.djs(), new RouteBinding(routes.dup, new RouteHandler(ahyy)));
        bindings.Add(routes.dsv.djs(), new RouteBinding(routes.dsv, new RouteHandler(ahsn)));
        bindings.Add(routes.dts.djs(), new RouteBinding(routes.dts, new RouteHandler(ahth)));
        bindings.Add(routes.dus.djs(), new RouteBinding(routes.dus, new RouteHandler(ahvo)));
        bindings.Add(routes.dsp.djs(), new RouteBinding(routes.dsp, new RouteHandler(ahxd)));
        bindings.Add(routes.dua.djs(), new RouteBinding(routes.dua, new RouteHandler(ahzg)));
        bindings.Add(routes.dye.djs(), new RouteBinding(routes.dye, new RouteHandler(ahwo)));
        bindings.Add(routes.dsr.djs(), new RouteBinding(routes.dsr, new RouteHandler(ahqs)));
        bindings.Add(routes.dzg.djs(), new RouteBinding(routes.dzg, new RouteHandler(ahnq)));
        bindings.Add(routes.dsd.djs(), new RouteBinding(routes.dsd, new RouteHandler(ahze)));
        bindings.Add(routes.drz.djs(), new RouteBinding(routes.drz, new RouteHandler(ahwe)));
        bindings.Add(routes.dzf.djs(), new RouteBinding(routes.dzf, new RouteHandler(ahqu)));
        bindings.Add(routes.dxj.djs(), new RouteBinding(routes.dxj, new RouteHandler(ahpb)));
        bindings.Add(routes.dwi.djs(), new RouteBinding(routes.dwi, new RouteHandler(ahtg)));
        bindings.Add(routes.dyt.djs(), new RouteBinding(routes.dyt, new RouteHandler(ahrg)));
        bindings.Add(routes.dsx.djs(), new RouteBinding(routes.dsx, new RouteHandler(ahvj)));
        bindings.Add(routes.dwg.djs(), new RouteBinding(routes.dwg, new RouteHandler(ahuj)));
        bindings.Add(routes.dwb.djs(), new RouteBinding(routes.dwb, new RouteHandler(ahuf)));
        bindings.Add(routes.dyp.djs(), new RouteBinding(routes.dyp, new RouteHandler(ahmv)));
        bindings.Add(routes.dut.djs(), new RouteBinding(routes.dut, new RouteHandler(ahuv)));
        bindings.Add(routes.dry.djs(), new RouteBinding(routes.dry, new RouteHandler(ahwr)));
        bindings.Add(routes.dvd.djs(), new RouteBinding(routes.dvd, new RouteHandler(ahrt)));
        bindings.Add(routes.dzj.djs(), new RouteBinding(routes.dzj, new RouteHandler(ahqz)));
        bindings.Add(routes.dwp.djs(), new RouteBinding(routes.dwp, new RouteHandler(ahnh)));
        bindings.Add(routes.dxz.djs(), new RouteBinding(routes.dxz, new RouteHandler(ahnf)));
        bindings.Add(routes.dxr.djs(), new RouteBinding(routes.dxr, new RouteHandler(ahzd)));
        bindings.Add(routes.dxg.djs(), new RouteBinding(routes.dxg, new RouteHandler(ahya)));
        bindings.Add(routes.dvh.djs(), new RouteBinding(routes.dvh, new RouteHandler(ahmg)));
        bindings.Add(routes.duo.djs(), new RouteBinding(routes.duo, new RouteHandler(ahpj)));
        bindings.Add(routes.dvt.djs(), new RouteBinding(routes.dvt, new RouteHandler(ahyc)));
        bindings.Add(routes.dre.djs(), new RouteBinding(routes.dre, new RouteHandler(ahoe)));
        bindings.Add(routes.dtc.djs(), new RouteBinding(routes.dtc, new RouteHandler(ahnb)));
        bindings.Add(routes.drl.djs(), new RouteBinding(routes.drl, new RouteHandler(ahqw)));
        bindings.Add(routes.dst.djs(), new RouteBinding(routes.dst, new RouteHandler(ahpx)));
        bindings.Add(routes.dyk.djs(), new RouteBinding(routes.dyk, new RouteHandler(ahtv)));
        bindings.Add(routes.dza.djs(), new RouteBinding(routes.dza, new RouteHandler(ahvd)));
        bindings.Add(routes.dwy.djs(), new RouteBinding(routes.dwy, new RouteHandler(ahne)));
        bindings.Add(routes.dwm.djs(), new RouteBinding(routes.dwm, new RouteHandler(ahnm)));
        bindings.Add(routes.dyv.djs(), new RouteBinding(routes.dyv, new RouteHandler(ahvz)));
        bindings.Add(routes.dxv.djs(), new RouteBinding(routes.dxv, new RouteHandler(ahuo)));
        bindings.Add(routes.dth.djs(), new RouteBinding(routes.dth, new RouteHandler(ahwi)));
        bindings.Add(routes.dwt.djs(), new RouteBinding(routes.dwt, new RouteHandler(ahxe)));
        bindings.Add(routes.dvb.djs(), new RouteBinding(routes.dvb, new RouteHandler(ahxp)));
        bindings.Add(routes.drw.djs(), new RouteBinding(routes.drw, new RouteHandler(ahmk)));
        bindings.Add(routes.dxp.djs(), new RouteBinding(routes.dxp, new RouteHandler(ahoi)));
        bindings.Add(routes.duw.djs(), new RouteBinding(routes.duw, new RouteHandler(ahza)));
        bindings.Add(routes.duk.djs(), new RouteBinding(routes.duk, new RouteHandler(ahpz)));
        bindings.Add(routes.drv.djs(), new RouteBinding(routes.drv, new RouteHandler(ahmj)));
        bindings.Add(routes.dux.djs(), new RouteBinding(routes.dux, new RouteHandler(ahwq)));
        bindings.Add(routes.dsf.djs(), new RouteBinding(routes.dsf, new RouteHandler(ahto)));
        bindings.Add(routes.duj.djs(), new RouteBinding(routes.duj, new RouteHandler(ahxf)));
        bindings.Add(routes.dxh.djs(), new RouteBinding(routes.dxh, new RouteHandler(ahmr)));
        bindings.Add(routes.dym.djs(), new RouteBinding(routes.dym, new RouteHandler(ahml)));
        bindings.Add(routes.dun.djs(), new RouteBinding(routes.dun, new RouteHandler(ahvs)));
        bindings.Add(routes.dsu.djs(), new RouteBinding(routes.dsu, new RouteHandler(ahtq)));
        bindings.Add(routes.dtw.djs(), new RouteBinding(routes.dtw, new RouteHandler(ahry)));
        // This final Add brings the count to 205 entries. With an initial capacity of 256, another
        // 51 routes could be appended after it before the dictionary would have to grow during the
        // build.
        bindings.Add(routes.dww.djs(), new RouteBinding(routes.dww, new RouteHandler(ahql)));
        
        // The dictionary is returned as its concrete type, so the caller can still add or remove
        // bindings afterwards. Such changes affect only that caller's table, because each call to
        // ahor builds a new one.
        return bindings;
    }
}
