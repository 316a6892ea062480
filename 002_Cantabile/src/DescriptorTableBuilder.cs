/*
 * Builds a lookup table that maps an int key, taken from each item descriptor held by a
 * DescriptorContext, to a DescriptorEntry. Each entry pairs that descriptor with a MemberAccessor
 * built from a fixed method group. The single static method airw reads descriptor members from the
 * context in a fixed sequence and makes 205 Dictionary.Add calls, each keyed by the value that
 * descriptor's emr() returns. Nothing is cached or shared between calls: each call allocates a
 * fresh dictionary, and the caller owns it. Because Add rejects a repeated key, the table is only
 * built when every descriptor used here yields a distinct emr() value.
 */
using System.Collections.Generic;

sealed partial class DescriptorTableBuilder
{
    /// <summary>
    /// Returns a dictionary with exactly 205 entries when every Add succeeds. The pairing of each
    /// descriptor with its accessor method is hard-wired line by line, so moving a descriptor to a
    /// different handler means editing its line here. The keys are not written in this method at
    /// all; they come entirely from emr(). If any Add throws, the partly filled dictionary is
    /// referenced only by the local variable, so the caller gets no table rather than a partial
    /// one.
    /// </summary>
    static Dictionary<int, DescriptorEntry> airw(DescriptorContext context)
    {
        // The initial capacity of 256 is above the 205 entries added below, so the dictionary does
        // not grow while it is filled. After the last Add, Count is 205, which leaves room for at
        // least 51 more lines of this shape before a resize would happen during construction.
        Dictionary<int, DescriptorEntry> entries = new(256);

        // The first 30 entries go through this reused local. Its emr() result becomes the key,
        // while the DescriptorEntry is built from the same context member read again rather than
        // from the local. Both reads name the same member, so the key and the stored descriptor
        // agree as long as that member is not reassigned between the two reads.
        ItemDescriptor descriptor = context.ehi;
        // Entry 1 of 205. A later lookup by key returns the pairing made on a line, not anything
        // tied to the line's position. The lines can therefore be reordered without changing the
        // resulting mapping, as long as the keys stay unique.
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ehi, new MemberAccessor(aiwm)));
        descriptor = context.ecf;
        // If this key equalled the one added just above, Dictionary.Add would throw
        // ArgumentException here instead of overwriting. A repeated key therefore stops the whole
        // build rather than replacing the earlier entry.
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ecf, new MemberAccessor(ajav)));
        descriptor = context.efk;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.efk, new MemberAccessor(aiut)));
        descriptor = context.ehb;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ehb, new MemberAccessor(aizw)));
        descriptor = context.edb;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.edb, new MemberAccessor(aixz)));
        descriptor = context.edc;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.edc, new MemberAccessor(aiwz)));
        descriptor = context.egh;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.egh, new MemberAccessor(airf)));
        descriptor = context.ejm;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ejm, new MemberAccessor(aiwp)));
        descriptor = context.efw;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.efw, new MemberAccessor(aivq)));
        descriptor = context.ece;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ece, new MemberAccessor(ajbp)));
        descriptor = context.eij;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.eij, new MemberAccessor(ajep)));
        descriptor = context.ecb;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ecb, new MemberAccessor(ajcw)));
        descriptor = context.edq;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.edq, new MemberAccessor(aizj)));
        descriptor = context.edf;
        // Worked example of one entry: edf.emr() is called, and whatever int it returns becomes
        // the key. Under that key is stored a DescriptorEntry that holds edf itself and an
        // accessor over aivw.
        entries.Add(descriptor.emr(), new DescriptorEntry(context.edf, new MemberAccessor(aivw)));
        descriptor = context.ecr;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ecr, new MemberAccessor(aizm)));
        descriptor = context.ecx;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ecx, new MemberAccessor(aitf)));
        descriptor = context.egs;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.egs, new MemberAccessor(aiso)));
        descriptor = context.edw;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.edw, new MemberAccessor(aiwa)));
        descriptor = context.ehj;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ehj, new MemberAccessor(airs)));
        descriptor = context.egn;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.egn, new MemberAccessor(ajcr)));
        descriptor = context.egp;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.egp, new MemberAccessor(ajee)));
        descriptor = context.ejh;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ejh, new MemberAccessor(ajay)));
        descriptor = context.eeh;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.eeh, new MemberAccessor(aixr)));
        descriptor = context.edt;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.edt, new MemberAccessor(aiyw)));
        descriptor = context.egg;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.egg, new MemberAccessor(ajax)));
        descriptor = context.egw;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.egw, new MemberAccessor(aitb)));
        descriptor = context.ecw;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.ecw, new MemberAccessor(ajch)));
        descriptor = context.eeo;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.eeo, new MemberAccessor(aisw)));
        descriptor = context.egl;
        entries.Add(descriptor.emr(), new DescriptorEntry(context.egl, new MemberAccessor(ajcp)));
        descriptor = context.eix;
        // Entry 30, the last one that goes through the local variable.
        entries.Add(descriptor.emr(), new DescriptorEntry(context.eix, new MemberAccessor(ajdz)));
        // Entries 31 to 205 call emr() directly on the context member. This produces the same
        // result as the local-variable form above, just without the intermediate assignment.
        entries.Add(context.ehq.emr(), new DescriptorEntry(context.ehq, new MemberAccessor(aixc)));
        entries.Add(context.ejj.emr(), new DescriptorEntry(context.ejj, new MemberAccessor(ajdg)));
        entries.Add(context.eeb.emr(), new DescriptorEntry(context.eeb, new MemberAccessor(ajda)));
        entries.Add(context.ehk.emr(), new DescriptorEntry(context.ehk, new MemberAccessor(aixf)));
        entries.Add(context.ejs.emr(), new DescriptorEntry(context.ejs, new MemberAccessor(aisb)));
        entries.Add(context.eec.emr(), new DescriptorEntry(context.eec, new MemberAccessor(ajbj)));
        entries.Add(context.ejv.emr(), new DescriptorEntry(context.ejv, new MemberAccessor(aiyi)));
        entries.Add(context.ejg.emr(), new DescriptorEntry(context.ejg, new MemberAccessor(aitm)));
        entries.Add(context.efa.emr(), new DescriptorEntry(context.efa, new MemberAccessor(aizz)));
        entries.Add(context.ecm.emr(), new DescriptorEntry(context.ecm, new MemberAccessor(aixn)));
        entries.Add(context.egu.emr(), new DescriptorEntry(context.egu, new MemberAccessor(aiuh)));
        entries.Add(context.eep.emr(), new DescriptorEntry(context.eep, new MemberAccessor(ajas)));
        entries.Add(context.eji.emr(), new DescriptorEntry(context.eji, new MemberAccessor(aitr)));
        entries.Add(context.egz.emr(), new DescriptorEntry(context.egz, new MemberAccessor(aivx)));
        entries.Add(context.eig.emr(), new DescriptorEntry(context.eig, new MemberAccessor(aiws)));
        entries.Add(context.efc.emr(), new DescriptorEntry(context.efc, new MemberAccessor(ajal)));
        entries.Add(context.ecg.emr(), new DescriptorEntry(context.ecg, new MemberAccessor(ajcm)));
        entries.Add(context.egr.emr(), new DescriptorEntry(context.egr, new MemberAccessor(aixi)));
        entries.Add(context.efd.emr(), new DescriptorEntry(context.efd, new MemberAccessor(aisk)));
        entries.Add(context.eew.emr(), new DescriptorEntry(context.eew, new MemberAccessor(airh)));
        entries.Add(context.ebz.emr(), new DescriptorEntry(context.ebz, new MemberAccessor(ajab)));
        entries.Add(context.ehz.emr(), new DescriptorEntry(context.ehz, new MemberAccessor(ajcn)));
        entries.Add(context.eeq.emr(), new DescriptorEntry(context.eeq, new MemberAccessor(ajdp)));
        entries.Add(context.egv.emr(), new DescriptorEntry(context.egv, new MemberAccessor(ajbk)));
        entries.Add(context.ehx.emr(), new DescriptorEntry(context.ehx, new MemberAccessor(aizy)));
        entries.Add(context.eje.emr(), new DescriptorEntry(context.eje, new MemberAccessor(aizo)));
        entries.Add(context.edx.emr(), new DescriptorEntry(context.edx, new MemberAccessor(ajbf)));
        entries.Add(context.edv.emr(), new DescriptorEntry(context.edv, new MemberAccessor(aiwv)));
        entries.Add(context.eha.emr(), new DescriptorEntry(context.eha, new MemberAccessor(aiwo)));
        entries.Add(context.eda.emr(), new DescriptorEntry(context.eda, new MemberAccessor(aitp)));
        // Entry 61. To find which accessor serves a given descriptor, search for its context
        // member name. Its line uses that member twice: as the target of emr() and as the first
        // argument of DescriptorEntry.
        entries.Add(context.efh.emr(), new DescriptorEntry(context.efh, new MemberAccessor(aiyv)));
        entries.Add(context.ecz.emr(), new DescriptorEntry(context.ecz, new MemberAccessor(aitj)));
        entries.Add(context.eho.emr(), new DescriptorEntry(context.eho, new MemberAccessor(aity)));
        entries.Add(context.ecp.emr(), new DescriptorEntry(context.ecp, new MemberAccessor(aiyt)));
        entries.Add(context.ejy.emr(), new DescriptorEntry(context.ejy, new MemberAccessor(ajat)));
        entries.Add(context.ees.emr(), new DescriptorEntry(context.ees, new MemberAccessor(ajdo)));
        entries.Add(context.eif.emr(), new DescriptorEntry(context.eif, new MemberAccessor(aizt)));
        entries.Add(context.efi.emr(), new DescriptorEntry(context.efi, new MemberAccessor(aiui)));
        entries.Add(context.eci.emr(), new DescriptorEntry(context.eci, new MemberAccessor(aiyn)));
        entries.Add(context.efr.emr(), new DescriptorEntry(context.efr, new MemberAccessor(aizf)));
        entries.Add(context.ehm.emr(), new DescriptorEntry(context.ehm, new MemberAccessor(aise)));
        entries.Add(context.edm.emr(), new DescriptorEntry(context.edm, new MemberAccessor(ajcq)));
        entries.Add(context.ejt.emr(), new DescriptorEntry(context.ejt, new MemberAccessor(ajbb)));
        entries.Add(context.eca.emr(), new DescriptorEntry(context.eca, new MemberAccessor(aiux)));
        entries.Add(context.ecn.emr(), new DescriptorEntry(context.ecn, new MemberAccessor(aivf)));
        entries.Add(context.efx.emr(), new DescriptorEntry(context.efx, new MemberAccessor(aiyf)));
        entries.Add(context.ejq.emr(), new DescriptorEntry(context.ejq, new MemberAccessor(aivc)));
        entries.Add(context.eis.emr(), new DescriptorEntry(context.eis, new MemberAccessor(aiyh)));
        entries.Add(context.ecv.emr(), new DescriptorEntry(context.ecv, new MemberAccessor(ajbr)));
        entries.Add(context.edz.emr(), new DescriptorEntry(context.edz, new MemberAccessor(ajcx)));
        // Keys come from runtime calls, not constants, so this method cannot show by itself
        // whether two descriptors collide. A collision only surfaces as an exception when the
        // second Add with that key runs.
        entries.Add(context.eds.emr(), new DescriptorEntry(context.eds, new MemberAccessor(ajby)));
        entries.Add(context.edn.emr(), new DescriptorEntry(context.edn, new MemberAccessor(ajca)));
        entries.Add(context.edl.emr(), new DescriptorEntry(context.edl, new MemberAccessor(aiyb)));
        entries.Add(context.egi.emr(), new DescriptorEntry(context.egi, new MemberAccessor(aixx)));
        entries.Add(context.egj.emr(), new DescriptorEntry(context.egj, new MemberAccessor(aixb)));
        entries.Add(context.edy.emr(), new DescriptorEntry(context.edy, new MemberAccessor(aitq)));
        entries.Add(context.ehr.emr(), new DescriptorEntry(context.ehr, new MemberAccessor(aixq)));
        entries.Add(context.eil.emr(), new DescriptorEntry(context.eil, new MemberAccessor(aivh)));
        entries.Add(context.egq.emr(), new DescriptorEntry(context.egq, new MemberAccessor(aiuk)));
        entries.Add(context.eco.emr(), new DescriptorEntry(context.eco, new MemberAccessor(ajcd)));
        entries.Add(context.ech.emr(), new DescriptorEntry(context.ech, new MemberAccessor(aish)));
        entries.Add(context.ehw.emr(), new DescriptorEntry(context.ehw, new MemberAccessor(ajbs)));
        entries.Add(context.ehc.emr(), new DescriptorEntry(context.ehc, new MemberAccessor(aixo)));
        entries.Add(context.eeu.emr(), new DescriptorEntry(context.eeu, new MemberAccessor(aixl)));
        entries.Add(context.eiu.emr(), new DescriptorEntry(context.eiu, new MemberAccessor(aixg)));
        entries.Add(context.ehp.emr(), new DescriptorEntry(context.ehp, new MemberAccessor(ajcg)));
        entries.Add(context.eic.emr(), new DescriptorEntry(context.eic, new MemberAccessor(ajbq)));
        entries.Add(context.ehl.emr(), new DescriptorEntry(context.ehl, new MemberAccessor(ajeh)));
        entries.Add(context.eib.emr(), new DescriptorEntry(context.eib, new MemberAccessor(ajct)));
        entries.Add(context.ega.emr(), new DescriptorEntry(context.ega, new MemberAccessor(airt)));
        entries.Add(context.eit.emr(), new DescriptorEntry(context.eit, new MemberAccessor(aite)));
        entries.Add(context.efo.emr(), new DescriptorEntry(context.efo, new MemberAccessor(ajbu)));
        entries.Add(context.eiq.emr(), new DescriptorEntry(context.eiq, new MemberAccessor(airk)));
        entries.Add(context.eia.emr(), new DescriptorEntry(context.eia, new MemberAccessor(aiva)));
        entries.Add(context.ejl.emr(), new DescriptorEntry(context.ejl, new MemberAccessor(aird)));
        entries.Add(context.eck.emr(), new DescriptorEntry(context.eck, new MemberAccessor(ajdu)));
        entries.Add(context.efj.emr(), new DescriptorEntry(context.efj, new MemberAccessor(aitk)));
        entries.Add(context.eej.emr(), new DescriptorEntry(context.eej, new MemberAccessor(ajan)));
        entries.Add(context.egt.emr(), new DescriptorEntry(context.egt, new MemberAccessor(ajea)));
        entries.Add(context.efb.emr(), new DescriptorEntry(context.efb, new MemberAccessor(aizd)));
        // Entry 111. No rule visible here ties accessor names to descriptor names. For instance,
        // efb maps to aizd on the line above and eju maps to airm here, so each correspondence
        // must be read from its own line.
        entries.Add(context.eju.emr(), new DescriptorEntry(context.eju, new MemberAccessor(airm)));
        entries.Add(context.eby.emr(), new DescriptorEntry(context.eby, new MemberAccessor(ajcf)));
        entries.Add(context.eik.emr(), new DescriptorEntry(context.eik, new MemberAccessor(airj)));
        entries.Add(context.eir.emr(), new DescriptorEntry(context.eir, new MemberAccessor(airc)));
        entries.Add(context.ecl.emr(), new DescriptorEntry(context.ecl, new MemberAccessor(ajes)));
        entries.Add(context.eiy.emr(), new DescriptorEntry(context.eiy, new MemberAccessor(aiys)));
        entries.Add(context.egb.emr(), new DescriptorEntry(context.egb, new MemberAccessor(aiup)));
        entries.Add(context.ejw.emr(), new DescriptorEntry(context.ejw, new MemberAccessor(aizs)));
        entries.Add(context.ego.emr(), new DescriptorEntry(context.ego, new MemberAccessor(aiun)));
        entries.Add(context.ecs.emr(), new DescriptorEntry(context.ecs, new MemberAccessor(ajef)));
        entries.Add(context.egd.emr(), new DescriptorEntry(context.egd, new MemberAccessor(aisl)));
        entries.Add(context.eiv.emr(), new DescriptorEntry(context.eiv, new MemberAccessor(aiub)));
        entries.Add(context.ecy.emr(), new DescriptorEntry(context.ecy, new MemberAccessor(aiye)));
        entries.Add(context.ebs.emr(), new DescriptorEntry(context.ebs, new MemberAccessor(ajai)));
        entries.Add(context.ein.emr(), new DescriptorEntry(context.ein, new MemberAccessor(aiwe)));
        entries.Add(context.eih.emr(), new DescriptorEntry(context.eih, new MemberAccessor(aisq)));
        entries.Add(context.ebv.emr(), new DescriptorEntry(context.ebv, new MemberAccessor(ajbg)));
        entries.Add(context.efn.emr(), new DescriptorEntry(context.efn, new MemberAccessor(aisy)));
        entries.Add(context.edd.emr(), new DescriptorEntry(context.edd, new MemberAccessor(aitt)));
        entries.Add(context.ejn.emr(), new DescriptorEntry(context.ejn, new MemberAccessor(ajar)));
        entries.Add(context.ehe.emr(), new DescriptorEntry(context.ehe, new MemberAccessor(ajbw)));
        entries.Add(context.edp.emr(), new DescriptorEntry(context.edp, new MemberAccessor(aixa)));
        entries.Add(context.egx.emr(), new DescriptorEntry(context.egx, new MemberAccessor(ajeu)));
        entries.Add(context.egc.emr(), new DescriptorEntry(context.egc, new MemberAccessor(aisd)));
        entries.Add(context.efs.emr(), new DescriptorEntry(context.efs, new MemberAccessor(ajah)));
        entries.Add(context.ege.emr(), new DescriptorEntry(context.ege, new MemberAccessor(aixw)));
        entries.Add(context.edo.emr(), new DescriptorEntry(context.edo, new MemberAccessor(aiuu)));
        entries.Add(context.ebw.emr(), new DescriptorEntry(context.ebw, new MemberAccessor(aisr)));
        entries.Add(context.eey.emr(), new DescriptorEntry(context.eey, new MemberAccessor(airl)));
        entries.Add(context.eip.emr(), new DescriptorEntry(context.eip, new MemberAccessor(ajaw)));
        // Each DescriptorEntry receives the descriptor object itself. A lookup by key therefore
        // hands back the descriptor and its accessor together, without a second search through the
        // context.
        entries.Add(context.ehh.emr(), new DescriptorEntry(context.ehh, new MemberAccessor(aium)));
        entries.Add(context.eja.emr(), new DescriptorEntry(context.eja, new MemberAccessor(aivb)));
        entries.Add(context.efm.emr(), new DescriptorEntry(context.efm, new MemberAccessor(aitv)));
        entries.Add(context.efp.emr(), new DescriptorEntry(context.efp, new MemberAccessor(ajej)));
        entries.Add(context.ebu.emr(), new DescriptorEntry(context.ebu, new MemberAccessor(aitg)));
        entries.Add(context.eed.emr(), new DescriptorEntry(context.eed, new MemberAccessor(aizb)));
        entries.Add(context.efg.emr(), new DescriptorEntry(context.efg, new MemberAccessor(ajbt)));
        entries.Add(context.efz.emr(), new DescriptorEntry(context.efz, new MemberAccessor(ajbh)));
        entries.Add(context.eht.emr(), new DescriptorEntry(context.eht, new MemberAccessor(aiyl)));
        entries.Add(context.eea.emr(), new DescriptorEntry(context.eea, new MemberAccessor(aitw)));
        entries.Add(context.eet.emr(), new DescriptorEntry(context.eet, new MemberAccessor(ajad)));
        entries.Add(context.efe.emr(), new DescriptorEntry(context.efe, new MemberAccessor(aiuw)));
        entries.Add(context.eee.emr(), new DescriptorEntry(context.eee, new MemberAccessor(aiwu)));
        entries.Add(context.ehn.emr(), new DescriptorEntry(context.ehn, new MemberAccessor(aixm)));
        entries.Add(context.eem.emr(), new DescriptorEntry(context.eem, new MemberAccessor(aizn)));
        entries.Add(context.eiw.emr(), new DescriptorEntry(context.eiw, new MemberAccessor(ajbx)));
        entries.Add(context.eel.emr(), new DescriptorEntry(context.eel, new MemberAccessor(ajbm)));
        entries.Add(context.egk.emr(), new DescriptorEntry(context.egk, new MemberAccessor(aisv)));
        entries.Add(context.ect.emr(), new DescriptorEntry(context.ect, new MemberAccessor(ajdx)));
        entries.Add(context.edh.emr(), new DescriptorEntry(context.edh, new MemberAccessor(ajed)));
        // Entry 161; 44 further Adds follow before the return. A new descriptor is added with one
        // more line of this same shape, and keeping the total at or below 256 avoids a resize
        // during construction.
        entries.Add(context.eev.emr(), new DescriptorEntry(context.eev, new MemberAccessor(aiwb)));
        entries.Add(context.ehf.emr(), new DescriptorEntry(context.ehf, new MemberAccessor(airp)));
        entries.Add(context.efy.emr(), new DescriptorEntry(context.efy, new MemberAccessor(aisp)));
        entries.Add(context.edg.emr(), new DescriptorEntry(context.edg, new MemberAccessor(aiyo)));
        entries.Add(context.ejz.emr(), new DescriptorEntry(context.ejz, new MemberAccessor(aiua)));
        entries.Add(context.efl.emr(), new DescriptorEntry(context.efl, new MemberAccessor(aiyq)));
        entries.Add(context.ejb.emr(), new DescriptorEntry(context.ejb, new MemberAccessor(aiwc)));
        entries.Add(context.eei.emr(), new DescriptorEntry(context.eei, new MemberAccessor(aivu)));
        entries.Add(context.ejr.emr(), new DescriptorEntry(context.ejr, new MemberAccessor(aits)));
        entries.Add(context.ehv.emr(), new DescriptorEntry(context.ehv, new MemberAccessor(aivn)));
        entries.Add(context.ejd.emr(), new DescriptorEntry(context.ejd, new MemberAccessor(aiwi)));
        entries.Add(context.efq.emr(), new DescriptorEntry(context.efq, new MemberAccessor(ajbz)));
        entries.Add(context.ejc.emr(), new DescriptorEntry(context.ejc, new MemberAccessor(aist)));
        entries.Add(context.ecj.emr(), new DescriptorEntry(context.ecj, new MemberAccessor(ajem)));
        entries.Add(context.edr.emr(), new DescriptorEntry(context.edr, new MemberAccessor(aisn)));
        entries.Add(context.efu.emr(), new DescriptorEntry(context.efu, new MemberAccessor(ajac)));
        entries.Add(context.ejk.emr(), new DescriptorEntry(context.ejk, new MemberAccessor(ajeq)));
        entries.Add(context.ehd.emr(), new DescriptorEntry(context.ehd, new MemberAccessor(airq)));
        entries.Add(context.eio.emr(), new DescriptorEntry(context.eio, new MemberAccessor(ajcj)));
        entries.Add(context.ehg.emr(), new DescriptorEntry(context.ehg, new MemberAccessor(aivp)));
        entries.Add(context.eez.emr(), new DescriptorEntry(context.eez, new MemberAccessor(aiwn)));
        entries.Add(context.eff.emr(), new DescriptorEntry(context.eff, new MemberAccessor(aivz)));
        entries.Add(context.efv.emr(), new DescriptorEntry(context.efv, new MemberAccessor(aivt)));
        entries.Add(context.egm.emr(), new DescriptorEntry(context.egm, new MemberAccessor(ajce)));
        entries.Add(context.eid.emr(), new DescriptorEntry(context.eid, new MemberAccessor(ajeg)));
        entries.Add(context.ebt.emr(), new DescriptorEntry(context.ebt, new MemberAccessor(aixe)));
        entries.Add(context.een.emr(), new DescriptorEntry(context.een, new MemberAccessor(ajci)));
        entries.Add(context.ejp.emr(), new DescriptorEntry(context.ejp, new MemberAccessor(aitn)));
        entries.Add(context.egy.emr(), new DescriptorEntry(context.egy, new MemberAccessor(aixy)));
        entries.Add(context.edi.emr(), new DescriptorEntry(context.edi, new MemberAccessor(aiwd)));
        entries.Add(context.ejx.emr(), new DescriptorEntry(context.ejx, new MemberAccessor(aizp)));
        entries.Add(context.eeg.emr(), new DescriptorEntry(context.eeg, new MemberAccessor(ajbl)));
        entries.Add(context.ebx.emr(), new DescriptorEntry(context.ebx, new MemberAccessor(ajdw)));
        entries.Add(context.ecu.emr(), new DescriptorEntry(context.ecu, new MemberAccessor(ajao)));
        entries.Add(context.ejf.emr(), new DescriptorEntry(context.ejf, new MemberAccessor(aizu)));
        entries.Add(context.eek.emr(), new DescriptorEntry(context.eek, new MemberAccessor(aizh)));
        entries.Add(context.ejo.emr(), new DescriptorEntry(context.ejo, new MemberAccessor(aiue)));
        entries.Add(context.ehu.emr(), new DescriptorEntry(context.ehu, new MemberAccessor(aiuc)));
        entries.Add(context.eft.emr(), new DescriptorEntry(context.eft, new MemberAccessor(aiwl)));
        entries.Add(context.ecq.emr(), new DescriptorEntry(context.ecq, new MemberAccessor(aiyj)));
        entries.Add(context.edu.emr(), new DescriptorEntry(context.edu, new MemberAccessor(aiud)));
        entries.Add(context.ede.emr(), new DescriptorEntry(context.ede, new MemberAccessor(ajcy)));
        entries.Add(context.eef.emr(), new DescriptorEntry(context.eef, new MemberAccessor(aito)));
        entries.Add(context.eie.emr(), new DescriptorEntry(context.eie, new MemberAccessor(aiya)));
        // Entry 205, the last Add. Count now equals the number of Add calls, because Add never
        // replaces an earlier key and any repeated key would have thrown before reaching this
        // point.
        entries.Add(context.ehs.emr(), new DescriptorEntry(context.ehs, new MemberAccessor(ajds)));
        // The dictionary is returned as is, not wrapped in a read-only view, so the caller can
        // still add or remove entries in it.
        return entries;
    }
}
