/*
 * Builds a lookup table from integer keys to entries, each pairing one member of a v instance with
 * a dgq built from a method named in this class's scope. The only method, ajdf, reads a fixed list
 * of 205 members from the source, in the order written. For each member it takes the key from that
 * member's dyu() and stores a new dgu holding the member and its handler. The method is static and
 * keeps no state between calls, so every call builds a separate dictionary and returns it to the
 * caller.
 */
using System.Collections.Generic;

internal sealed partial class dje_qYNWPNLD57P652JLPY26WSKE8378DFKVACQDNKHRFUNDP9BBJ7Z6A_ejd
{
    /// <summary>
    /// Takes one source object and returns a new Dictionary&lt;int, dgu&gt; with one entry per
    /// listed member, 205 in all when every key is distinct. Nothing is cached or shared: repeated
    /// calls rebuild the whole table and allocate new dgu and dgq objects each time. If any step
    /// throws, whether a dyu() call or a duplicate key in Add, the method stops there. The map
    /// filled so far is local, so it is discarded and the caller receives no table at all.
    /// </summary>
    static Dictionary<int, dgu> ajdf(v source)
    {
        // The initial capacity of 256 covers the 205 entries added below, leaving 51 spare slots,
        // so the dictionary never has to grow while it is being filled. If entries are added past
        // 256, Dictionary still grows on its own, so nothing fails. The table only loses its
        // pre-sized allocation, so raise this number when the list grows.
        var map = new Dictionary<int, dgu>(256);

        {
            // Each block has its own braces so that the local name item can be declared again in
            // every block without clashing. The key is never written as a constant here. It is
            // computed at run time from the member's own dyu(), so the member decides which int it
            // is filed under. The value pairs that same member with a dgq built from the named
            // method.
            var item = source.dmd; map.Add(item.dyu(), new dgu(source.dmd, new dgq(ajdw)));
        }
        {
            // Add is used rather than the indexer, so a repeated key throws ArgumentException
            // instead of silently replacing an earlier entry. For example, if dpe.dyu() returned
            // the same int as dmd.dyu() in the block above, the build would stop at this block and
            // ajdf would return nothing. Every member's dyu() result must therefore differ from
            // all the others in the list.
            var item = source.dpe; map.Add(item.dyu(), new dgu(source.dpe, new dgq(ajej)));
        }
        {
            // The member is read twice: once into item to compute the key, and again when the dgu
            // is constructed. The key and the stored member describe the same object only as long
            // as reading source.drb returns that same object both times. Keep the two reads naming
            // the same member when editing a block, or the key and the stored entry will disagree.
            var item = source.drb; map.Add(item.dyu(), new dgu(source.drb, new dgq(ajhi)));
        }
        {
            // Worked example of a lookup: suppose dob.dyu() returns 7 at build time. Then map[7]
            // yields the dgu made here, which holds dob together with the dgq created from ajbw.
            // No other block can use key 7, because Add would reject it.
            var item = source.dob; map.Add(item.dyu(), new dgu(source.dob, new dgq(ajbw)));
        }
        {
            var item = source.dtb; map.Add(item.dyu(), new dgu(source.dtb, new dgq(ajci)));
        }
        {
            var item = source.dsz; map.Add(item.dyu(), new dgu(source.dsz, new dgq(aizu)));
        }
        {
            var item = source.dor; map.Add(item.dyu(), new dgu(source.dor, new dgq(ajgi)));
        }
        {
            var item = source.dpj; map.Add(item.dyu(), new dgu(source.dpj, new dgq(ajcz)));
        }
        {
            var item = source.dmo; map.Add(item.dyu(), new dgu(source.dmo, new dgq(ajha)));
        }
        {
            var item = source.dqw; map.Add(item.dyu(), new dgu(source.dqw, new dgq(ajeu)));
        }
        {
            var item = source.dng; map.Add(item.dyu(), new dgu(source.dng, new dgq(ajbo)));
        }
        {
            var item = source.dlu; map.Add(item.dyu(), new dgu(source.dlu, new dgq(ajcc)));
        }
        {
            var item = source.dsc; map.Add(item.dyu(), new dgu(source.dsc, new dgq(aiyt)));
        }
        {
            var item = source.dov; map.Add(item.dyu(), new dgu(source.dov, new dgq(aiwz)));
        }
        {
            var item = source.dsa; map.Add(item.dyu(), new dgu(source.dsa, new dgq(ajar)));
        }
        {
            var item = source.dtf; map.Add(item.dyu(), new dgu(source.dtf, new dgq(aixm)));
        }
        {
            var item = source.drx; map.Add(item.dyu(), new dgu(source.drx, new dgq(ajga)));
        }
        {
            var item = source.dri; map.Add(item.dyu(), new dgu(source.dri, new dgq(ajbt)));
        }
        {
            var item = source.dlv; map.Add(item.dyu(), new dgu(source.dlv, new dgq(ajcp)));
        }
        {
            var item = source.drc; map.Add(item.dyu(), new dgu(source.drc, new dgq(aixt)));
        }
        {
            var item = source.doy; map.Add(item.dyu(), new dgu(source.doy, new dgq(ajdq)));
        }
        {
            var item = source.dmi; map.Add(item.dyu(), new dgu(source.dmi, new dgq(ajhl)));
        }
        {
            var item = source.dnw; map.Add(item.dyu(), new dgu(source.dnw, new dgq(aiuy)));
        }
        {
            var item = source.dln; map.Add(item.dyu(), new dgu(source.dln, new dgq(ajfk)));
        }
        {
            var item = source.dni; map.Add(item.dyu(), new dgu(source.dni, new dgq(ajgd)));
        }
        {
            var item = source.dpx; map.Add(item.dyu(), new dgu(source.dpx, new dgq(aivi)));
        }
        {
            var item = source.dqa; map.Add(item.dyu(), new dgu(source.dqa, new dgq(aiuf)));
        }
        {
            var item = source.dtl; map.Add(item.dyu(), new dgu(source.dtl, new dgq(aixk)));
        }
        {
            var item = source.dps; map.Add(item.dyu(), new dgu(source.dps, new dgq(aiyc)));
        }
        {
            var item = source.dte; map.Add(item.dyu(), new dgu(source.dte, new dgq(aiui)));
        }
        {
            // This block ends the first run of 31 entries. Apart from the blank line that follows,
            // nothing sets these 31 apart from the ones after them. They go into the same map
            // through the same steps.
            var item = source.doe; map.Add(item.dyu(), new dgu(source.doe, new dgq(aixz)));
        }

        {
            // The second run of 174 entries begins here. The blank line above has no effect at run
            // time. Entries in both runs share one key space, so a key in this run clashing with
            // any of the first 31 fails in Add just as a clash inside one run would.
            var item = source.dto; map.Add(item.dyu(), new dgu(source.dto, new dgq(aizt)));
        }
        {
            var item = source.dlw; map.Add(item.dyu(), new dgu(source.dlw, new dgq(aixp)));
        }
        {
            var item = source.dlz; map.Add(item.dyu(), new dgu(source.dlz, new dgq(aizl)));
        }
        {
            var item = source.dru; map.Add(item.dyu(), new dgu(source.dru, new dgq(ajbi)));
        }
        {
            var item = source.drd; map.Add(item.dyu(), new dgu(source.drd, new dgq(aivg)));
        }
        {
            var item = source.dmu; map.Add(item.dyu(), new dgu(source.dmu, new dgq(ajgm)));
        }
        {
            var item = source.dtr; map.Add(item.dyu(), new dgu(source.dtr, new dgq(aiww)));
        }
        {
            var item = source.dry; map.Add(item.dyu(), new dgu(source.dry, new dgq(ajbh)));
        }
        {
            var item = source.drw; map.Add(item.dyu(), new dgu(source.drw, new dgq(aivr)));
        }
        {
            var item = source.dqy; map.Add(item.dyu(), new dgu(source.dqy, new dgq(ajfp)));
        }
        {
            var item = source.dnh; map.Add(item.dyu(), new dgu(source.dnh, new dgq(aizp)));
        }
        {
            var item = source.dsf; map.Add(item.dyu(), new dgu(source.dsf, new dgq(aizw)));
        }
        {
            var item = source.dtd; map.Add(item.dyu(), new dgu(source.dtd, new dgq(ajgp)));
        }
        {
            var item = source.dtc; map.Add(item.dyu(), new dgu(source.dtc, new dgq(aivv)));
        }
        {
            var item = source.dll; map.Add(item.dyu(), new dgu(source.dll, new dgq(ajab)));
        }
        {
            var item = source.dnk; map.Add(item.dyu(), new dgu(source.dnk, new dgq(ajfv)));
        }
        {
            var item = source.dsv; map.Add(item.dyu(), new dgu(source.dsv, new dgq(ajfn)));
        }
        {
            var item = source.dpv; map.Add(item.dyu(), new dgu(source.dpv, new dgq(aivu)));
        }
        {
            var item = source.dqm; map.Add(item.dyu(), new dgu(source.dqm, new dgq(ajay)));
        }
        {
            var item = source.dmg; map.Add(item.dyu(), new dgu(source.dmg, new dgq(aiuv)));
        }
        {
            var item = source.drn; map.Add(item.dyu(), new dgu(source.drn, new dgq(ajff)));
        }
        {
            var item = source.dnu; map.Add(item.dyu(), new dgu(source.dnu, new dgq(aiwv)));
        }
        {
            var item = source.dss; map.Add(item.dyu(), new dgu(source.dss, new dgq(aizi)));
        }
        {
            var item = source.dmq; map.Add(item.dyu(), new dgu(source.dmq, new dgq(ajei)));
        }
        {
            var item = source.dmy; map.Add(item.dyu(), new dgu(source.dmy, new dgq(ajbl)));
        }
        {
            var item = source.dqz; map.Add(item.dyu(), new dgu(source.dqz, new dgq(ajal)));
        }
        {
            var item = source.dsy; map.Add(item.dyu(), new dgu(source.dsy, new dgq(aixj)));
        }
        {
            var item = source.dpa; map.Add(item.dyu(), new dgu(source.dpa, new dgq(ajfb)));
        }
        {
            var item = source.dpg; map.Add(item.dyu(), new dgu(source.dpg, new dgq(aiyr)));
        }
        {
            var item = source.dos; map.Add(item.dyu(), new dgu(source.dos, new dgq(aity)));
        }
        {
            var item = source.dof; map.Add(item.dyu(), new dgu(source.dof, new dgq(aiuu)));
        }
        {
            var item = source.drk; map.Add(item.dyu(), new dgu(source.drk, new dgq(aiug)));
        }
        {
            var item = source.dsp; map.Add(item.dyu(), new dgu(source.dsp, new dgq(aiwy)));
        }
        {
            var item = source.dqk; map.Add(item.dyu(), new dgu(source.dqk, new dgq(aitx)));
        }
        {
            var item = source.dpb; map.Add(item.dyu(), new dgu(source.dpb, new dgq(ajgu)));
        }
        {
            var item = source.dsh; map.Add(item.dyu(), new dgu(source.dsh, new dgq(ajcg)));
        }
        {
            var item = source.dpz; map.Add(item.dyu(), new dgu(source.dpz, new dgq(ajcu)));
        }
        {
            var item = source.dna; map.Add(item.dyu(), new dgu(source.dna, new dgq(ajdj)));
        }
        {
            var item = source.drg; map.Add(item.dyu(), new dgu(source.drg, new dgq(aive)));
        }
        {
            var item = source.drh; map.Add(item.dyu(), new dgu(source.drh, new dgq(aizh)));
        }
        {
            var item = source.dmb; map.Add(item.dyu(), new dgu(source.dmb, new dgq(aixl)));
        }
        {
            var item = source.dlo; map.Add(item.dyu(), new dgu(source.dlo, new dgq(ajdu)));
        }
        {
            var item = source.dtg; map.Add(item.dyu(), new dgu(source.dtg, new dgq(ajgs)));
        }
        {
            var item = source.dmj; map.Add(item.dyu(), new dgu(source.dmj, new dgq(aiwh)));
        }
        {
            var item = source.doj; map.Add(item.dyu(), new dgu(source.doj, new dgq(ajck)));
        }
        {
            var item = source.dqp; map.Add(item.dyu(), new dgu(source.dqp, new dgq(ajgz)));
        }
        {
            var item = source.dmm; map.Add(item.dyu(), new dgu(source.dmm, new dgq(aiwm)));
        }
        {
            var item = source.dsi; map.Add(item.dyu(), new dgu(source.dsi, new dgq(aizn)));
        }
        {
            var item = source.dqx; map.Add(item.dyu(), new dgu(source.dqx, new dgq(ajdn)));
        }
        {
            var item = source.dqf; map.Add(item.dyu(), new dgu(source.dqf, new dgq(ajho)));
        }
        {
            var item = source.dnf; map.Add(item.dyu(), new dgu(source.dnf, new dgq(ajfs)));
        }
        {
            var item = source.dpl; map.Add(item.dyu(), new dgu(source.dpl, new dgq(ajby)));
        }
        {
            var item = source.dlt; map.Add(item.dyu(), new dgu(source.dlt, new dgq(aiyz)));
        }
        {
            var item = source.dmn; map.Add(item.dyu(), new dgu(source.dmn, new dgq(ajco)));
        }
        {
            var item = source.dqi; map.Add(item.dyu(), new dgu(source.dqi, new dgq(ajce)));
        }
        {
            var item = source.dsb; map.Add(item.dyu(), new dgu(source.dsb, new dgq(ajgo)));
        }
        {
            var item = source.dma; map.Add(item.dyu(), new dgu(source.dma, new dgq(ajgw)));
        }
        {
            var item = source.dpo; map.Add(item.dyu(), new dgu(source.dpo, new dgq(ajfo)));
        }
        {
            var item = source.drf; map.Add(item.dyu(), new dgu(source.drf, new dgq(aiyo)));
        }
        {
            var item = source.dqr; map.Add(item.dyu(), new dgu(source.dqr, new dgq(ajev)));
        }
        {
            var item = source.dqh; map.Add(item.dyu(), new dgu(source.dqh, new dgq(aivb)));
        }
        {
            var item = source.dtp; map.Add(item.dyu(), new dgu(source.dtp, new dgq(ajbs)));
        }
        {
            var item = source.dnl; map.Add(item.dyu(), new dgu(source.dnl, new dgq(aiuq)));
        }
        {
            var item = source.doz; map.Add(item.dyu(), new dgu(source.doz, new dgq(ajfl)));
        }
        {
            var item = source.dsr; map.Add(item.dyu(), new dgu(source.dsr, new dgq(aiwq)));
        }
        {
            // The order of the Add calls does not affect lookups, which depend only on the int
            // key. Order matters only when a key repeats. In that case the later of the two
            // blocks, in the order written, is the one that throws. All entries added before it
            // are lost with the discarded local map.
            var item = source.dns; map.Add(item.dyu(), new dgu(source.dns, new dgq(aitu)));
        }
        {
            var item = source.dsj; map.Add(item.dyu(), new dgu(source.dsj, new dgq(aivs)));
        }
        {
            var item = source.dts; map.Add(item.dyu(), new dgu(source.dts, new dgq(aixe)));
        }
        {
            var item = source.drv; map.Add(item.dyu(), new dgu(source.drv, new dgq(aixc)));
        }
        {
            var item = source.dpn; map.Add(item.dyu(), new dgu(source.dpn, new dgq(aivk)));
        }
        {
            var item = source.dpf; map.Add(item.dyu(), new dgu(source.dpf, new dgq(aizo)));
        }
        {
            var item = source.dqv; map.Add(item.dyu(), new dgu(source.dqv, new dgq(aizf)));
        }
        {
            var item = source.dqd; map.Add(item.dyu(), new dgu(source.dqd, new dgq(ajbd)));
        }
        {
            var item = source.dpp; map.Add(item.dyu(), new dgu(source.dpp, new dgq(ajgc)));
        }
        {
            var item = source.dny; map.Add(item.dyu(), new dgu(source.dny, new dgq(aiut)));
        }
        {
            var item = source.dpd; map.Add(item.dyu(), new dgu(source.dpd, new dgq(aivj)));
        }
        {
            var item = source.doq; map.Add(item.dyu(), new dgu(source.doq, new dgq(aixg)));
        }
        {
            var item = source.doh; map.Add(item.dyu(), new dgu(source.doh, new dgq(aiuh)));
        }
        {
            var item = source.dsd; map.Add(item.dyu(), new dgu(source.dsd, new dgq(ajgj)));
        }
        {
            var item = source.dqs; map.Add(item.dyu(), new dgu(source.dqs, new dgq(ajez)));
        }
        {
            var item = source.dnx; map.Add(item.dyu(), new dgu(source.dnx, new dgq(ajcd)));
        }
        {
            var item = source.dtm; map.Add(item.dyu(), new dgu(source.dtm, new dgq(aizk)));
        }
        {
            var item = source.dqc; map.Add(item.dyu(), new dgu(source.dqc, new dgq(ajct)));
        }
        {
            var item = source.dsx; map.Add(item.dyu(), new dgu(source.dsx, new dgq(ajfq)));
        }
        {
            var item = source.dtk; map.Add(item.dyu(), new dgu(source.dtk, new dgq(ajbk)));
        }
        {
            var item = source.dsm; map.Add(item.dyu(), new dgu(source.dsm, new dgq(ajav)));
        }
        {
            var item = source.dpi; map.Add(item.dyu(), new dgu(source.dpi, new dgq(ajea)));
        }
        {
            var item = source.doo; map.Add(item.dyu(), new dgu(source.doo, new dgq(ajak)));
        }
        {
            var item = source.dok; map.Add(item.dyu(), new dgu(source.dok, new dgq(ajhm)));
        }
        {
            var item = source.dsg; map.Add(item.dyu(), new dgu(source.dsg, new dgq(aiuk)));
        }
        {
            var item = source.dou; map.Add(item.dyu(), new dgu(source.dou, new dgq(ajhf)));
        }
        {
            var item = source.dnd; map.Add(item.dyu(), new dgu(source.dnd, new dgq(ajgh)));
        }
        {
            var item = source.dlx; map.Add(item.dyu(), new dgu(source.dlx, new dgq(ajee)));
        }
        {
            var item = source.dne; map.Add(item.dyu(), new dgu(source.dne, new dgq(aiyd)));
        }
        {
            var item = source.drp; map.Add(item.dyu(), new dgu(source.drp, new dgq(ajfe)));
        }
        {
            var item = source.dol; map.Add(item.dyu(), new dgu(source.dol, new dgq(ajaw)));
        }
        {
            var item = source.dnp; map.Add(item.dyu(), new dgu(source.dnp, new dgq(ajcw)));
        }
        {
            var item = source.dnz; map.Add(item.dyu(), new dgu(source.dnz, new dgq(ajel)));
        }
        {
            var item = source.don; map.Add(item.dyu(), new dgu(source.don, new dgq(ajex)));
        }
        {
            var item = source.dop; map.Add(item.dyu(), new dgu(source.dop, new dgq(ajcr)));
        }
        {
            var item = source.dly; map.Add(item.dyu(), new dgu(source.dly, new dgq(ajcb)));
        }
        {
            var item = source.dsu; map.Add(item.dyu(), new dgu(source.dsu, new dgq(aiur)));
        }
        {
            var item = source.doc; map.Add(item.dyu(), new dgu(source.doc, new dgq(ajaj)));
        }
        {
            var item = source.dqg; map.Add(item.dyu(), new dgu(source.dqg, new dgq(ajah)));
        }
        {
            var item = source.dnn; map.Add(item.dyu(), new dgu(source.dnn, new dgq(aiup)));
        }
        {
            var item = source.dnb; map.Add(item.dyu(), new dgu(source.dnb, new dgq(ajeg)));
        }
        {
            var item = source.dqj; map.Add(item.dyu(), new dgu(source.dqj, new dgq(ajax)));
        }
        {
            var item = source.dnt; map.Add(item.dyu(), new dgu(source.dnt, new dgq(aivz)));
        }
        {
            var item = source.dml; map.Add(item.dyu(), new dgu(source.dml, new dgq(ajec)));
        }
        {
            var item = source.dmx; map.Add(item.dyu(), new dgu(source.dmx, new dgq(ajao)));
        }
        {
            var item = source.dow; map.Add(item.dyu(), new dgu(source.dow, new dgq(aiyb)));
        }
        {
            var item = source.dmc; map.Add(item.dyu(), new dgu(source.dmc, new dgq(aiwd)));
        }
        {
            var item = source.dno; map.Add(item.dyu(), new dgu(source.dno, new dgq(ajeq)));
        }
        {
            var item = source.dmw; map.Add(item.dyu(), new dgu(source.dmw, new dgq(ajfi)));
        }
        {
            var item = source.dmh; map.Add(item.dyu(), new dgu(source.dmh, new dgq(ajgv)));
        }
        {
            var item = source.dme; map.Add(item.dyu(), new dgu(source.dme, new dgq(aiva)));
        }
        {
            var item = source.drr; map.Add(item.dyu(), new dgu(source.drr, new dgq(aizc)));
        }
        {
            var item = source.drt; map.Add(item.dyu(), new dgu(source.drt, new dgq(ajbc)));
        }
        {
            var item = source.dsl; map.Add(item.dyu(), new dgu(source.dsl, new dgq(aitv)));
        }
        {
            var item = source.dra; map.Add(item.dyu(), new dgu(source.dra, new dgq(aiua)));
        }
        {
            var item = source.dtn; map.Add(item.dyu(), new dgu(source.dtn, new dgq(aizz)));
        }
        {
            var item = source.dre; map.Add(item.dyu(), new dgu(source.dre, new dgq(aixr)));
        }
        {
            var item = source.dmt; map.Add(item.dyu(), new dgu(source.dmt, new dgq(aiuc)));
        }
        {
            var item = source.dnc; map.Add(item.dyu(), new dgu(source.dnc, new dgq(ajfg)));
        }
        {
            var item = source.dms; map.Add(item.dyu(), new dgu(source.dms, new dgq(aizy)));
        }
        {
            var item = source.drz; map.Add(item.dyu(), new dgu(source.drz, new dgq(aiym)));
        }
        {
            var item = source.dso; map.Add(item.dyu(), new dgu(source.dso, new dgq(ajdc)));
        }
        {
            var item = source.dom; map.Add(item.dyu(), new dgu(source.dom, new dgq(aize)));
        }
        {
            var item = source.dnj; map.Add(item.dyu(), new dgu(source.dnj, new dgq(ajbv)));
        }
        {
            var item = source.dmf; map.Add(item.dyu(), new dgu(source.dmf, new dgq(aixs)));
        }
        {
            var item = source.doi; map.Add(item.dyu(), new dgu(source.doi, new dgq(aixv)));
        }
        {
            var item = source.dod; map.Add(item.dyu(), new dgu(source.dod, new dgq(ajdo)));
        }
        {
            var item = source.drl; map.Add(item.dyu(), new dgu(source.drl, new dgq(ajgg)));
        }
        {
            var item = source.dnv; map.Add(item.dyu(), new dgu(source.dnv, new dgq(ajhn)));
        }
        {
            var item = source.dtq; map.Add(item.dyu(), new dgu(source.dtq, new dgq(ajhe)));
        }
        {
            var item = source.dpu; map.Add(item.dyu(), new dgu(source.dpu, new dgq(aiyq)));
        }
        {
            var item = source.dpt; map.Add(item.dyu(), new dgu(source.dpt, new dgq(aiya)));
        }
        {
            var item = source.dmr; map.Add(item.dyu(), new dgu(source.dmr, new dgq(ajdv)));
        }
        {
            var item = source.dtj; map.Add(item.dyu(), new dgu(source.dtj, new dgq(ajdd)));
        }
        {
            var item = source.dpq; map.Add(item.dyu(), new dgu(source.dpq, new dgq(aiyg)));
        }
        {
            var item = source.dro; map.Add(item.dyu(), new dgu(source.dro, new dgq(ajgq)));
        }
        {
            var item = source.dqn; map.Add(item.dyu(), new dgu(source.dqn, new dgq(aiuj)));
        }
        {
            var item = source.dsq; map.Add(item.dyu(), new dgu(source.dsq, new dgq(ajbe)));
        }
        {
            var item = source.dst; map.Add(item.dyu(), new dgu(source.dst, new dgq(ajbb)));
        }
        {
            var item = source.dmp; map.Add(item.dyu(), new dgu(source.dmp, new dgq(aiza)));
        }
        {
            var item = source.dpc; map.Add(item.dyu(), new dgu(source.dpc, new dgq(aivl)));
        }
        {
            var item = source.dlp; map.Add(item.dyu(), new dgu(source.dlp, new dgq(ajdb)));
        }
        {
            var item = source.dqt; map.Add(item.dyu(), new dgu(source.dqt, new dgq(ajae)));
        }
        {
            var item = source.dpk; map.Add(item.dyu(), new dgu(source.dpk, new dgq(ajge)));
        }
        {
            var item = source.dsw; map.Add(item.dyu(), new dgu(source.dsw, new dgq(ajdp)));
        }
        {
            var item = source.dnm; map.Add(item.dyu(), new dgu(source.dnm, new dgq(ajbj)));
        }
        {
            var item = source.dlm; map.Add(item.dyu(), new dgu(source.dlm, new dgq(aitz)));
        }
        {
            var item = source.dlq; map.Add(item.dyu(), new dgu(source.dlq, new dgq(ajdx)));
        }
        {
            var item = source.dse; map.Add(item.dyu(), new dgu(source.dse, new dgq(aivo)));
        }
        {
            var item = source.dpm; map.Add(item.dyu(), new dgu(source.dpm, new dgq(ajgt)));
        }
        {
            var item = source.drm; map.Add(item.dyu(), new dgu(source.drm, new dgq(aiyv)));
        }
        {
            var item = source.drq; map.Add(item.dyu(), new dgu(source.drq, new dgq(aixw)));
        }
        {
            var item = source.dpr; map.Add(item.dyu(), new dgu(source.dpr, new dgq(aiwu)));
        }
        {
            var item = source.dph; map.Add(item.dyu(), new dgu(source.dph, new dgq(aixi)));
        }
        {
            var item = source.dnq; map.Add(item.dyu(), new dgu(source.dnq, new dgq(ajgf)));
        }
        {
            var item = source.dnr; map.Add(item.dyu(), new dgu(source.dnr, new dgq(ajep)));
        }
        {
            var item = source.drs; map.Add(item.dyu(), new dgu(source.drs, new dgq(ajbu)));
        }
        {
            var item = source.dql; map.Add(item.dyu(), new dgu(source.dql, new dgq(aivn)));
        }
        {
            var item = source.dta; map.Add(item.dyu(), new dgu(source.dta, new dgq(aiuo)));
        }
        {
            var item = source.dqu; map.Add(item.dyu(), new dgu(source.dqu, new dgq(ajgl)));
        }
        {
            // Listing the same member in two blocks fails the whole build if dyu() returns the
            // same int for it both times, because the second Add meets a key that is already
            // present. A member therefore appears in the table at most once, under whatever key it
            // reports.
            var item = source.dqb; map.Add(item.dyu(), new dgu(source.dqb, new dgq(aiwg)));
        }
        {
            var item = source.doa; map.Add(item.dyu(), new dgu(source.doa, new dgq(ajam)));
        }
        {
            var item = source.dot; map.Add(item.dyu(), new dgu(source.dot, new dgq(aivc)));
        }
        {
            var item = source.dpw; map.Add(item.dyu(), new dgu(source.dpw, new dgq(ajbp)));
        }
        {
            var item = source.dmv; map.Add(item.dyu(), new dgu(source.dmv, new dgq(ajgb)));
        }
        {
            var item = source.dqq; map.Add(item.dyu(), new dgu(source.dqq, new dgq(aiyl)));
        }
        {
            var item = source.dsk; map.Add(item.dyu(), new dgu(source.dsk, new dgq(aizd)));
        }
        {
            var item = source.dog; map.Add(item.dyu(), new dgu(source.dog, new dgq(aiyf)));
        }
        {
            // This is the final entry. Once it is added without an exception, the map holds
            // exactly one entry per block in the listing, 205 in total, each filed under its
            // member's dyu() value.
            var item = source.dqe; map.Add(item.dyu(), new dgu(source.dqe, new dgq(ajaz)));
        }


        // The caller receives the only reference to the new dictionary. This method keeps no copy,
        // so changes the caller makes to the table never reach a later call, which starts over
        // from the source members.
        return map;
    }
}
