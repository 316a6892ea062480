/*
 * Builds the table that maps an integer command key to a handler entry. BuildCommandHandlers reads
 * 205 command objects from an af instance and uses each one's efz() value as the dictionary key.
 * For each key it stores a dfe that pairs the same command object with a dgc delegate bound to one
 * handler method. Each call builds and returns a new dictionary, and nothing is kept in static
 * state between calls. The af argument must have all these fields populated before the call,
 * because every entry dereferences one of them.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using Topten.JsonKit;
using Topten.RichTextKit;
using Topten.GuiKit;
using Topten.GuiKit.Primitives;

internal sealed partial class CommandHandlerTable {
    /// <summary>
    /// Static factory for the handler table. Its preconditions are that commands and each of the
    /// 205 fields read below are non-null, and that the efz() values of those fields are all
    /// different. A null field throws NullReferenceException at its line. A repeated key makes
    /// Dictionary.Add throw ArgumentException. In either case the exception leaves this method and
    /// no dictionary is returned. Because the method is static, each method group passed to dgc
    /// must name a static method, since there is no instance to bind to.
    /// </summary>
    private static Dictionary<int, dfe> BuildCommandHandlers(af commands) {
        // Capacity 256 is above the 205 entries added below, so the dictionary does not need to
        // grow while it is filled. That leaves 51 slots before the first resize if more lines are
        // added. Raise this figure if the count goes well past 256. Going past it only costs a
        // resize and does not change behaviour.
        var handlers = new Dictionary<int, dfe>(256);

        // Each line follows one fixed shape. The key is the command's efz() value. The value is a
        // dfe built from that same command field plus a dgc created from a method group, so each
        // entry carries the command it is keyed by. The handler method's parameters and return
        // type must match dgc's signature, or the line will not compile. To register another
        // command, add one more line of this shape with a field whose efz() value is not already
        // used.
        handlers.Add(commands.dtn.efz(), new dfe(commands.dtn, new dgc(aint)));
        handlers.Add(commands.dtp.efz(), new dfe(commands.dtp, new dgc(aise)));
        // The field used for the key and the field passed to dfe must be the same one on every
        // line. For example, commands.drr.efz() paired with new dfe(commands.dxa, ...) would still
        // compile. It would then file dxa's command object under drr's key, and a lookup by drr's
        // key would hand back the wrong command.
        handlers.Add(commands.drr.efz(), new dfe(commands.drr, new dgc(aind)));
        handlers.Add(commands.dxa.efz(), new dfe(commands.dxa, new dgc(aivh)));
        handlers.Add(commands.dvo.efz(), new dfe(commands.dvo, new dgc(aiui)));
        handlers.Add(commands.dus.efz(), new dfe(commands.dus, new dgc(aios)));
        handlers.Add(commands.dww.efz(), new dfe(commands.dww, new dgc(aipb)));
        handlers.Add(commands.drf.efz(), new dfe(commands.drf, new dgc(aiup)));
        handlers.Add(commands.duw.efz(), new dfe(commands.duw, new dgc(aixj)));
        handlers.Add(commands.duq.efz(), new dfe(commands.duq, new dgc(aiwl)));
        handlers.Add(commands.dwi.efz(), new dfe(commands.dwi, new dgc(aiqx)));
        handlers.Add(commands.dpk.efz(), new dfe(commands.dpk, new dgc(airp)));
        handlers.Add(commands.dvt.efz(), new dfe(commands.dvt, new dgc(ainx)));
        handlers.Add(commands.dtw.efz(), new dfe(commands.dtw, new dgc(aixh)));
        handlers.Add(commands.dpe.efz(), new dfe(commands.dpe, new dgc(aixn)));
        handlers.Add(commands.dvi.efz(), new dfe(commands.dvi, new dgc(aiqs)));
        handlers.Add(commands.dqn.efz(), new dfe(commands.dqn, new dgc(aiwq)));
        handlers.Add(commands.dtm.efz(), new dfe(commands.dtm, new dgc(airw)));
        handlers.Add(commands.dqj.efz(), new dfe(commands.dqj, new dgc(aipu)));
        handlers.Add(commands.dvm.efz(), new dfe(commands.dvm, new dgc(aimb)));
        handlers.Add(commands.dqh.efz(), new dfe(commands.dqh, new dgc(aixx)));
        handlers.Add(commands.dtz.efz(), new dfe(commands.dtz, new dgc(ainh)));
        handlers.Add(commands.dpc.efz(), new dfe(commands.dpc, new dgc(aine)));
        handlers.Add(commands.duj.efz(), new dfe(commands.duj, new dgc(aing)));
        handlers.Add(commands.dxg.efz(), new dfe(commands.dxg, new dgc(aisj)));
        handlers.Add(commands.due.efz(), new dfe(commands.due, new dgc(aink)));
        handlers.Add(commands.dsi.efz(), new dfe(commands.dsi, new dgc(aitx)));
        handlers.Add(commands.dwq.efz(), new dfe(commands.dwq, new dgc(aiqn)));
        handlers.Add(commands.dvl.efz(), new dfe(commands.dvl, new dgc(aiwj)));
        handlers.Add(commands.dwe.efz(), new dfe(commands.dwe, new dgc(aiyi)));
        handlers.Add(commands.dqz.efz(), new dfe(commands.dqz, new dgc(ailt)));
        handlers.Add(commands.dre.efz(), new dfe(commands.dre, new dgc(aisz)));
        handlers.Add(commands.drt.efz(), new dfe(commands.drt, new dgc(aiwe)));
        handlers.Add(commands.dpu.efz(), new dfe(commands.dpu, new dgc(aimg)));
        handlers.Add(commands.dux.efz(), new dfe(commands.dux, new dgc(aini)));
        handlers.Add(commands.dun.efz(), new dfe(commands.dun, new dgc(ailh)));
        handlers.Add(commands.dsz.efz(), new dfe(commands.dsz, new dgc(aiqq)));
        handlers.Add(commands.dqv.efz(), new dfe(commands.dqv, new dgc(aitg)));
        handlers.Add(commands.dwg.efz(), new dfe(commands.dwg, new dgc(aiov)));
        handlers.Add(commands.dqr.efz(), new dfe(commands.dqr, new dgc(aiqe)));
        handlers.Add(commands.dwb.efz(), new dfe(commands.dwb, new dgc(aixt)));
        handlers.Add(commands.dtg.efz(), new dfe(commands.dtg, new dgc(aisg)));
        handlers.Add(commands.dsm.efz(), new dfe(commands.dsm, new dgc(aimx)));
        handlers.Add(commands.dso.efz(), new dfe(commands.dso, new dgc(aish)));
        handlers.Add(commands.dpn.efz(), new dfe(commands.dpn, new dgc(airy)));
        handlers.Add(commands.dwy.efz(), new dfe(commands.dwy, new dgc(aivd)));
        handlers.Add(commands.dqc.efz(), new dfe(commands.dqc, new dgc(aimw)));
        // Lookups by key do not depend on the order of these Add calls, so lines can be moved or
        // regrouped freely. The exception is a key collision: the duplicate is caught at whichever
        // of the two lines runs second. The first one wins only in the sense that it is already
        // stored when the throw happens.
        handlers.Add(commands.dpg.efz(), new dfe(commands.dpg, new dgc(aina)));
        handlers.Add(commands.dsg.efz(), new dfe(commands.dsg, new dgc(aisa)));
        handlers.Add(commands.dsd.efz(), new dfe(commands.dsd, new dgc(aisk)));
        handlers.Add(commands.dse.efz(), new dfe(commands.dse, new dgc(aisv)));
        handlers.Add(commands.drq.efz(), new dfe(commands.drq, new dgc(aipv)));
        handlers.Add(commands.dsf.efz(), new dfe(commands.dsf, new dgc(aioe)));
        handlers.Add(commands.dvd.efz(), new dfe(commands.dvd, new dgc(aipd)));
        handlers.Add(commands.dqo.efz(), new dfe(commands.dqo, new dgc(aioq)));
        handlers.Add(commands.dpa.efz(), new dfe(commands.dpa, new dgc(aiqy)));
        handlers.Add(commands.duz.efz(), new dfe(commands.duz, new dgc(aitb)));
        handlers.Add(commands.dqa.efz(), new dfe(commands.dqa, new dgc(ainl)));
        handlers.Add(commands.dqx.efz(), new dfe(commands.dqx, new dgc(aipo)));
        handlers.Add(commands.dwr.efz(), new dfe(commands.dwr, new dgc(aiuj)));
        handlers.Add(commands.dpr.efz(), new dfe(commands.dpr, new dgc(aiyb)));
        handlers.Add(commands.dum.efz(), new dfe(commands.dum, new dgc(ainp)));
        handlers.Add(commands.dwj.efz(), new dfe(commands.dwj, new dgc(aisy)));
        handlers.Add(commands.dve.efz(), new dfe(commands.dve, new dgc(aimr)));
        handlers.Add(commands.dtf.efz(), new dfe(commands.dtf, new dgc(aiso)));
        handlers.Add(commands.duo.efz(), new dfe(commands.duo, new dgc(aims)));
        handlers.Add(commands.drx.efz(), new dfe(commands.drx, new dgc(aiyh)));
        handlers.Add(commands.dtv.efz(), new dfe(commands.dtv, new dgc(aiog)));
        handlers.Add(commands.drh.efz(), new dfe(commands.drh, new dgc(ainc)));
        handlers.Add(commands.dqm.efz(), new dfe(commands.dqm, new dgc(aiwo)));
        handlers.Add(commands.dpv.efz(), new dfe(commands.dpv, new dgc(aisx)));
        handlers.Add(commands.dti.efz(), new dfe(commands.dti, new dgc(aivs)));
        handlers.Add(commands.dql.efz(), new dfe(commands.dql, new dgc(aiqr)));
        handlers.Add(commands.dtq.efz(), new dfe(commands.dtq, new dgc(aita)));
        handlers.Add(commands.duv.efz(), new dfe(commands.duv, new dgc(aiqv)));
        handlers.Add(commands.dvq.efz(), new dfe(commands.dvq, new dgc(aipp)));
        handlers.Add(commands.dvh.efz(), new dfe(commands.dvh, new dgc(aiuo)));
        handlers.Add(commands.dpx.efz(), new dfe(commands.dpx, new dgc(airx)));
        handlers.Add(commands.dwm.efz(), new dfe(commands.dwm, new dgc(aixb)));
        handlers.Add(commands.dvy.efz(), new dfe(commands.dvy, new dgc(aiqp)));
        handlers.Add(commands.dsb.efz(), new dfe(commands.dsb, new dgc(aiqf)));
        handlers.Add(commands.dru.efz(), new dfe(commands.dru, new dgc(aixk)));
        handlers.Add(commands.dqu.efz(), new dfe(commands.dqu, new dgc(ainv)));
        handlers.Add(commands.dwl.efz(), new dfe(commands.dwl, new dgc(airm)));
        handlers.Add(commands.dpw.efz(), new dfe(commands.dpw, new dgc(aixq)));
        handlers.Add(commands.dxb.efz(), new dfe(commands.dxb, new dgc(ails)));
        handlers.Add(commands.dqi.efz(), new dfe(commands.dqi, new dgc(aivo)));
        // Two different fields may point at the same command object, or may return equal efz()
        // values. Either case shows up here as an ArgumentException from Add and not as a silent
        // overwrite, because Add never replaces an existing key. Switching to the indexer would
        // turn such a clash into a quiet replacement of the earlier handler.
        handlers.Add(commands.dsw.efz(), new dfe(commands.dsw, new dgc(aivv)));
        handlers.Add(commands.dqp.efz(), new dfe(commands.dqp, new dgc(aivi)));
        handlers.Add(commands.dsq.efz(), new dfe(commands.dsq, new dgc(aiua)));
        handlers.Add(commands.dxf.efz(), new dfe(commands.dxf, new dgc(aiqb)));
        handlers.Add(commands.dpi.efz(), new dfe(commands.dpi, new dgc(aiwr)));
        handlers.Add(commands.dpq.efz(), new dfe(commands.dpq, new dgc(aimj)));
        handlers.Add(commands.dps.efz(), new dfe(commands.dps, new dgc(aiwd)));
        handlers.Add(commands.dvr.efz(), new dfe(commands.dvr, new dgc(aila)));
        handlers.Add(commands.drm.efz(), new dfe(commands.drm, new dgc(aivw)));
        handlers.Add(commands.dvk.efz(), new dfe(commands.dvk, new dgc(ailp)));
        handlers.Add(commands.dvs.efz(), new dfe(commands.dvs, new dgc(aipk)));
        handlers.Add(commands.dua.efz(), new dfe(commands.dua, new dgc(ailc)));
        handlers.Add(commands.dwf.efz(), new dfe(commands.dwf, new dgc(aivr)));
        handlers.Add(commands.dpy.efz(), new dfe(commands.dpy, new dgc(aitv)));
        handlers.Add(commands.dqt.efz(), new dfe(commands.dqt, new dgc(aiul)));
        handlers.Add(commands.dpo.efz(), new dfe(commands.dpo, new dgc(aiop)));
        handlers.Add(commands.dte.efz(), new dfe(commands.dte, new dgc(aiok)));
        handlers.Add(commands.dtb.efz(), new dfe(commands.dtb, new dgc(aitf)));
        handlers.Add(commands.dup.efz(), new dfe(commands.dup, new dgc(aiun)));
        handlers.Add(commands.dvj.efz(), new dfe(commands.dvj, new dgc(aixf)));
        handlers.Add(commands.dtt.efz(), new dfe(commands.dtt, new dgc(aiwg)));
        handlers.Add(commands.dsr.efz(), new dfe(commands.dsr, new dgc(aisb)));
        handlers.Add(commands.drc.efz(), new dfe(commands.drc, new dgc(ainb)));
        handlers.Add(commands.dvu.efz(), new dfe(commands.dvu, new dgc(airc)));
        handlers.Add(commands.dsa.efz(), new dfe(commands.dsa, new dgc(ailr)));
        handlers.Add(commands.dvn.efz(), new dfe(commands.dvn, new dgc(aiux)));
        handlers.Add(commands.drj.efz(), new dfe(commands.drj, new dgc(aima)));
        handlers.Add(commands.dvp.efz(), new dfe(commands.dvp, new dgc(aisn)));
        handlers.Add(commands.duy.efz(), new dfe(commands.duy, new dgc(aiod)));
        handlers.Add(commands.dwh.efz(), new dfe(commands.dwh, new dgc(aion)));
        handlers.Add(commands.dto.efz(), new dfe(commands.dto, new dgc(airf)));
        handlers.Add(commands.dwd.efz(), new dfe(commands.dwd, new dgc(aipn)));
        handlers.Add(commands.dtd.efz(), new dfe(commands.dtd, new dgc(ailz)));
        handlers.Add(commands.dsu.efz(), new dfe(commands.dsu, new dgc(aimy)));
        handlers.Add(commands.dpl.efz(), new dfe(commands.dpl, new dgc(aioc)));
        handlers.Add(commands.dpz.efz(), new dfe(commands.dpz, new dgc(aiyf)));
        handlers.Add(commands.dty.efz(), new dfe(commands.dty, new dgc(aimc)));
        handlers.Add(commands.dui.efz(), new dfe(commands.dui, new dgc(ailw)));
        handlers.Add(commands.dsh.efz(), new dfe(commands.dsh, new dgc(aiuu)));
        handlers.Add(commands.dul.efz(), new dfe(commands.dul, new dgc(aivm)));
        // Each dgc is created when this method runs, and it holds a reference to a static method,
        // so no object instance is captured. The dfe values keep the command objects read from
        // commands, so the returned table keeps those objects reachable for as long as the table
        // itself is alive.
        handlers.Add(commands.dva.efz(), new dfe(commands.dva, new dgc(aiuf)));
        handlers.Add(commands.dxc.efz(), new dfe(commands.dxc, new dgc(aiur)));
        handlers.Add(commands.drk.efz(), new dfe(commands.drk, new dgc(aiky)));
        handlers.Add(commands.dsl.efz(), new dfe(commands.dsl, new dgc(aikt)));
        handlers.Add(commands.dvf.efz(), new dfe(commands.dvf, new dgc(aipg)));
        handlers.Add(commands.dqb.efz(), new dfe(commands.dqb, new dgc(aiya)));
        handlers.Add(commands.dxd.efz(), new dfe(commands.dxd, new dgc(aiml)));
        handlers.Add(commands.dwz.efz(), new dfe(commands.dwz, new dgc(aiqi)));
        handlers.Add(commands.drn.efz(), new dfe(commands.drn, new dgc(aipq)));
        handlers.Add(commands.dph.efz(), new dfe(commands.dph, new dgc(aiuk)));
        handlers.Add(commands.dwk.efz(), new dfe(commands.dwk, new dgc(aivf)));
        handlers.Add(commands.dry.efz(), new dfe(commands.dry, new dgc(aimz)));
        handlers.Add(commands.dsk.efz(), new dfe(commands.dsk, new dgc(aiof)));
        handlers.Add(commands.dsx.efz(), new dfe(commands.dsx, new dgc(airj)));
        handlers.Add(commands.drz.efz(), new dfe(commands.drz, new dgc(aitw)));
        handlers.Add(commands.dss.efz(), new dfe(commands.dss, new dgc(aivz)));
        handlers.Add(commands.dqf.efz(), new dfe(commands.dqf, new dgc(aikw)));
        handlers.Add(commands.dxe.efz(), new dfe(commands.dxe, new dgc(aivb)));
        handlers.Add(commands.dpt.efz(), new dfe(commands.dpt, new dgc(ailm)));
        handlers.Add(commands.dvv.efz(), new dfe(commands.dvv, new dgc(aiwn)));
        handlers.Add(commands.dqd.efz(), new dfe(commands.dqd, new dgc(airs)));
        handlers.Add(commands.dqq.efz(), new dfe(commands.dqq, new dgc(aisd)));
        handlers.Add(commands.dtk.efz(), new dfe(commands.dtk, new dgc(aith)));
        handlers.Add(commands.dwc.efz(), new dfe(commands.dwc, new dgc(aiyg)));
        handlers.Add(commands.dvz.efz(), new dfe(commands.dvz, new dgc(aioj)));
        handlers.Add(commands.dst.efz(), new dfe(commands.dst, new dgc(aiti)));
        handlers.Add(commands.dtc.efz(), new dfe(commands.dtc, new dgc(aiwb)));
        handlers.Add(commands.dtl.efz(), new dfe(commands.dtl, new dgc(aiuw)));
        handlers.Add(commands.duu.efz(), new dfe(commands.duu, new dgc(aimk)));
        handlers.Add(commands.dro.efz(), new dfe(commands.dro, new dgc(aiwa)));
        handlers.Add(commands.drl.efz(), new dfe(commands.drl, new dgc(aite)));
        handlers.Add(commands.drv.efz(), new dfe(commands.drv, new dgc(aixm)));
        handlers.Add(commands.dwn.efz(), new dfe(commands.dwn, new dgc(aits)));
        handlers.Add(commands.dtj.efz(), new dfe(commands.dtj, new dgc(aiym)));
        handlers.Add(commands.dpm.efz(), new dfe(commands.dpm, new dgc(aikv)));
        handlers.Add(commands.doz.efz(), new dfe(commands.doz, new dgc(aiuz)));
        handlers.Add(commands.dqk.efz(), new dfe(commands.dqk, new dgc(airk)));
        handlers.Add(commands.dwv.efz(), new dfe(commands.dwv, new dgc(aixs)));
        handlers.Add(commands.drp.efz(), new dfe(commands.drp, new dgc(aivx)));
        handlers.Add(commands.dvx.efz(), new dfe(commands.dvx, new dgc(aisu)));
        // These lines need efz() to return a value that stays stable for the life of the table. If
        // a command's efz() result changed after this method returns, a lookup with the new value
        // would miss its entry. The entry would stay stored under the value computed here.
        handlers.Add(commands.dvg.efz(), new dfe(commands.dvg, new dgc(aipc)));
        handlers.Add(commands.dqs.efz(), new dfe(commands.dqs, new dgc(ailu)));
        handlers.Add(commands.dsp.efz(), new dfe(commands.dsp, new dgc(aixu)));
        handlers.Add(commands.dwa.efz(), new dfe(commands.dwa, new dgc(ailk)));
        handlers.Add(commands.dws.efz(), new dfe(commands.dws, new dgc(aiss)));
        handlers.Add(commands.dqe.efz(), new dfe(commands.dqe, new dgc(aiqj)));
        handlers.Add(commands.dwp.efz(), new dfe(commands.dwp, new dgc(aisw)));
        handlers.Add(commands.dpj.efz(), new dfe(commands.dpj, new dgc(aile)));
        handlers.Add(commands.dut.efz(), new dfe(commands.dut, new dgc(aiuq)));
        handlers.Add(commands.drs.efz(), new dfe(commands.drs, new dgc(aium)));
        handlers.Add(commands.dpd.efz(), new dfe(commands.dpd, new dgc(aivu)));
        handlers.Add(commands.dwu.efz(), new dfe(commands.dwu, new dgc(ainz)));
        handlers.Add(commands.dpf.efz(), new dfe(commands.dpf, new dgc(aito)));
        handlers.Add(commands.drb.efz(), new dfe(commands.drb, new dgc(aiud)));
        handlers.Add(commands.dwx.efz(), new dfe(commands.dwx, new dgc(aixp)));
        handlers.Add(commands.dud.efz(), new dfe(commands.dud, new dgc(aiom)));
        handlers.Add(commands.dpb.efz(), new dfe(commands.dpb, new dgc(ailv)));
        handlers.Add(commands.dtu.efz(), new dfe(commands.dtu, new dgc(aisc)));
        handlers.Add(commands.dvc.efz(), new dfe(commands.dvc, new dgc(ainm)));
        handlers.Add(commands.dsc.efz(), new dfe(commands.dsc, new dgc(aiku)));
        handlers.Add(commands.dwt.efz(), new dfe(commands.dwt, new dgc(aipm)));
        handlers.Add(commands.duf.efz(), new dfe(commands.duf, new dgc(aily)));
        handlers.Add(commands.dtx.efz(), new dfe(commands.dtx, new dgc(aioi)));
        handlers.Add(commands.dub.efz(), new dfe(commands.dub, new dgc(aipi)));
        handlers.Add(commands.dsy.efz(), new dfe(commands.dsy, new dgc(aiqd)));
        handlers.Add(commands.dtr.efz(), new dfe(commands.dtr, new dgc(aivg)));
        handlers.Add(commands.dra.efz(), new dfe(commands.dra, new dgc(airn)));
        handlers.Add(commands.drd.efz(), new dfe(commands.drd, new dgc(aipf)));
        handlers.Add(commands.dta.efz(), new dfe(commands.dta, new dgc(aimp)));
        handlers.Add(commands.duh.efz(), new dfe(commands.duh, new dgc(aiuc)));
        handlers.Add(commands.dsj.efz(), new dfe(commands.dsj, new dgc(aioz)));
        handlers.Add(commands.dth.efz(), new dfe(commands.dth, new dgc(aitk)));
        handlers.Add(commands.dwo.efz(), new dfe(commands.dwo, new dgc(aipw)));
        handlers.Add(commands.dts.efz(), new dfe(commands.dts, new dgc(aixo)));
        handlers.Add(commands.duk.efz(), new dfe(commands.duk, new dgc(aiwx)));
        handlers.Add(commands.dur.efz(), new dfe(commands.dur, new dgc(aitc)));
        handlers.Add(commands.dqw.efz(), new dfe(commands.dqw, new dgc(aioa)));
        // Final registration; 205 entries have been added in total, from the first Add through
        // this one. New commands can be appended after this line without affecting the entries
        // above. They must still follow the same unique-key rule.
        handlers.Add(commands.duc.efz(), new dfe(commands.duc, new dgc(aild)));

        // Returns the filled dictionary to the caller, who owns it from here on; this method keeps
        // no reference to it. It is a plain Dictionary<int, dfe>. Any later Add or Remove by the
        // caller must not run at the same time as readers on other threads unless the caller adds
        // its own locking. A key that was never registered above is absent, so callers should use
        // TryGetValue or ContainsKey rather than the indexer, which throws KeyNotFoundException.
        return handlers;
    }
}
