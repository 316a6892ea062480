/*
 * Builds a new int-keyed dictionary that files 205 records from a RecordSet, each under the int
 * its dpv() call returns. Each value is a TableEntry that pairs the record with an Accessor. Each
 * Accessor is created lazily in a static AccessorCache slot with ??= and is reused by later builds
 * while that slot stays set. So every call returns its own table, but the Accessors inside can be
 * the same instances across tables. Keys must be distinct, because Dictionary.Add rejects a
 * repeated key and ends the build with an exception.
 */
using System.Collections.Generic;

internal sealed partial class LookupTableBuilder
{
    /// <summary>
    /// Static, so it needs no instance and keeps no state of its own; the only state that outlives
    /// a call is in the AccessorCache slots. Each call allocates new TableEntry objects, but an
    /// Accessor is allocated only when a call finds that slot empty. A null records throws
    /// NullReferenceException at the first access to records.elq, before anything is added or any
    /// slot is set.
    /// </summary>
    private static Dictionary<int, TableEntry> BuildEntryTable(RecordSet records)
    {
        // 256 is above the 205 entries added below, so the dictionary is not resized while it
        // fills. Adding more than 51 further entries would only cost a resize, not a failure.
        Dictionary<int, TableEntry> table = new Dictionary<int, TableEntry>(256);
        // Within a line the parts run left to right. records.elq.dpv() yields the key first. Then
        // RegistrySlot059 ??= new Accessor(akfc) either returns the Accessor already in the slot,
        // or stores a new one wrapping akfc and returns it. Then the TableEntry is built and Add
        // inserts it. On the first build the slot is null and is filled here; on a later build the
        // stored Accessor comes back unchanged.
        table.Add(records.elq.dpv(), new TableEntry(records.elq, AccessorCache.RegistrySlot059 ??= new Accessor(akfc)));
        // If records.efz.dpv() returns the key records.elq already took, Add throws
        // ArgumentException and the build ends. The partly filled table is lost, since only the
        // return hands it out. RegistrySlot059 and RegistrySlot064 stay filled anyway, because
        // each slot is assigned while the arguments are evaluated, before Add runs.
        table.Add(records.efz.dpv(), new TableEntry(records.efz, AccessorCache.RegistrySlot064 ??= new Accessor(akab)));
        // Slot numbers do not follow the order of these lines: this entry uses slot 008, between
        // 064 and 112. What counts is the pairing on each line, because a slot keeps whichever
        // Accessor reached it first. If two lines named the same slot, the later line would
        // receive the earlier line's Accessor, and its own member would never be wrapped.
        table.Add(records.ehu.dpv(), new TableEntry(records.ehu, AccessorCache.RegistrySlot008 ??= new Accessor(ajyp)));
        table.Add(records.ekc.dpv(), new TableEntry(records.ekc, AccessorCache.RegistrySlot112 ??= new Accessor(akgv)));
        table.Add(records.ehk.dpv(), new TableEntry(records.ehk, AccessorCache.RegistrySlot122 ??= new Accessor(akfb)));
        table.Add(records.eea.dpv(), new TableEntry(records.eea, AccessorCache.RegistrySlot109 ??= new Accessor(ajxy)));
        table.Add(records.ekq.dpv(), new TableEntry(records.ekq, AccessorCache.RegistrySlot047 ??= new Accessor(akay)));
        table.Add(records.elb.dpv(), new TableEntry(records.elb, AccessorCache.RegistrySlot181 ??= new Accessor(akho)));
        table.Add(records.ekx.dpv(), new TableEntry(records.ekx, AccessorCache.RegistrySlot137 ??= new Accessor(akhm)));
        // The key is computed once, at build time, and stored in the dictionary as an int. If
        // records.emg.dpv() would later return a different value, the entry stays filed under the
        // old key until a new table is built.
        table.Add(records.emg.dpv(), new TableEntry(records.emg, AccessorCache.RegistrySlot060 ??= new Accessor(aked)));
        table.Add(records.elr.dpv(), new TableEntry(records.elr, AccessorCache.RegistrySlot097 ??= new Accessor(akae)));
        table.Add(records.efp.dpv(), new TableEntry(records.efp, AccessorCache.RegistrySlot165 ??= new Accessor(akbv)));
        table.Add(records.ejp.dpv(), new TableEntry(records.ejp, AccessorCache.RegistrySlot070 ??= new Accessor(akhc)));
        table.Add(records.eif.dpv(), new TableEntry(records.eif, AccessorCache.RegistrySlot003 ??= new Accessor(akbk)));
        table.Add(records.eje.dpv(), new TableEntry(records.eje, AccessorCache.RegistrySlot050 ??= new Accessor(akbb)));
        table.Add(records.ele.dpv(), new TableEntry(records.ele, AccessorCache.RegistrySlot093 ??= new Accessor(akef)));
        table.Add(records.efk.dpv(), new TableEntry(records.efk, AccessorCache.RegistrySlot018 ??= new Accessor(akbt)));
        table.Add(records.ejv.dpv(), new TableEntry(records.ejv, AccessorCache.RegistrySlot057 ??= new Accessor(ajvt)));
        table.Add(records.eex.dpv(), new TableEntry(records.eex, AccessorCache.RegistrySlot198 ??= new Accessor(akgt)));
        table.Add(records.eji.dpv(), new TableEntry(records.eji, AccessorCache.RegistrySlot154 ??= new Accessor(ajwy)));
        table.Add(records.ejg.dpv(), new TableEntry(records.ejg, AccessorCache.RegistrySlot149 ??= new Accessor(akio)));
        // The right side of ??=, including new Accessor(akbj), is evaluated only while
        // RegistrySlot080 is null. A second build therefore allocates nothing for this slot and
        // does not wrap akbj again.
        table.Add(records.ehl.dpv(), new TableEntry(records.ehl, AccessorCache.RegistrySlot080 ??= new Accessor(akbj)));
        table.Add(records.egf.dpv(), new TableEntry(records.egf, AccessorCache.RegistrySlot182 ??= new Accessor(ajzq)));
        table.Add(records.eef.dpv(), new TableEntry(records.eef, AccessorCache.RegistrySlot188 ??= new Accessor(ajxn)));
        table.Add(records.eey.dpv(), new TableEntry(records.eey, AccessorCache.RegistrySlot045 ??= new Accessor(ajyy)));
        table.Add(records.ejh.dpv(), new TableEntry(records.ejh, AccessorCache.RegistrySlot084 ??= new Accessor(akfn)));
        table.Add(records.egj.dpv(), new TableEntry(records.egj, AccessorCache.RegistrySlot152 ??= new Accessor(akhh)));
        table.Add(records.eic.dpv(), new TableEntry(records.eic, AccessorCache.RegistrySlot033 ??= new Accessor(akhr)));
        table.Add(records.ehc.dpv(), new TableEntry(records.ehc, AccessorCache.RegistrySlot183 ??= new Accessor(akcn)));
        table.Add(records.ehv.dpv(), new TableEntry(records.ehv, AccessorCache.RegistrySlot170 ??= new Accessor(ajxm)));
        table.Add(records.ejj.dpv(), new TableEntry(records.ejj, AccessorCache.RegistrySlot044 ??= new Accessor(ajym)));
        table.Add(records.eim.dpv(), new TableEntry(records.eim, AccessorCache.RegistrySlot069 ??= new Accessor(ajzc)));
        table.Add(records.elg.dpv(), new TableEntry(records.elg, AccessorCache.RegistrySlot118 ??= new Accessor(akbn)));
        table.Add(records.eez.dpv(), new TableEntry(records.eez, AccessorCache.RegistrySlot143 ??= new Accessor(akcz)));
        table.Add(records.eks.dpv(), new TableEntry(records.eks, AccessorCache.RegistrySlot037 ??= new Accessor(akcu)));
        table.Add(records.ejy.dpv(), new TableEntry(records.ejy, AccessorCache.RegistrySlot153 ??= new Accessor(akgw)));
        // Nothing in this method sets a slot back to null. Removing an entry stops it from
        // reaching the table, but an Accessor already stored in its slot stays there.
        table.Add(records.eee.dpv(), new TableEntry(records.eee, AccessorCache.RegistrySlot079 ??= new Accessor(akby)));
        table.Add(records.ekw.dpv(), new TableEntry(records.ekw, AccessorCache.RegistrySlot071 ??= new Accessor(ajwr)));
        table.Add(records.ekh.dpv(), new TableEntry(records.ekh, AccessorCache.RegistrySlot150 ??= new Accessor(akan)));
        table.Add(records.ehg.dpv(), new TableEntry(records.ehg, AccessorCache.RegistrySlot056 ??= new Accessor(ajxp)));
        table.Add(records.eiw.dpv(), new TableEntry(records.eiw, AccessorCache.RegistrySlot176 ??= new Accessor(ajyr)));
        table.Add(records.ejx.dpv(), new TableEntry(records.ejx, AccessorCache.RegistrySlot005 ??= new Accessor(akgj)));
        table.Add(records.egi.dpv(), new TableEntry(records.egi, AccessorCache.RegistrySlot172 ??= new Accessor(akfs)));
        table.Add(records.ejc.dpv(), new TableEntry(records.ejc, AccessorCache.RegistrySlot021 ??= new Accessor(akfy)));
        table.Add(records.egp.dpv(), new TableEntry(records.egp, AccessorCache.RegistrySlot164 ??= new Accessor(akce)));
        table.Add(records.egu.dpv(), new TableEntry(records.egu, AccessorCache.RegistrySlot116 ??= new Accessor(ajwe)));
        table.Add(records.ejk.dpv(), new TableEntry(records.ejk, AccessorCache.RegistrySlot180 ??= new Accessor(akap)));
        table.Add(records.eki.dpv(), new TableEntry(records.eki, AccessorCache.RegistrySlot184 ??= new Accessor(ajxb)));
        table.Add(records.eit.dpv(), new TableEntry(records.eit, AccessorCache.RegistrySlot066 ??= new Accessor(akec)));
        table.Add(records.eeb.dpv(), new TableEntry(records.eeb, AccessorCache.RegistrySlot114 ??= new Accessor(akhd)));
        table.Add(records.ejn.dpv(), new TableEntry(records.ejn, AccessorCache.RegistrySlot098 ??= new Accessor(akgc)));
        // To add a record, add a line that uses a slot no other line names, and make sure its
        // dpv() value differs from every other key. Where the line sits changes only which Add
        // would throw first on a clash and how many slots were set before the throw, not how
        // lookups behave.
        table.Add(records.egc.dpv(), new TableEntry(records.egc, AccessorCache.RegistrySlot139 ??= new Accessor(akbh)));
        table.Add(records.eie.dpv(), new TableEntry(records.eie, AccessorCache.RegistrySlot119 ??= new Accessor(ajxk)));
        table.Add(records.ege.dpv(), new TableEntry(records.ege, AccessorCache.RegistrySlot196 ??= new Accessor(ajzu)));
        table.Add(records.eev.dpv(), new TableEntry(records.eev, AccessorCache.RegistrySlot019 ??= new Accessor(ajvb)));
        table.Add(records.efi.dpv(), new TableEntry(records.efi, AccessorCache.RegistrySlot061 ??= new Accessor(akbu)));
        table.Add(records.eiu.dpv(), new TableEntry(records.eiu, AccessorCache.RegistrySlot032 ??= new Accessor(ajzg)));
        table.Add(records.eil.dpv(), new TableEntry(records.eil, AccessorCache.RegistrySlot161 ??= new Accessor(akhw)));
        table.Add(records.eep.dpv(), new TableEntry(records.eep, AccessorCache.RegistrySlot009 ??= new Accessor(akff)));
        table.Add(records.egg.dpv(), new TableEntry(records.egg, AccessorCache.RegistrySlot048 ??= new Accessor(akdf)));
        table.Add(records.elf.dpv(), new TableEntry(records.elf, AccessorCache.RegistrySlot202 ??= new Accessor(ajxe)));
        table.Add(records.ekt.dpv(), new TableEntry(records.ekt, AccessorCache.RegistrySlot169 ??= new Accessor(ajye)));
        table.Add(records.ekd.dpv(), new TableEntry(records.ekd, AccessorCache.RegistrySlot086 ??= new Accessor(akey)));
        table.Add(records.elj.dpv(), new TableEntry(records.elj, AccessorCache.RegistrySlot017 ??= new Accessor(ajvr)));
        table.Add(records.ehb.dpv(), new TableEntry(records.ehb, AccessorCache.RegistrySlot115 ??= new Accessor(ajwf)));
        table.Add(records.ehm.dpv(), new TableEntry(records.ehm, AccessorCache.RegistrySlot174 ??= new Accessor(akea)));
        // Worked case for two builds in one process. The first build finds RegistrySlot058 null,
        // stores new Accessor(akhu) and puts it in a new TableEntry with records.elk. The second
        // build makes another new TableEntry but passes it that same stored Accessor. The two
        // tables then hold different entries that share one Accessor instance.
        table.Add(records.elk.dpv(), new TableEntry(records.elk, AccessorCache.RegistrySlot058 ??= new Accessor(akhu)));
        table.Add(records.egl.dpv(), new TableEntry(records.egl, AccessorCache.RegistrySlot195 ??= new Accessor(akgy)));
        table.Add(records.egn.dpv(), new TableEntry(records.egn, AccessorCache.RegistrySlot136 ??= new Accessor(ajvo)));
        table.Add(records.eix.dpv(), new TableEntry(records.eix, AccessorCache.RegistrySlot036 ??= new Accessor(akgd)));
        table.Add(records.ekv.dpv(), new TableEntry(records.ekv, AccessorCache.RegistrySlot191 ??= new Accessor(akco)));
        table.Add(records.eek.dpv(), new TableEntry(records.eek, AccessorCache.RegistrySlot194 ??= new Accessor(akew)));
        table.Add(records.eed.dpv(), new TableEntry(records.eed, AccessorCache.RegistrySlot101 ??= new Accessor(ajzp)));
        table.Add(records.eig.dpv(), new TableEntry(records.eig, AccessorCache.RegistrySlot065 ??= new Accessor(akhf)));
        table.Add(records.ehy.dpv(), new TableEntry(records.ehy, AccessorCache.RegistrySlot040 ??= new Accessor(ajzk)));
        table.Add(records.eln.dpv(), new TableEntry(records.eln, AccessorCache.RegistrySlot024 ??= new Accessor(ajvy)));
        table.Add(records.egm.dpv(), new TableEntry(records.egm, AccessorCache.RegistrySlot006 ??= new Accessor(akfd)));
        table.Add(records.elu.dpv(), new TableEntry(records.elu, AccessorCache.RegistrySlot025 ??= new Accessor(ajyq)));
        table.Add(records.elt.dpv(), new TableEntry(records.elt, AccessorCache.RegistrySlot081 ??= new Accessor(akgf)));
        table.Add(records.edz.dpv(), new TableEntry(records.edz, AccessorCache.RegistrySlot100 ??= new Accessor(akdg)));
        table.Add(records.ein.dpv(), new TableEntry(records.ein, AccessorCache.RegistrySlot029 ??= new Accessor(akcm)));
        // A lookup in the finished table with an int that none of these dpv() calls produced finds
        // nothing. TryGetValue returns false for it, and the indexer throws KeyNotFoundException.
        table.Add(records.ekm.dpv(), new TableEntry(records.ekm, AccessorCache.RegistrySlot140 ??= new Accessor(akhv)));
        table.Add(records.ejb.dpv(), new TableEntry(records.ejb, AccessorCache.RegistrySlot063 ??= new Accessor(akak)));
        table.Add(records.egw.dpv(), new TableEntry(records.egw, AccessorCache.RegistrySlot054 ??= new Accessor(akfl)));
        table.Add(records.eel.dpv(), new TableEntry(records.eel, AccessorCache.RegistrySlot197 ??= new Accessor(akhn)));
        table.Add(records.ejq.dpv(), new TableEntry(records.ejq, AccessorCache.RegistrySlot052 ??= new Accessor(akgu)));
        table.Add(records.ees.dpv(), new TableEntry(records.ees, AccessorCache.RegistrySlot049 ??= new Accessor(ajvi)));
        table.Add(records.ejt.dpv(), new TableEntry(records.ejt, AccessorCache.RegistrySlot051 ??= new Accessor(akdv)));
        table.Add(records.efa.dpv(), new TableEntry(records.efa, AccessorCache.RegistrySlot099 ??= new Accessor(ajwt)));
        table.Add(records.ejd.dpv(), new TableEntry(records.ejd, AccessorCache.RegistrySlot090 ??= new Accessor(ajxj)));
        table.Add(records.ega.dpv(), new TableEntry(records.ega, AccessorCache.RegistrySlot146 ??= new Accessor(akag)));
        table.Add(records.eiy.dpv(), new TableEntry(records.eiy, AccessorCache.RegistrySlot039 ??= new Accessor(ajzo)));
        table.Add(records.ekp.dpv(), new TableEntry(records.ekp, AccessorCache.RegistrySlot068 ??= new Accessor(akgs)));
        table.Add(records.ela.dpv(), new TableEntry(records.ela, AccessorCache.RegistrySlot156 ??= new Accessor(ajxw)));
        table.Add(records.eju.dpv(), new TableEntry(records.eju, AccessorCache.RegistrySlot087 ??= new Accessor(akah)));
        table.Add(records.eet.dpv(), new TableEntry(records.eet, AccessorCache.RegistrySlot092 ??= new Accessor(akbx)));
        table.Add(records.eiv.dpv(), new TableEntry(records.eiv, AccessorCache.RegistrySlot089 ??= new Accessor(akal)));
        table.Add(records.ehj.dpv(), new TableEntry(records.ehj, AccessorCache.RegistrySlot007 ??= new Accessor(akir)));
        // If records.eka.dpv() throws, RegistrySlot130 keeps its prior value, because the key is
        // evaluated before the slot. Slots set by earlier Add calls, such as RegistrySlot007 just
        // above, remain set even though the table is lost.
        table.Add(records.eka.dpv(), new TableEntry(records.eka, AccessorCache.RegistrySlot130 ??= new Accessor(akcy)));
        table.Add(records.efe.dpv(), new TableEntry(records.efe, AccessorCache.RegistrySlot108 ??= new Accessor(ajwb)));
        table.Add(records.eew.dpv(), new TableEntry(records.eew, AccessorCache.RegistrySlot088 ??= new Accessor(aker)));
        table.Add(records.een.dpv(), new TableEntry(records.een, AccessorCache.RegistrySlot160 ??= new Accessor(akcw)));
        table.Add(records.efg.dpv(), new TableEntry(records.efg, AccessorCache.RegistrySlot041 ??= new Accessor(ajxd)));
        table.Add(records.ejl.dpv(), new TableEntry(records.ejl, AccessorCache.RegistrySlot020 ??= new Accessor(ajyi)));
        table.Add(records.ehd.dpv(), new TableEntry(records.ehd, AccessorCache.RegistrySlot133 ??= new Accessor(ajxt)));
        table.Add(records.efo.dpv(), new TableEntry(records.efo, AccessorCache.RegistrySlot110 ??= new Accessor(akee)));
        table.Add(records.efb.dpv(), new TableEntry(records.efb, AccessorCache.RegistrySlot173 ??= new Accessor(akge)));
        table.Add(records.eeh.dpv(), new TableEntry(records.eeh, AccessorCache.RegistrySlot082 ??= new Accessor(akhi)));
        table.Add(records.eio.dpv(), new TableEntry(records.eio, AccessorCache.RegistrySlot157 ??= new Accessor(ajws)));
        table.Add(records.ekj.dpv(), new TableEntry(records.ekj, AccessorCache.RegistrySlot200 ??= new Accessor(akgp)));
        table.Add(records.ehq.dpv(), new TableEntry(records.ehq, AccessorCache.RegistrySlot014 ??= new Accessor(ajuz)));
        table.Add(records.egx.dpv(), new TableEntry(records.egx, AccessorCache.RegistrySlot159 ??= new Accessor(ajys)));
        table.Add(records.egk.dpv(), new TableEntry(records.egk, AccessorCache.RegistrySlot011 ??= new Accessor(akbr)));
        table.Add(records.eha.dpv(), new TableEntry(records.eha, AccessorCache.RegistrySlot123 ??= new Accessor(ajzy)));
        table.Add(records.ejz.dpv(), new TableEntry(records.ejz, AccessorCache.RegistrySlot168 ??= new Accessor(akaq)));
        table.Add(records.eem.dpv(), new TableEntry(records.eem, AccessorCache.RegistrySlot106 ??= new Accessor(akai)));
        // records.ehr appears twice on this line: first as the receiver of dpv(), which gives the
        // key, and then as the record stored in the TableEntry. A lookup by that key therefore
        // returns the entry holding the record that produced it.
        table.Add(records.ehr.dpv(), new TableEntry(records.ehr, AccessorCache.RegistrySlot031 ??= new Accessor(akif)));
        table.Add(records.ekg.dpv(), new TableEntry(records.ekg, AccessorCache.RegistrySlot145 ??= new Accessor(ajzj)));
        table.Add(records.ehe.dpv(), new TableEntry(records.ehe, AccessorCache.RegistrySlot028 ??= new Accessor(akdz)));
        table.Add(records.ekf.dpv(), new TableEntry(records.ekf, AccessorCache.RegistrySlot067 ??= new Accessor(ajyc)));
        table.Add(records.eeo.dpv(), new TableEntry(records.eeo, AccessorCache.RegistrySlot163 ??= new Accessor(akdm)));
        table.Add(records.eiq.dpv(), new TableEntry(records.eiq, AccessorCache.RegistrySlot026 ??= new Accessor(akiq)));
        table.Add(records.ejo.dpv(), new TableEntry(records.ejo, AccessorCache.RegistrySlot147 ??= new Accessor(aken)));
        table.Add(records.ehh.dpv(), new TableEntry(records.ehh, AccessorCache.RegistrySlot148 ??= new Accessor(ajvm)));
        table.Add(records.egh.dpv(), new TableEntry(records.egh, AccessorCache.RegistrySlot142 ??= new Accessor(akbo)));
        table.Add(records.efj.dpv(), new TableEntry(records.efj, AccessorCache.RegistrySlot072 ??= new Accessor(ajzv)));
        table.Add(records.eid.dpv(), new TableEntry(records.eid, AccessorCache.RegistrySlot075 ??= new Accessor(ajww)));
        table.Add(records.eej.dpv(), new TableEntry(records.eej, AccessorCache.RegistrySlot158 ??= new Accessor(ajyh)));
        table.Add(records.efy.dpv(), new TableEntry(records.efy, AccessorCache.RegistrySlot077 ??= new Accessor(akeh)));
        table.Add(records.ehs.dpv(), new TableEntry(records.ehs, AccessorCache.RegistrySlot192 ??= new Accessor(aket)));
        table.Add(records.eik.dpv(), new TableEntry(records.eik, AccessorCache.RegistrySlot105 ??= new Accessor(akcp)));
        table.Add(records.eme.dpv(), new TableEntry(records.eme, AccessorCache.RegistrySlot062 ??= new Accessor(ajvp)));
        table.Add(records.egs.dpv(), new TableEntry(records.egs, AccessorCache.RegistrySlot038 ??= new Accessor(akdr)));
        table.Add(records.eho.dpv(), new TableEntry(records.eho, AccessorCache.RegistrySlot034 ??= new Accessor(ajvj)));
        // RegistrySlot205 is the highest slot number used in this method, and RegistrySlot001 near
        // the end is the lowest. The numbers serve only to keep each line's Accessor in its own
        // static field.
        table.Add(records.efh.dpv(), new TableEntry(records.efh, AccessorCache.RegistrySlot205 ??= new Accessor(akaa)));
        table.Add(records.ell.dpv(), new TableEntry(records.ell, AccessorCache.RegistrySlot125 ??= new Accessor(ajxz)));
        table.Add(records.eft.dpv(), new TableEntry(records.eft, AccessorCache.RegistrySlot124 ??= new Accessor(akfz)));
        table.Add(records.efm.dpv(), new TableEntry(records.efm, AccessorCache.RegistrySlot096 ??= new Accessor(akat)));
        table.Add(records.eih.dpv(), new TableEntry(records.eih, AccessorCache.RegistrySlot131 ??= new Accessor(akbl)));
        table.Add(records.elh.dpv(), new TableEntry(records.elh, AccessorCache.RegistrySlot053 ??= new Accessor(ajwq)));
        table.Add(records.els.dpv(), new TableEntry(records.els, AccessorCache.RegistrySlot022 ??= new Accessor(akgi)));
        table.Add(records.eff.dpv(), new TableEntry(records.eff, AccessorCache.RegistrySlot138 ??= new Accessor(akht)));
        table.Add(records.ego.dpv(), new TableEntry(records.ego, AccessorCache.RegistrySlot179 ??= new Accessor(ajyt)));
        table.Add(records.elm.dpv(), new TableEntry(records.elm, AccessorCache.RegistrySlot030 ??= new Accessor(akgl)));
        table.Add(records.eko.dpv(), new TableEntry(records.eko, AccessorCache.RegistrySlot042 ??= new Accessor(akau)));
        table.Add(records.ejs.dpv(), new TableEntry(records.ejs, AccessorCache.RegistrySlot162 ??= new Accessor(akck)));
        table.Add(records.eeq.dpv(), new TableEntry(records.eeq, AccessorCache.RegistrySlot121 ??= new Accessor(ajzn)));
        table.Add(records.ehw.dpv(), new TableEntry(records.ehw, AccessorCache.RegistrySlot190 ??= new Accessor(ajwz)));
        table.Add(records.eij.dpv(), new TableEntry(records.eij, AccessorCache.RegistrySlot134 ??= new Accessor(akfa)));
        table.Add(records.elc.dpv(), new TableEntry(records.elc, AccessorCache.RegistrySlot023 ??= new Accessor(ajyb)));
        table.Add(records.eja.dpv(), new TableEntry(records.eja, AccessorCache.RegistrySlot091 ??= new Accessor(akci)));
        table.Add(records.ejw.dpv(), new TableEntry(records.ejw, AccessorCache.RegistrySlot102 ??= new Accessor(akii)));
        table.Add(records.elz.dpv(), new TableEntry(records.elz, AccessorCache.RegistrySlot171 ??= new Accessor(akdb)));
        table.Add(records.egq.dpv(), new TableEntry(records.egq, AccessorCache.RegistrySlot035 ??= new Accessor(ajwm)));
        table.Add(records.eer.dpv(), new TableEntry(records.eer, AccessorCache.RegistrySlot016 ??= new Accessor(akdj)));
        table.Add(records.elw.dpv(), new TableEntry(records.elw, AccessorCache.RegistrySlot203 ??= new Accessor(ajyl)));
        // A TableEntry is never reused across builds; only its Accessor argument can be. Any later
        // change a caller makes to one table's entries therefore does not affect entries in
        // another table built by this method.
        table.Add(records.emd.dpv(), new TableEntry(records.emd, AccessorCache.RegistrySlot132 ??= new Accessor(akik)));
        table.Add(records.egb.dpv(), new TableEntry(records.egb, AccessorCache.RegistrySlot043 ??= new Accessor(akdp)));
        table.Add(records.elp.dpv(), new TableEntry(records.elp, AccessorCache.RegistrySlot083 ??= new Accessor(ajvv)));
        table.Add(records.efr.dpv(), new TableEntry(records.efr, AccessorCache.RegistrySlot144 ??= new Accessor(akei)));
        table.Add(records.eeu.dpv(), new TableEntry(records.eeu, AccessorCache.RegistrySlot151 ??= new Accessor(ajvh)));
        table.Add(records.efs.dpv(), new TableEntry(records.efs, AccessorCache.RegistrySlot104 ??= new Accessor(akbw)));
        table.Add(records.eky.dpv(), new TableEntry(records.eky, AccessorCache.RegistrySlot199 ??= new Accessor(akar)));
        table.Add(records.eld.dpv(), new TableEntry(records.eld, AccessorCache.RegistrySlot186 ??= new Accessor(akdq)));
        table.Add(records.eib.dpv(), new TableEntry(records.eib, AccessorCache.RegistrySlot015 ??= new Accessor(akia)));
        table.Add(records.eii.dpv(), new TableEntry(records.eii, AccessorCache.RegistrySlot175 ??= new Accessor(akfm)));
        table.Add(records.ejf.dpv(), new TableEntry(records.ejf, AccessorCache.RegistrySlot177 ??= new Accessor(ajzx)));
        table.Add(records.ehn.dpv(), new TableEntry(records.ehn, AccessorCache.RegistrySlot126 ??= new Accessor(ajyz)));
        table.Add(records.egv.dpv(), new TableEntry(records.egv, AccessorCache.RegistrySlot129 ??= new Accessor(akfv)));
        table.Add(records.elo.dpv(), new TableEntry(records.elo, AccessorCache.RegistrySlot155 ??= new Accessor(akbc)));
        table.Add(records.ekk.dpv(), new TableEntry(records.ekk, AccessorCache.RegistrySlot166 ??= new Accessor(ajzb)));
        table.Add(records.eei.dpv(), new TableEntry(records.eei, AccessorCache.RegistrySlot002 ??= new Accessor(akax)));
        table.Add(records.ehp.dpv(), new TableEntry(records.ehp, AccessorCache.RegistrySlot117 ??= new Accessor(akcd)));
        table.Add(records.ema.dpv(), new TableEntry(records.ema, AccessorCache.RegistrySlot027 ??= new Accessor(ajvw)));
        table.Add(records.ehi.dpv(), new TableEntry(records.ehi, AccessorCache.RegistrySlot178 ??= new Accessor(akbe)));
        table.Add(records.egd.dpv(), new TableEntry(records.egd, AccessorCache.RegistrySlot010 ??= new Accessor(ajvd)));
        table.Add(records.eir.dpv(), new TableEntry(records.eir, AccessorCache.RegistrySlot073 ??= new Accessor(ajvs)));
        table.Add(records.ely.dpv(), new TableEntry(records.ely, AccessorCache.RegistrySlot055 ??= new Accessor(akfj)));
        table.Add(records.eia.dpv(), new TableEntry(records.eia, AccessorCache.RegistrySlot128 ??= new Accessor(akbs)));
        table.Add(records.eis.dpv(), new TableEntry(records.eis, AccessorCache.RegistrySlot187 ??= new Accessor(ajzm)));
        table.Add(records.ehf.dpv(), new TableEntry(records.ehf, AccessorCache.RegistrySlot135 ??= new Accessor(akip)));
        table.Add(records.efc.dpv(), new TableEntry(records.efc, AccessorCache.RegistrySlot107 ??= new Accessor(akin)));
        table.Add(records.ekl.dpv(), new TableEntry(records.ekl, AccessorCache.RegistrySlot103 ??= new Accessor(akdw)));
        table.Add(records.eiz.dpv(), new TableEntry(records.eiz, AccessorCache.RegistrySlot189 ??= new Accessor(akbm)));
        table.Add(records.egr.dpv(), new TableEntry(records.egr, AccessorCache.RegistrySlot095 ??= new Accessor(akdk)));
        table.Add(records.efq.dpv(), new TableEntry(records.efq, AccessorCache.RegistrySlot046 ??= new Accessor(akdl)));
        // The first build fills the slots in the order the lines run, not in slot-number order.
        // Here RegistrySlot113 is set after RegistrySlot046 on the line above, even though 113 is
        // the larger number.
        table.Add(records.eeg.dpv(), new TableEntry(records.eeg, AccessorCache.RegistrySlot113 ??= new Accessor(ajxo)));
        table.Add(records.efd.dpv(), new TableEntry(records.efd, AccessorCache.RegistrySlot012 ??= new Accessor(akgq)));
        table.Add(records.efu.dpv(), new TableEntry(records.efu, AccessorCache.RegistrySlot074 ??= new Accessor(akdu)));
        table.Add(records.ekb.dpv(), new TableEntry(records.ekb, AccessorCache.RegistrySlot094 ??= new Accessor(akbq)));
        table.Add(records.elv.dpv(), new TableEntry(records.elv, AccessorCache.RegistrySlot078 ??= new Accessor(akam)));
        table.Add(records.efl.dpv(), new TableEntry(records.efl, AccessorCache.RegistrySlot185 ??= new Accessor(ajxr)));
        table.Add(records.ejm.dpv(), new TableEntry(records.ejm, AccessorCache.RegistrySlot111 ??= new Accessor(ajwp)));
        table.Add(records.eke.dpv(), new TableEntry(records.eke, AccessorCache.RegistrySlot004 ??= new Accessor(akid)));
        table.Add(records.egt.dpv(), new TableEntry(records.egt, AccessorCache.RegistrySlot076 ??= new Accessor(akha)));
        table.Add(records.ehz.dpv(), new TableEntry(records.ehz, AccessorCache.RegistrySlot120 ??= new Accessor(akcj)));
        table.Add(records.efx.dpv(), new TableEntry(records.efx, AccessorCache.RegistrySlot001 ??= new Accessor(akcg)));
        table.Add(records.efn.dpv(), new TableEntry(records.efn, AccessorCache.RegistrySlot127 ??= new Accessor(akaz)));
        table.Add(records.emb.dpv(), new TableEntry(records.emb, AccessorCache.RegistrySlot085 ??= new Accessor(akda)));
        table.Add(records.emc.dpv(), new TableEntry(records.emc, AccessorCache.RegistrySlot201 ??= new Accessor(ajvn)));
        table.Add(records.eli.dpv(), new TableEntry(records.eli, AccessorCache.RegistrySlot141 ??= new Accessor(akac)));
        table.Add(records.eht.dpv(), new TableEntry(records.eht, AccessorCache.RegistrySlot013 ??= new Accessor(ajxh)));
        table.Add(records.ekn.dpv(), new TableEntry(records.ekn, AccessorCache.RegistrySlot193 ??= new Accessor(akgk)));
        table.Add(records.egz.dpv(), new TableEntry(records.egz, AccessorCache.RegistrySlot204 ??= new Accessor(ajvl)));
        // Last of the 205 inserts. Once it completes, table.Count is exactly 205, because a
        // repeated key or any other throw would have left the method before this point.
        table.Add(records.ekz.dpv(), new TableEntry(records.ekz, AccessorCache.RegistrySlot167 ??= new Accessor(akbd)));
        // The caller gets the only reference to this dictionary. The values inside still point at
        // the records taken from records and at the Accessors that the AccessorCache slots also
        // hold.
        return table;
    }
}
