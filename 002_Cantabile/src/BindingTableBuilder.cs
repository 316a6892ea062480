/*
 * Builds a lookup table that pairs members of a ModelSchema with accessor methods, keyed by the
 * integer each member's duz() call returns. The single static method ahql reads 205 members from
 * the passed schema in a fixed order. It wraps each member together with a FieldAccessor built
 * from a named method in a FieldBinding, and stores that binding under the member's key. Every
 * call creates and fills a new dictionary, so no table state is kept between calls. Keys must be
 * distinct across all 205 members, because a repeated key stops the build with an exception.
 */
using System.Collections.Generic;

internal sealed partial class BindingTableBuilder
{
	// Maps each schema field's id to its binding and accessor
	private static Dictionary<int, FieldBinding> ahql(ModelSchema schema)
	{
		// The initial capacity of 256 is above the 205 entries added below, so the dictionary does
		// not need to grow while it is filled. Going past 256 entries would only make it grow, not
		// fail.
		var bindings = new Dictionary<int, FieldBinding>(256);
		// Each line follows one pattern. The key is the duz() value of a schema member, and the
		// value is a FieldBinding that holds that same member and a FieldAccessor created from one
		// method. Key and binding come from the same member. So, once the method returns, a lookup
		// with schema.eix.duz() returns the binding that holds schema.eix and the accessor built
		// from aibx.
		bindings.Add(schema.eix.duz(), new FieldBinding(schema.eix, new FieldAccessor(aibx)));
		// Dictionary.Add throws ArgumentException when the key is already present. If efk.duz()
		// returned the same number as eix.duz(), this call would fail and ahql would return no
		// table at all. Assigning through the indexer would instead replace the earlier binding
		// without any error.
		bindings.Add(schema.efk.duz(), new FieldBinding(schema.efk, new FieldAccessor(ahxo)));
		// Only the position in this list decides which member goes with which accessor: ejr goes
		// with ahwv and egd with ahru. No naming rule links the two columns. To change the
		// accessor that serves one member, edit that member's line alone.
		bindings.Add(schema.ejr.duz(), new FieldBinding(schema.ejr, new FieldAccessor(ahwv)));
		bindings.Add(schema.egd.duz(), new FieldBinding(schema.egd, new FieldAccessor(ahru)));
		bindings.Add(schema.ecy.duz(), new FieldBinding(schema.ecy, new FieldAccessor(ahxj)));
		bindings.Add(schema.eht.duz(), new FieldBinding(schema.eht, new FieldAccessor(ahyb)));
		bindings.Add(schema.efu.duz(), new FieldBinding(schema.efu, new FieldAccessor(ahzh)));
		bindings.Add(schema.ekl.duz(), new FieldBinding(schema.ekl, new FieldAccessor(ahrl)));
		bindings.Add(schema.edv.duz(), new FieldBinding(schema.edv, new FieldAccessor(ahum)));
		bindings.Add(schema.ejt.duz(), new FieldBinding(schema.ejt, new FieldAccessor(ahuv)));
		// Insertion order has no effect on lookups by key. With a duplicate key it only decides
		// which line throws: the later of the two Add calls is the one that fails, and everything
		// added before it is lost with the method's local dictionary.
		bindings.Add(schema.edd.duz(), new FieldBinding(schema.edd, new FieldAccessor(ahvh)));
		bindings.Add(schema.eke.duz(), new FieldBinding(schema.eke, new FieldAccessor(ahwk)));
		bindings.Add(schema.eeg.duz(), new FieldBinding(schema.eeg, new FieldAccessor(aiao)));
		bindings.Add(schema.eho.duz(), new FieldBinding(schema.eho, new FieldAccessor(aiaj)));
		bindings.Add(schema.eiq.duz(), new FieldBinding(schema.eiq, new FieldAccessor(ahqz)));
		bindings.Add(schema.edo.duz(), new FieldBinding(schema.edo, new FieldAccessor(aice)));
		bindings.Add(schema.eem.duz(), new FieldBinding(schema.eem, new FieldAccessor(aiaa)));
		bindings.Add(schema.ego.duz(), new FieldBinding(schema.ego, new FieldAccessor(ahyl)));
		bindings.Add(schema.eiz.duz(), new FieldBinding(schema.eiz, new FieldAccessor(aicy)));
		bindings.Add(schema.egh.duz(), new FieldBinding(schema.egh, new FieldAccessor(aibk)));
		bindings.Add(schema.ejd.duz(), new FieldBinding(schema.ejd, new FieldAccessor(aicw)));
		bindings.Add(schema.edw.duz(), new FieldBinding(schema.edw, new FieldAccessor(ahvx)));
		bindings.Add(schema.ejm.duz(), new FieldBinding(schema.ejm, new FieldAccessor(ahxg)));
		bindings.Add(schema.ehl.duz(), new FieldBinding(schema.ehl, new FieldAccessor(ahyh)));
		bindings.Add(schema.ehz.duz(), new FieldBinding(schema.ehz, new FieldAccessor(aidl)));
		bindings.Add(schema.ehb.duz(), new FieldBinding(schema.ehb, new FieldAccessor(ahqj)));
		bindings.Add(schema.edj.duz(), new FieldBinding(schema.edj, new FieldAccessor(aibp)));
		bindings.Add(schema.efp.duz(), new FieldBinding(schema.efp, new FieldAccessor(ahtd)));
		bindings.Add(schema.ehf.duz(), new FieldBinding(schema.ehf, new FieldAccessor(ahsu)));
		bindings.Add(schema.ekq.duz(), new FieldBinding(schema.ekq, new FieldAccessor(ahuc)));
		// To add a member, add one line in this form. Its duz() value must differ from every key
		// already added. Nothing else in the method needs to change, and up to 51 more entries
		// still fit the initial capacity.
		bindings.Add(schema.eee.duz(), new FieldBinding(schema.eee, new FieldAccessor(aibl)));
		bindings.Add(schema.eeu.duz(), new FieldBinding(schema.eeu, new FieldAccessor(ahrr)));
		bindings.Add(schema.egx.duz(), new FieldBinding(schema.egx, new FieldAccessor(aidm)));
		bindings.Add(schema.eiy.duz(), new FieldBinding(schema.eiy, new FieldAccessor(ahvp)));
		bindings.Add(schema.eei.duz(), new FieldBinding(schema.eei, new FieldAccessor(ahyg)));
		bindings.Add(schema.efo.duz(), new FieldBinding(schema.efo, new FieldAccessor(ahxf)));
		bindings.Add(schema.eer.duz(), new FieldBinding(schema.eer, new FieldAccessor(aibo)));
		bindings.Add(schema.ejq.duz(), new FieldBinding(schema.ejq, new FieldAccessor(ahxz)));
		bindings.Add(schema.ekb.duz(), new FieldBinding(schema.ekb, new FieldAccessor(ahxa)));
		bindings.Add(schema.eky.duz(), new FieldBinding(schema.eky, new FieldAccessor(ahto)));
		bindings.Add(schema.eje.duz(), new FieldBinding(schema.eje, new FieldAccessor(aiax)));
		bindings.Add(schema.eip.duz(), new FieldBinding(schema.eip, new FieldAccessor(aibd)));
		bindings.Add(schema.ela.duz(), new FieldBinding(schema.ela, new FieldAccessor(aidb)));
		bindings.Add(schema.ejl.duz(), new FieldBinding(schema.ejl, new FieldAccessor(ahzc)));
		bindings.Add(schema.efz.duz(), new FieldBinding(schema.efz, new FieldAccessor(ahyv)));
		bindings.Add(schema.efd.duz(), new FieldBinding(schema.efd, new FieldAccessor(ahxp)));
		bindings.Add(schema.eir.duz(), new FieldBinding(schema.eir, new FieldAccessor(ahve)));
		bindings.Add(schema.egn.duz(), new FieldBinding(schema.egn, new FieldAccessor(aiat)));
		bindings.Add(schema.eia.duz(), new FieldBinding(schema.eia, new FieldAccessor(ahqq)));
		bindings.Add(schema.ejh.duz(), new FieldBinding(schema.ejh, new FieldAccessor(ahzu)));
		// Removing a line drops that member from the table. A later lookup with its key then finds
		// nothing: TryGetValue returns false and the indexer throws KeyNotFoundException.
		bindings.Add(schema.ejj.duz(), new FieldBinding(schema.ejj, new FieldAccessor(ahwz)));
		bindings.Add(schema.ehd.duz(), new FieldBinding(schema.ehd, new FieldAccessor(ahtg)));
		bindings.Add(schema.efm.duz(), new FieldBinding(schema.efm, new FieldAccessor(aiaz)));
		bindings.Add(schema.edz.duz(), new FieldBinding(schema.edz, new FieldAccessor(ahuj)));
		bindings.Add(schema.ehc.duz(), new FieldBinding(schema.ehc, new FieldAccessor(aibv)));
		bindings.Add(schema.eeh.duz(), new FieldBinding(schema.eeh, new FieldAccessor(aiap)));
		bindings.Add(schema.ejb.duz(), new FieldBinding(schema.ejb, new FieldAccessor(ahxi)));
		bindings.Add(schema.ekw.duz(), new FieldBinding(schema.ekw, new FieldAccessor(ahsb)));
		bindings.Add(schema.eey.duz(), new FieldBinding(schema.eey, new FieldAccessor(aicc)));
		bindings.Add(schema.ejx.duz(), new FieldBinding(schema.ejx, new FieldAccessor(aidu)));
		bindings.Add(schema.eil.duz(), new FieldBinding(schema.eil, new FieldAccessor(ahuf)));
		bindings.Add(schema.eis.duz(), new FieldBinding(schema.eis, new FieldAccessor(aicn)));
		bindings.Add(schema.ees.duz(), new FieldBinding(schema.ees, new FieldAccessor(aicp)));
		bindings.Add(schema.edm.duz(), new FieldBinding(schema.edm, new FieldAccessor(ahzp)));
		bindings.Add(schema.eff.duz(), new FieldBinding(schema.eff, new FieldAccessor(ahro)));
		bindings.Add(schema.eju.duz(), new FieldBinding(schema.eju, new FieldAccessor(ahzb)));
		bindings.Add(schema.ekj.duz(), new FieldBinding(schema.ekj, new FieldAccessor(ahze)));
		bindings.Add(schema.egl.duz(), new FieldBinding(schema.egl, new FieldAccessor(ahqk)));
		bindings.Add(schema.eex.duz(), new FieldBinding(schema.eex, new FieldAccessor(aidp)));
		bindings.Add(schema.eej.duz(), new FieldBinding(schema.eej, new FieldAccessor(ahvo)));
		// duz() is called once for each member here, and its result is used only as the dictionary
		// key. The member itself is passed into the FieldBinding, not that number.
		bindings.Add(schema.ejv.duz(), new FieldBinding(schema.ejv, new FieldAccessor(ahrf)));
		bindings.Add(schema.efy.duz(), new FieldBinding(schema.efy, new FieldAccessor(ahvd)));
		bindings.Add(schema.ehv.duz(), new FieldBinding(schema.ehv, new FieldAccessor(ahya)));
		bindings.Add(schema.efx.duz(), new FieldBinding(schema.efx, new FieldAccessor(ahqp)));
		bindings.Add(schema.ehi.duz(), new FieldBinding(schema.ehi, new FieldAccessor(ahvj)));
		bindings.Add(schema.ehn.duz(), new FieldBinding(schema.ehn, new FieldAccessor(ahsy)));
		bindings.Add(schema.eib.duz(), new FieldBinding(schema.eib, new FieldAccessor(aids)));
		bindings.Add(schema.eik.duz(), new FieldBinding(schema.eik, new FieldAccessor(aibb)));
		bindings.Add(schema.efc.duz(), new FieldBinding(schema.efc, new FieldAccessor(ahtp)));
		bindings.Add(schema.eic.duz(), new FieldBinding(schema.eic, new FieldAccessor(ahvr)));
		bindings.Add(schema.ekk.duz(), new FieldBinding(schema.ekk, new FieldAccessor(aibs)));
		bindings.Add(schema.efj.duz(), new FieldBinding(schema.efj, new FieldAccessor(ahxs)));
		bindings.Add(schema.ejf.duz(), new FieldBinding(schema.ejf, new FieldAccessor(ahvz)));
		bindings.Add(schema.egg.duz(), new FieldBinding(schema.egg, new FieldAccessor(ahrn)));
		bindings.Add(schema.eel.duz(), new FieldBinding(schema.eel, new FieldAccessor(aiau)));
		bindings.Add(schema.egb.duz(), new FieldBinding(schema.egb, new FieldAccessor(ahud)));
		bindings.Add(schema.ejg.duz(), new FieldBinding(schema.ejg, new FieldAccessor(aibj)));
		bindings.Add(schema.efe.duz(), new FieldBinding(schema.efe, new FieldAccessor(ahza)));
		bindings.Add(schema.ecz.duz(), new FieldBinding(schema.ecz, new FieldAccessor(aiak)));
		bindings.Add(schema.ehk.duz(), new FieldBinding(schema.ehk, new FieldAccessor(aiaq)));
		// Entries are neither grouped nor sorted. This line is the 91st Add, and moving it
		// anywhere else in the list gives the same lookups, unless its key collides with another.
		bindings.Add(schema.egt.duz(), new FieldBinding(schema.egt, new FieldAccessor(ahsz)));
		bindings.Add(schema.edu.duz(), new FieldBinding(schema.edu, new FieldAccessor(ahrx)));
		bindings.Add(schema.eez.duz(), new FieldBinding(schema.eez, new FieldAccessor(ahuk)));
		bindings.Add(schema.eka.duz(), new FieldBinding(schema.eka, new FieldAccessor(aiaw)));
		bindings.Add(schema.edq.duz(), new FieldBinding(schema.edq, new FieldAccessor(aidn)));
		bindings.Add(schema.ecw.duz(), new FieldBinding(schema.ecw, new FieldAccessor(aidj)));
		bindings.Add(schema.ejc.duz(), new FieldBinding(schema.ejc, new FieldAccessor(aias)));
		bindings.Add(schema.ekz.duz(), new FieldBinding(schema.ekz, new FieldAccessor(ahqd)));
		bindings.Add(schema.egu.duz(), new FieldBinding(schema.egu, new FieldAccessor(ahup)));
		bindings.Add(schema.eji.duz(), new FieldBinding(schema.eji, new FieldAccessor(ahul)));
		bindings.Add(schema.ecu.duz(), new FieldBinding(schema.ecu, new FieldAccessor(ahuq)));
		bindings.Add(schema.edh.duz(), new FieldBinding(schema.edh, new FieldAccessor(ahtr)));
		// Worked example: suppose ecx.duz() returns 42. Then this line stores, under key 42, a
		// binding of schema.ecx with the accessor made from ahrc. Any later line whose member also
		// yields 42 would throw at its own Add.
		bindings.Add(schema.ecx.duz(), new FieldBinding(schema.ecx, new FieldAccessor(ahrc)));
		bindings.Add(schema.ehj.duz(), new FieldBinding(schema.ehj, new FieldAccessor(ahqs)));
		bindings.Add(schema.eiw.duz(), new FieldBinding(schema.eiw, new FieldAccessor(aicr)));
		bindings.Add(schema.eev.duz(), new FieldBinding(schema.eev, new FieldAccessor(ahrq)));
		bindings.Add(schema.ekn.duz(), new FieldBinding(schema.ekn, new FieldAccessor(ahzn)));
		bindings.Add(schema.eja.duz(), new FieldBinding(schema.eja, new FieldAccessor(ahzd)));
		bindings.Add(schema.eki.duz(), new FieldBinding(schema.eki, new FieldAccessor(ahtb)));
		bindings.Add(schema.egw.duz(), new FieldBinding(schema.egw, new FieldAccessor(ahqa)));
		// ahql is static, so a method group such as ahwt can be used here only if it names a
		// static method reachable from this class. Naming an instance method would not compile,
		// since a static method has no object to bind it to.
		bindings.Add(schema.edt.duz(), new FieldBinding(schema.edt, new FieldAccessor(ahwt)));
		bindings.Add(schema.ejn.duz(), new FieldBinding(schema.ejn, new FieldAccessor(ahsm)));
		bindings.Add(schema.ehw.duz(), new FieldBinding(schema.ehw, new FieldAccessor(ahri)));
		bindings.Add(schema.een.duz(), new FieldBinding(schema.een, new FieldAccessor(ahxt)));
		bindings.Add(schema.eie.duz(), new FieldBinding(schema.eie, new FieldAccessor(ahvg)));
		bindings.Add(schema.ehs.duz(), new FieldBinding(schema.ehs, new FieldAccessor(aibh)));
		bindings.Add(schema.edc.duz(), new FieldBinding(schema.edc, new FieldAccessor(ahra)));
		bindings.Add(schema.eet.duz(), new FieldBinding(schema.eet, new FieldAccessor(aidf)));
		bindings.Add(schema.eks.duz(), new FieldBinding(schema.eks, new FieldAccessor(ahwb)));
		bindings.Add(schema.eeo.duz(), new FieldBinding(schema.eeo, new FieldAccessor(aiai)));
		bindings.Add(schema.efw.duz(), new FieldBinding(schema.efw, new FieldAccessor(aidk)));
		bindings.Add(schema.ect.duz(), new FieldBinding(schema.ect, new FieldAccessor(ahub)));
		bindings.Add(schema.eko.duz(), new FieldBinding(schema.eko, new FieldAccessor(ahwa)));
		bindings.Add(schema.eiu.duz(), new FieldBinding(schema.eiu, new FieldAccessor(ahvb)));
		bindings.Add(schema.ege.duz(), new FieldBinding(schema.ege, new FieldAccessor(ahvu)));
		bindings.Add(schema.eii.duz(), new FieldBinding(schema.eii, new FieldAccessor(ahzi)));
		bindings.Add(schema.egc.duz(), new FieldBinding(schema.egc, new FieldAccessor(aibn)));
		bindings.Add(schema.edn.duz(), new FieldBinding(schema.edn, new FieldAccessor(ahyq)));
		bindings.Add(schema.eeb.duz(), new FieldBinding(schema.eeb, new FieldAccessor(ahvw)));
		bindings.Add(schema.eij.duz(), new FieldBinding(schema.eij, new FieldAccessor(aibt)));
		// The same accessor method could appear on two lines without any error, because only keys
		// are checked for uniqueness. Uniqueness of accessors is not enforced anywhere in this
		// method.
		bindings.Add(schema.ekt.duz(), new FieldBinding(schema.ekt, new FieldAccessor(aido)));
		bindings.Add(schema.egz.duz(), new FieldBinding(schema.egz, new FieldAccessor(ahun)));
		bindings.Add(schema.efa.duz(), new FieldBinding(schema.efa, new FieldAccessor(ahwj)));
		bindings.Add(schema.egq.duz(), new FieldBinding(schema.egq, new FieldAccessor(aiby)));
		bindings.Add(schema.edf.duz(), new FieldBinding(schema.edf, new FieldAccessor(ahwx)));
		bindings.Add(schema.ehm.duz(), new FieldBinding(schema.ehm, new FieldAccessor(ahtc)));
		bindings.Add(schema.efb.duz(), new FieldBinding(schema.efb, new FieldAccessor(aicm)));
		bindings.Add(schema.eku.duz(), new FieldBinding(schema.eku, new FieldAccessor(aicu)));
		bindings.Add(schema.egi.duz(), new FieldBinding(schema.egi, new FieldAccessor(ahsj)));
		bindings.Add(schema.ehq.duz(), new FieldBinding(schema.ehq, new FieldAccessor(ahrk)));
		bindings.Add(schema.eiv.duz(), new FieldBinding(schema.eiv, new FieldAccessor(ahqc)));
		bindings.Add(schema.edp.duz(), new FieldBinding(schema.edp, new FieldAccessor(ahtv)));
		bindings.Add(schema.ekh.duz(), new FieldBinding(schema.ekh, new FieldAccessor(ahvf)));
		bindings.Add(schema.ehg.duz(), new FieldBinding(schema.ehg, new FieldAccessor(ahty)));
		bindings.Add(schema.edb.duz(), new FieldBinding(schema.edb, new FieldAccessor(aict)));
		bindings.Add(schema.ehe.duz(), new FieldBinding(schema.ehe, new FieldAccessor(ahtl)));
		bindings.Add(schema.ekm.duz(), new FieldBinding(schema.ekm, new FieldAccessor(ahvv)));
		bindings.Add(schema.ekx.duz(), new FieldBinding(schema.ekx, new FieldAccessor(ahsx)));
		bindings.Add(schema.ehy.duz(), new FieldBinding(schema.ehy, new FieldAccessor(ahye)));
		bindings.Add(schema.egs.duz(), new FieldBinding(schema.egs, new FieldAccessor(ahrg)));
		// Each member is read from schema twice on its line: once for the key and once for the
		// binding. Both reads use the same schema object passed in, so every binding in the table
		// comes from that one schema instance.
		bindings.Add(schema.ehp.duz(), new FieldBinding(schema.ehp, new FieldAccessor(aicb)));
		bindings.Add(schema.ekg.duz(), new FieldBinding(schema.ekg, new FieldAccessor(aiav)));
		bindings.Add(schema.ede.duz(), new FieldBinding(schema.ede, new FieldAccessor(ahrv)));
		bindings.Add(schema.egv.duz(), new FieldBinding(schema.egv, new FieldAccessor(aicl)));
		bindings.Add(schema.efv.duz(), new FieldBinding(schema.efv, new FieldAccessor(ahso)));
		bindings.Add(schema.eio.duz(), new FieldBinding(schema.eio, new FieldAccessor(aidg)));
		bindings.Add(schema.ejs.duz(), new FieldBinding(schema.ejs, new FieldAccessor(ahqi)));
		bindings.Add(schema.egp.duz(), new FieldBinding(schema.egp, new FieldAccessor(ahtj)));
		bindings.Add(schema.eig.duz(), new FieldBinding(schema.eig, new FieldAccessor(ahxy)));
		bindings.Add(schema.eih.duz(), new FieldBinding(schema.eih, new FieldAccessor(ahxx)));
		bindings.Add(schema.egy.duz(), new FieldBinding(schema.egy, new FieldAccessor(ahre)));
		bindings.Add(schema.efn.duz(), new FieldBinding(schema.efn, new FieldAccessor(ahug)));
		bindings.Add(schema.efq.duz(), new FieldBinding(schema.efq, new FieldAccessor(aidq)));
		bindings.Add(schema.ejk.duz(), new FieldBinding(schema.ejk, new FieldAccessor(aiaf)));
		bindings.Add(schema.ecv.duz(), new FieldBinding(schema.ecv, new FieldAccessor(ahsh)));
		bindings.Add(schema.ejw.duz(), new FieldBinding(schema.ejw, new FieldAccessor(ahvq)));
		bindings.Add(schema.eed.duz(), new FieldBinding(schema.eed, new FieldAccessor(ahzo)));
		bindings.Add(schema.egk.duz(), new FieldBinding(schema.egk, new FieldAccessor(ahqh)));
		bindings.Add(schema.edi.duz(), new FieldBinding(schema.edi, new FieldAccessor(aics)));
		bindings.Add(schema.ein.duz(), new FieldBinding(schema.ein, new FieldAccessor(ahtx)));
		// If any duz() call or FieldBinding constructor throws partway through, the exception
		// leaves ahql at once. The bindings added so far are discarded with the local dictionary,
		// so a caller never receives a partly filled table.
		bindings.Add(schema.ega.duz(), new FieldBinding(schema.ega, new FieldAccessor(ahta)));
		bindings.Add(schema.efs.duz(), new FieldBinding(schema.efs, new FieldAccessor(aibm)));
		bindings.Add(schema.eeq.duz(), new FieldBinding(schema.eeq, new FieldAccessor(ahzg)));
		bindings.Add(schema.eda.duz(), new FieldBinding(schema.eda, new FieldAccessor(ahqw)));
		bindings.Add(schema.ekv.duz(), new FieldBinding(schema.ekv, new FieldAccessor(aiad)));
		bindings.Add(schema.eep.duz(), new FieldBinding(schema.eep, new FieldAccessor(aiac)));
		bindings.Add(schema.ehu.duz(), new FieldBinding(schema.ehu, new FieldAccessor(ahus)));
		bindings.Add(schema.ekc.duz(), new FieldBinding(schema.ekc, new FieldAccessor(ahqm)));
		bindings.Add(schema.ekr.duz(), new FieldBinding(schema.ekr, new FieldAccessor(ahrp)));
		bindings.Add(schema.edr.duz(), new FieldBinding(schema.edr, new FieldAccessor(ahqf)));
		bindings.Add(schema.egr.duz(), new FieldBinding(schema.egr, new FieldAccessor(ahuy)));
		bindings.Add(schema.eid.duz(), new FieldBinding(schema.eid, new FieldAccessor(aidc)));
		bindings.Add(schema.eef.duz(), new FieldBinding(schema.eef, new FieldAccessor(ahxl)));
		bindings.Add(schema.eft.duz(), new FieldBinding(schema.eft, new FieldAccessor(ahtt)));
		bindings.Add(schema.eea.duz(), new FieldBinding(schema.eea, new FieldAccessor(ahyr)));
		bindings.Add(schema.ekf.duz(), new FieldBinding(schema.ekf, new FieldAccessor(ahwy)));
		bindings.Add(schema.efi.duz(), new FieldBinding(schema.efi, new FieldAccessor(ahse)));
		bindings.Add(schema.ekd.duz(), new FieldBinding(schema.ekd, new FieldAccessor(aiah)));
		bindings.Add(schema.eit.duz(), new FieldBinding(schema.eit, new FieldAccessor(ahuu)));
		bindings.Add(schema.ejz.duz(), new FieldBinding(schema.ejz, new FieldAccessor(aicz)));
		// Entries from here to the end follow the same key, member and accessor pattern. Check
		// each new or edited line against all earlier keys, not only its neighbours.
		bindings.Add(schema.edl.duz(), new FieldBinding(schema.edl, new FieldAccessor(ahxr)));
		bindings.Add(schema.egm.duz(), new FieldBinding(schema.egm, new FieldAccessor(ahue)));
		bindings.Add(schema.efg.duz(), new FieldBinding(schema.efg, new FieldAccessor(ahxd)));
		bindings.Add(schema.eek.duz(), new FieldBinding(schema.eek, new FieldAccessor(ahqn)));
		bindings.Add(schema.ejp.duz(), new FieldBinding(schema.ejp, new FieldAccessor(ahrt)));
		bindings.Add(schema.egf.duz(), new FieldBinding(schema.egf, new FieldAccessor(ahqx)));
		bindings.Add(schema.ekp.duz(), new FieldBinding(schema.ekp, new FieldAccessor(ahrj)));
		bindings.Add(schema.ehh.duz(), new FieldBinding(schema.ehh, new FieldAccessor(ahzq)));
		bindings.Add(schema.eds.duz(), new FieldBinding(schema.eds, new FieldAccessor(ahzr)));
		bindings.Add(schema.ejo.duz(), new FieldBinding(schema.ejo, new FieldAccessor(aidh)));
		bindings.Add(schema.efl.duz(), new FieldBinding(schema.efl, new FieldAccessor(ahxc)));
		bindings.Add(schema.eha.duz(), new FieldBinding(schema.eha, new FieldAccessor(ahsw)));
		bindings.Add(schema.efr.duz(), new FieldBinding(schema.efr, new FieldAccessor(ahyp)));
		bindings.Add(schema.edy.duz(), new FieldBinding(schema.edy, new FieldAccessor(ahva)));
		// This is the 205th and last Add. The table's Count is 205 only if every duz() value above
		// was distinct, since any repeat would have thrown before this point.
		bindings.Add(schema.edg.duz(), new FieldBinding(schema.edg, new FieldAccessor(ahqt)));
		// Returns the dictionary that was just built. Each call to ahql produces a separate
		// instance, so entries a caller adds or removes affect only the table it was given.
		return bindings;
	}
}
