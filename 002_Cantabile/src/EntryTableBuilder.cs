/*
 * Builds a lookup table that maps an integer, taken from each of many RecordKey-style fields on a
 * ServiceContext, to an Entry. Each Entry pairs that field with an EntryFactory delegate over a
 * method of this class. The method ajei reads the context once, adds 205 pairs in a fixed order,
 * and returns the filled dictionary. None of the factory methods runs while the table is built.
 * They only run later, if code holding the returned table invokes a factory. The only state
 * involved is the context passed in and the new dictionary, which the caller owns once it is
 * returned.
 */
using System.Collections.Generic;

internal sealed partial class EntryTableBuilder
{
    /// <summary>
    /// Returns a new dictionary on every call, so two calls give two independent tables built from
    /// the same context fields. The key for each entry is whatever ehp() returns for that field at
    /// call time, so the table reflects the context as it is when ajei runs. A null context fails
    /// at the first field read, before anything is added. Because ajei is static, each method group
    /// passed to EntryFactory is bound to no instance of EntryTableBuilder.
    /// </summary>
    static Dictionary<int, Entry> ajei(ServiceContext context)
    {
        // The initial capacity of 256 is above the 205 entries added below, so the dictionary
        // never has to grow while it is filled. If more than 51 further entries are added, the
        // dictionary still works but resizes once the count passes its capacity.
        var entries = new Dictionary<int, Entry>(256);
        {
            // Each braced block gives its local `key` its own scope, which lets every block reuse
            // the same variable name. The block form and the one-line form used further down add
            // the same kind of entry: the int from ehp() as the key, and an Entry built from the
            // same context field as the value.
            RecordKey key = context.dms;
            // Worked example: if context.dms.ehp() returns 7, then entries[7] holds an Entry
            // pairing context.dms with a factory over ajdw. A later lookup of 7 finds that Entry
            // and can run ajdw through the factory. The integer is only a key; the field itself is
            // kept in the Entry, so a caller that finds the entry by number still has the original
            // field.
            entries.Add(key.ehp(), new Entry(context.dms, new EntryFactory(ajdw)));
        }
        {
            RecordKey key = context.dlj;
            // Dictionary.Add throws ArgumentException when a key is already present. If
            // context.dlj.ehp() gave the same number as context.dms.ehp(), the exception would be
            // raised here, at the later of the two adds. The method would then return nothing, and
            // the partly filled dictionary would be dropped.
            entries.Add(key.ehp(), new Entry(context.dlj, new EntryFactory(ajfn)));
        }
        {
            RecordKey key = context.drk;
            entries.Add(key.ehp(), new Entry(context.drk, new EntryFactory(ajgh)));
        }
        {
            RecordKey key = context.dnv;
            entries.Add(key.ehp(), new Entry(context.dnv, new EntryFactory(ajka)));
        }
        {
            RecordKey key = context.drd;
            entries.Add(key.ehp(), new Entry(context.drd, new EntryFactory(ajas)));
        }
        {
            RecordKey key = context.dkz;
            entries.Add(key.ehp(), new Entry(context.dkz, new EntryFactory(ajfb)));
        }
        {
            RecordKey key = context.dkn;
            entries.Add(key.ehp(), new Entry(context.dkn, new EntryFactory(ajgj)));
        }
        {
            RecordKey key = context.dqp;
            // Each field is paired with exactly one factory method, and the pairing is fixed by
            // this line alone. To point a field at a different method, change only the method
            // group passed to EntryFactory here. The key is still computed from the field, so a
            // lookup by number finds the new method.
            entries.Add(key.ehp(), new Entry(context.dqp, new EntryFactory(aizm)));
        }
        {
            RecordKey key = context.dnh;
            entries.Add(key.ehp(), new Entry(context.dnh, new EntryFactory(ajbu)));
        }
        {
            RecordKey key = context.doj;
            entries.Add(key.ehp(), new Entry(context.doj, new EntryFactory(ajjn)));
        }
        {
            RecordKey key = context.dly;
            entries.Add(key.ehp(), new Entry(context.dly, new EntryFactory(ajcr)));
        }
        {
            RecordKey key = context.dkq;
            entries.Add(key.ehp(), new Entry(context.dkq, new EntryFactory(ajjr)));
        }
        {
            RecordKey key = context.dox;
            entries.Add(key.ehp(), new Entry(context.dox, new EntryFactory(ajkq)));
        }
        {
            RecordKey key = context.dno;
            entries.Add(key.ehp(), new Entry(context.dno, new EntryFactory(ajeg)));
        }
        {
            RecordKey key = context.dpi;
            entries.Add(key.ehp(), new Entry(context.dpi, new EntryFactory(aiya)));
        }
        {
            RecordKey key = context.dqg;
            entries.Add(key.ehp(), new Entry(context.dqg, new EntryFactory(ajdc)));
        }
        {
            RecordKey key = context.drs;
            entries.Add(key.ehp(), new Entry(context.drs, new EntryFactory(ajay)));
        }
        {
            RecordKey key = context.dqb;
            entries.Add(key.ehp(), new Entry(context.dqb, new EntryFactory(ajdm)));
        }
        {
            RecordKey key = context.dko;
            entries.Add(key.ehp(), new Entry(context.dko, new EntryFactory(ajbs)));
        }
        {
            RecordKey key = context.doi;
            entries.Add(key.ehp(), new Entry(context.doi, new EntryFactory(ajac)));
        }
        {
            RecordKey key = context.dnc;
            entries.Add(key.ehp(), new Entry(context.dnc, new EntryFactory(ajcm)));
        }
        {
            RecordKey key = context.drh;
            entries.Add(key.ehp(), new Entry(context.drh, new EntryFactory(ajji)));
        }
        {
            RecordKey key = context.dqf;
            entries.Add(key.ehp(), new Entry(context.dqf, new EntryFactory(ajev)));
        }
        {
            RecordKey key = context.dkt;
            entries.Add(key.ehp(), new Entry(context.dkt, new EntryFactory(ajgw)));
        }
        {
            RecordKey key = context.dnm;
            entries.Add(key.ehp(), new Entry(context.dnm, new EntryFactory(ajiz)));
        }
        {
            RecordKey key = context.dpx;
            entries.Add(key.ehp(), new Entry(context.dpx, new EntryFactory(ajfy)));
        }
        {
            RecordKey key = context.dnp;
            entries.Add(key.ehp(), new Entry(context.dnp, new EntryFactory(ajdg)));
        }
        {
            RecordKey key = context.dnb;
            entries.Add(key.ehp(), new Entry(context.dnb, new EntryFactory(aizp)));
        }
        {
            RecordKey key = context.dqu;
            entries.Add(key.ehp(), new Entry(context.dqu, new EntryFactory(aiyx)));
        }
        {
            RecordKey key = context.dkj;
            // This is the last braced entry. The 30 block-form adds above and the 175 one-line
            // adds below together make the 205 entries, and all of them go through the same Add
            // path.
            entries.Add(key.ehp(), new Entry(context.dkj, new EntryFactory(ajjt)));
        }
        // From here on each entry is added in one statement, calling ehp() directly on the context
        // field instead of on a local. The dictionary and the duplicate-key rule are the same, so
        // any of these lines throws if its number was already used by any earlier line in this
        // method.
        entries.Add(context.drn.ehp(), new Entry(context.drn, new EntryFactory(ajbl)));
        // The order of the Add calls decides which line throws when two fields share a number: the
        // second of the pair fails, never the first. Moving a line earlier or later can therefore
        // change where a collision surfaces, but not whether one occurs.
        entries.Add(context.dog.ehp(), new Entry(context.dog, new EntryFactory(ajex)));
        entries.Add(context.doa.ehp(), new Entry(context.doa, new EntryFactory(aiys)));
        entries.Add(context.dmc.ehp(), new Entry(context.dmc, new EntryFactory(ajeo)));
        entries.Add(context.dkl.ehp(), new Entry(context.dkl, new EntryFactory(ajfo)));
        entries.Add(context.dny.ehp(), new Entry(context.dny, new EntryFactory(ajaz)));
        entries.Add(context.dmj.ehp(), new Entry(context.dmj, new EntryFactory(aiye)));
        entries.Add(context.dqn.ehp(), new Entry(context.dqn, new EntryFactory(ajft)));
        entries.Add(context.dmi.ehp(), new Entry(context.dmi, new EntryFactory(ajfc)));
        entries.Add(context.dmb.ehp(), new Entry(context.dmb, new EntryFactory(ajeb)));
        entries.Add(context.dqs.ehp(), new Entry(context.dqs, new EntryFactory(aixl)));
        entries.Add(context.dmm.ehp(), new Entry(context.dmm, new EntryFactory(aixe)));
        entries.Add(context.dnd.ehp(), new Entry(context.dnd, new EntryFactory(ajgf)));
        entries.Add(context.dlb.ehp(), new Entry(context.dlb, new EntryFactory(aiym)));
        entries.Add(context.dmg.ehp(), new Entry(context.dmg, new EntryFactory(ajik)));
        entries.Add(context.dkx.ehp(), new Entry(context.dkx, new EntryFactory(aizi)));
        entries.Add(context.dnn.ehp(), new Entry(context.dnn, new EntryFactory(ajjm)));
        entries.Add(context.dnj.ehp(), new Entry(context.dnj, new EntryFactory(aizj)));
        entries.Add(context.dmz.ehp(), new Entry(context.dmz, new EntryFactory(ajgi)));
        entries.Add(context.drv.ehp(), new Entry(context.drv, new EntryFactory(ajcg)));
        entries.Add(context.dkg.ehp(), new Entry(context.dkg, new EntryFactory(aiyk)));
        entries.Add(context.doq.ehp(), new Entry(context.doq, new EntryFactory(ajjl)));
        entries.Add(context.drf.ehp(), new Entry(context.drf, new EntryFactory(ajkm)));
        entries.Add(context.dmt.ehp(), new Entry(context.dmt, new EntryFactory(ajdq)));
        entries.Add(context.dla.ehp(), new Entry(context.dla, new EntryFactory(ajbi)));
        entries.Add(context.dmr.ehp(), new Entry(context.dmr, new EntryFactory(ajio)));
        entries.Add(context.dlm.ehp(), new Entry(context.dlm, new EntryFactory(ajjc)));
        entries.Add(context.dnw.ehp(), new Entry(context.dnw, new EntryFactory(ajfa)));
        entries.Add(context.dok.ehp(), new Entry(context.dok, new EntryFactory(ajhc)));
        entries.Add(context.dpt.ehp(), new Entry(context.dpt, new EntryFactory(ajed)));
        entries.Add(context.dpq.ehp(), new Entry(context.dpq, new EntryFactory(ajig)));
        entries.Add(context.dlf.ehp(), new Entry(context.dlf, new EntryFactory(ajhh)));
        entries.Add(context.dka.ehp(), new Entry(context.dka, new EntryFactory(ajgk)));
        entries.Add(context.dme.ehp(), new Entry(context.dme, new EntryFactory(ajiq)));
        entries.Add(context.dpu.ehp(), new Entry(context.dpu, new EntryFactory(ajem)));
        entries.Add(context.dow.ehp(), new Entry(context.dow, new EntryFactory(aizz)));
        entries.Add(context.djz.ehp(), new Entry(context.djz, new EntryFactory(ajai)));
        // Adding a new mapping anywhere in this list means giving it a field whose ehp() value is
        // not used by any of the other 205 fields. Otherwise the whole build fails with
        // ArgumentException instead of silently replacing the earlier entry. An indexer assignment
        // would overwrite instead, so keep Add if collisions must be reported.
        entries.Add(context.dkp.ehp(), new Entry(context.dkp, new EntryFactory(ajie)));
        entries.Add(context.drm.ehp(), new Entry(context.drm, new EntryFactory(aixj)));
        entries.Add(context.dos.ehp(), new Entry(context.dos, new EntryFactory(ajfw)));
        entries.Add(context.dlr.ehp(), new Entry(context.dlr, new EntryFactory(aixw)));
        entries.Add(context.dqq.ehp(), new Entry(context.dqq, new EntryFactory(ajdf)));
        entries.Add(context.dov.ehp(), new Entry(context.dov, new EntryFactory(ajdi)));
        entries.Add(context.dri.ehp(), new Entry(context.dri, new EntryFactory(ajhm)));
        entries.Add(context.dqe.ehp(), new Entry(context.dqe, new EntryFactory(ajcx)));
        entries.Add(context.dql.ehp(), new Entry(context.dql, new EntryFactory(ajhb)));
        entries.Add(context.dpe.ehp(), new Entry(context.dpe, new EntryFactory(aizy)));
        entries.Add(context.dmy.ehp(), new Entry(context.dmy, new EntryFactory(ajfh)));
        entries.Add(context.dof.ehp(), new Entry(context.dof, new EntryFactory(aixm)));
        entries.Add(context.dqh.ehp(), new Entry(context.dqh, new EntryFactory(ajki)));
        entries.Add(context.dne.ehp(), new Entry(context.dne, new EntryFactory(ajdn)));
        entries.Add(context.dlv.ehp(), new Entry(context.dlv, new EntryFactory(aiyd)));
        entries.Add(context.dpp.ehp(), new Entry(context.dpp, new EntryFactory(aiyp)));
        entries.Add(context.dkr.ehp(), new Entry(context.dkr, new EntryFactory(aixq)));
        entries.Add(context.dmn.ehp(), new Entry(context.dmn, new EntryFactory(ajhn)));
        entries.Add(context.dpr.ehp(), new Entry(context.dpr, new EntryFactory(ajci)));
        entries.Add(context.dra.ehp(), new Entry(context.dra, new EntryFactory(ajau)));
        entries.Add(context.dmw.ehp(), new Entry(context.dmw, new EntryFactory(ajak)));
        entries.Add(context.dkf.ehp(), new Entry(context.dkf, new EntryFactory(ajim)));
        entries.Add(context.dml.ehp(), new Entry(context.dml, new EntryFactory(ajgg)));
        entries.Add(context.dpb.ehp(), new Entry(context.dpb, new EntryFactory(ajbk)));
        entries.Add(context.dru.ehp(), new Entry(context.dru, new EntryFactory(aiyn)));
        entries.Add(context.dre.ehp(), new Entry(context.dre, new EntryFactory(ajif)));
        entries.Add(context.dou.ehp(), new Entry(context.dou, new EntryFactory(ajan)));
        entries.Add(context.dmo.ehp(), new Entry(context.dmo, new EntryFactory(aiyu)));
        entries.Add(context.dnt.ehp(), new Entry(context.dnt, new EntryFactory(ajal)));
        entries.Add(context.dob.ehp(), new Entry(context.dob, new EntryFactory(ajbg)));
        entries.Add(context.dmu.ehp(), new Entry(context.dmu, new EntryFactory(ajcy)));
        entries.Add(context.dki.ehp(), new Entry(context.dki, new EntryFactory(ajky)));
        entries.Add(context.dnu.ehp(), new Entry(context.dnu, new EntryFactory(ajav)));
        entries.Add(context.dmx.ehp(), new Entry(context.dmx, new EntryFactory(ajhf)));
        // Each EntryFactory is created from its method group here but not invoked. Any work or
        // failure inside a factory method, such as ajdw or aixf, happens only when a caller later
        // invokes that Entry's factory, not while this table is being built.
        entries.Add(context.djy.ehp(), new Entry(context.djy, new EntryFactory(aixf)));
        entries.Add(context.dnz.ehp(), new Entry(context.dnz, new EntryFactory(ajce)));
        entries.Add(context.dpz.ehp(), new Entry(context.dpz, new EntryFactory(ajkt)));
        entries.Add(context.dqc.ehp(), new Entry(context.dqc, new EntryFactory(ajbj)));
        entries.Add(context.dma.ehp(), new Entry(context.dma, new EntryFactory(ajhr)));
        entries.Add(context.drr.ehp(), new Entry(context.drr, new EntryFactory(ajgo)));
        entries.Add(context.dqv.ehp(), new Entry(context.dqv, new EntryFactory(aixn)));
        entries.Add(context.dle.ehp(), new Entry(context.dle, new EntryFactory(ajbz)));
        entries.Add(context.dmv.ehp(), new Entry(context.dmv, new EntryFactory(aiyz)));
        entries.Add(context.dmh.ehp(), new Entry(context.dmh, new EntryFactory(aiyf)));
        entries.Add(context.dqr.ehp(), new Entry(context.dqr, new EntryFactory(ajjp)));
        entries.Add(context.drp.ehp(), new Entry(context.drp, new EntryFactory(ajja)));
        entries.Add(context.dlp.ehp(), new Entry(context.dlp, new EntryFactory(ajel)));
        entries.Add(context.dpf.ehp(), new Entry(context.dpf, new EntryFactory(ajiu)));
        entries.Add(context.doc.ehp(), new Entry(context.doc, new EntryFactory(ajih)));
        entries.Add(context.don.ehp(), new Entry(context.don, new EntryFactory(ajaf)));
        entries.Add(context.dnq.ehp(), new Entry(context.dnq, new EntryFactory(ajee)));
        entries.Add(context.dqt.ehp(), new Entry(context.dqt, new EntryFactory(aizk)));
        entries.Add(context.dmq.ehp(), new Entry(context.dmq, new EntryFactory(aiza)));
        entries.Add(context.dro.ehp(), new Entry(context.dro, new EntryFactory(ajju)));
        entries.Add(context.dor.ehp(), new Entry(context.dor, new EntryFactory(ajfp)));
        entries.Add(context.dpa.ehp(), new Entry(context.dpa, new EntryFactory(ajab)));
        entries.Add(context.drq.ehp(), new Entry(context.drq, new EntryFactory(ajat)));
        entries.Add(context.drg.ehp(), new Entry(context.drg, new EntryFactory(ajjy)));
        entries.Add(context.dlu.ehp(), new Entry(context.dlu, new EntryFactory(ajaw)));
        entries.Add(context.dop.ehp(), new Entry(context.dop, new EntryFactory(ajbr)));
        entries.Add(context.drc.ehp(), new Entry(context.drc, new EntryFactory(ajbx)));
        entries.Add(context.djr.ehp(), new Entry(context.djr, new EntryFactory(ajco)));
        entries.Add(context.drj.ehp(), new Entry(context.drj, new EntryFactory(ajid)));
        entries.Add(context.dmf.ehp(), new Entry(context.dmf, new EntryFactory(ajii)));
        entries.Add(context.dqw.ehp(), new Entry(context.dqw, new EntryFactory(ajhj)));
        entries.Add(context.dls.ehp(), new Entry(context.dls, new EntryFactory(ajfx)));
        entries.Add(context.dpm.ehp(), new Entry(context.dpm, new EntryFactory(aiyr)));
        entries.Add(context.dqa.ehp(), new Entry(context.dqa, new EntryFactory(ajbw)));
        entries.Add(context.dol.ehp(), new Entry(context.dol, new EntryFactory(ajfm)));
        entries.Add(context.dod.ehp(), new Entry(context.dod, new EntryFactory(ajdl)));
        entries.Add(context.dpg.ehp(), new Entry(context.dpg, new EntryFactory(ajgl)));
        entries.Add(context.dqk.ehp(), new Entry(context.dqk, new EntryFactory(ajkl)));
        entries.Add(context.doy.ehp(), new Entry(context.doy, new EntryFactory(ajdx)));
        entries.Add(context.dlh.ehp(), new Entry(context.dlh, new EntryFactory(ajkb)));
        entries.Add(context.dpy.ehp(), new Entry(context.dpy, new EntryFactory(ajga)));
        entries.Add(context.dni.ehp(), new Entry(context.dni, new EntryFactory(ajis)));
        entries.Add(context.dld.ehp(), new Entry(context.dld, new EntryFactory(ajkp)));
        entries.Add(context.dkd.ehp(), new Entry(context.dkd, new EntryFactory(ajdk)));
        entries.Add(context.dli.ehp(), new Entry(context.dli, new EntryFactory(ajbf)));
        entries.Add(context.dns.ehp(), new Entry(context.dns, new EntryFactory(ajca)));
        entries.Add(context.dkc.ehp(), new Entry(context.dkc, new EntryFactory(aiyc)));
        entries.Add(context.drt.ehp(), new Entry(context.drt, new EntryFactory(aiyb)));
        entries.Add(context.dqy.ehp(), new Entry(context.dqy, new EntryFactory(ajhl)));
        entries.Add(context.dlz.ehp(), new Entry(context.dlz, new EntryFactory(ajha)));
        // Removing a line here removes that number from the table. A caller looking it up with the
        // dictionary indexer would then get KeyNotFoundException, while TryGetValue would return
        // false. Nothing else in this method depends on any single entry being present.
        entries.Add(context.dqz.ehp(), new Entry(context.dqz, new EntryFactory(ajax)));
        entries.Add(context.dlw.ehp(), new Entry(context.dlw, new EntryFactory(ajix)));
        entries.Add(context.dps.ehp(), new Entry(context.dps, new EntryFactory(ajdh)));
        entries.Add(context.dju.ehp(), new Entry(context.dju, new EntryFactory(ajgr)));
        entries.Add(context.dqd.ehp(), new Entry(context.dqd, new EntryFactory(ajaj)));
        entries.Add(context.dkb.ehp(), new Entry(context.dkb, new EntryFactory(ajfr)));
        entries.Add(context.dky.ehp(), new Entry(context.dky, new EntryFactory(ajek)));
        entries.Add(context.dlg.ehp(), new Entry(context.dlg, new EntryFactory(ajhv)));
        entries.Add(context.dlt.ehp(), new Entry(context.dlt, new EntryFactory(aixx)));
        entries.Add(context.dpo.ehp(), new Entry(context.dpo, new EntryFactory(aizb)));
        entries.Add(context.dqm.ehp(), new Entry(context.dqm, new EntryFactory(aixp)));
        entries.Add(context.dpw.ehp(), new Entry(context.dpw, new EntryFactory(ajgb)));
        entries.Add(context.dqx.ehp(), new Entry(context.dqx, new EntryFactory(ajef)));
        entries.Add(context.dlx.ehp(), new Entry(context.dlx, new EntryFactory(ajez)));
        entries.Add(context.dkk.ehp(), new Entry(context.dkk, new EntryFactory(ajhe)));
        entries.Add(context.dmk.ehp(), new Entry(context.dmk, new EntryFactory(ajch)));
        entries.Add(context.dks.ehp(), new Entry(context.dks, new EntryFactory(aixh)));
        entries.Add(context.dlc.ehp(), new Entry(context.dlc, new EntryFactory(aiyj)));
        entries.Add(context.djw.ehp(), new Entry(context.djw, new EntryFactory(ajet)));
        entries.Add(context.dom.ehp(), new Entry(context.dom, new EntryFactory(ajdd)));
        entries.Add(context.djv.ehp(), new Entry(context.djv, new EntryFactory(ajhu)));
        entries.Add(context.dpk.ehp(), new Entry(context.dpk, new EntryFactory(aiyo)));
        entries.Add(context.dqo.ehp(), new Entry(context.dqo, new EntryFactory(ajin)));
        entries.Add(context.dkm.ehp(), new Entry(context.dkm, new EntryFactory(ajao)));
        entries.Add(context.dnf.ehp(), new Entry(context.dnf, new EntryFactory(ajgq)));
        entries.Add(context.dkv.ehp(), new Entry(context.dkv, new EntryFactory(ajjk)));
        entries.Add(context.drw.ehp(), new Entry(context.drw, new EntryFactory(ajar)));
        entries.Add(context.dnx.ehp(), new Entry(context.dnx, new EntryFactory(ajkf)));
        entries.Add(context.dmp.ehp(), new Entry(context.dmp, new EntryFactory(ajad)));
        entries.Add(context.doo.ehp(), new Entry(context.doo, new EntryFactory(ajhw)));
        entries.Add(context.djs.ehp(), new Entry(context.djs, new EntryFactory(ajej)));
        entries.Add(context.dpl.ehp(), new Entry(context.dpl, new EntryFactory(ajgu)));
        entries.Add(context.dqj.ehp(), new Entry(context.dqj, new EntryFactory(ajdv)));
        entries.Add(context.drb.ehp(), new Entry(context.drb, new EntryFactory(ajfz)));
        entries.Add(context.dpd.ehp(), new Entry(context.dpd, new EntryFactory(aizu)));
        entries.Add(context.doz.ehp(), new Entry(context.doz, new EntryFactory(ajhk)));
        entries.Add(context.dll.ehp(), new Entry(context.dll, new EntryFactory(aixt)));
        entries.Add(context.drx.ehp(), new Entry(context.drx, new EntryFactory(ajae)));
        entries.Add(context.doh.ehp(), new Entry(context.doh, new EntryFactory(ajht)));
        entries.Add(context.dku.ehp(), new Entry(context.dku, new EntryFactory(ajbe)));
        entries.Add(context.dmd.ehp(), new Entry(context.dmd, new EntryFactory(ajiy)));
        entries.Add(context.dnl.ehp(), new Entry(context.dnl, new EntryFactory(ajbn)));
        entries.Add(context.drl.ehp(), new Entry(context.drl, new EntryFactory(aiyl)));
        entries.Add(context.djx.ehp(), new Entry(context.djx, new EntryFactory(ajij)));
        entries.Add(context.dna.ehp(), new Entry(context.dna, new EntryFactory(aixg)));
        entries.Add(context.dln.ehp(), new Entry(context.dln, new EntryFactory(ajcf)));
        entries.Add(context.dlk.ehp(), new Entry(context.dlk, new EntryFactory(aize)));
        entries.Add(context.dot.ehp(), new Entry(context.dot, new EntryFactory(aizt)));
        entries.Add(context.dqi.ehp(), new Entry(context.dqi, new EntryFactory(ajiw)));
        entries.Add(context.doe.ehp(), new Entry(context.doe, new EntryFactory(ajjh)));
        entries.Add(context.dkh.ehp(), new Entry(context.dkh, new EntryFactory(ajjz)));
        entries.Add(context.dpn.ehp(), new Entry(context.dpn, new EntryFactory(ajcb)));
        entries.Add(context.dpv.ehp(), new Entry(context.dpv, new EntryFactory(ajhy)));
        // This is the final add and the 205th entry. If it completes, every field read above
        // produced a distinct number, because any repeat would already have thrown at its own
        // line.
        entries.Add(context.dry.ehp(), new Entry(context.dry, new EntryFactory(ajkg)));
        // The caller gets the dictionary itself, not a copy or a read-only view, so it can add,
        // remove or replace entries after this method returns. Those changes do not affect the
        // table that a later call to ajei builds.
        return entries;
    }
}
