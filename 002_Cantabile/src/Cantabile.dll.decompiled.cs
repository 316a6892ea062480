/*
 * Builds the lookup table that maps each message code's integer value to a dispatch entry pairing
 * that code with the handler method bound to it. CreateDispatchTable reads a long fixed list of
 * MessageCode members from a MessageCatalog and calls ejn() on each to get the integer key. For
 * each key it stores a DispatchEntry made from the same code and a CommandHandler delegate. The
 * table is created fresh on each call and handed to the caller, so calls share no state. Every key
 * must be distinct, because Dictionary.Add throws on a repeated key and the whole build then
 * fails.
 */
using System.Collections.Generic;

internal sealed partial class MessageDispatcher
{
	/// <summary>
	/// Takes the catalog whose MessageCode members supply both the keys and the codes placed in the
	/// entries, and returns a new Dictionary filled with 205 entries: 30 added through the local
	/// variable in the first block and 175 added inline after it. A null catalog fails at the first
	/// member access, before any entry is added. The method is static, so every handler named here
	/// is a static method and no dispatcher instance is captured by the delegates.
	/// </summary>
	private static Dictionary<int, DispatchEntry> CreateDispatchTable(MessageCatalog catalog)
	{
		// Capacity 256 exceeds the 205 entries added below, so the dictionary does not resize
		// while it is filled. Up to 51 more lines keep that true, and going past 256 only costs a
		// resize, not correctness.
		Dictionary<int, DispatchEntry> table = new Dictionary<int, DispatchEntry>(256);
		// In this first block the code is read into a local and its ejn() result becomes the key,
		// while the same catalog member is read again for the entry. On each pair of lines the key
		// and the entry's code must therefore come from the same member, or a lookup by one code's
		// number would return another code's entry.
		MessageCode code = catalog.ddd;
		// Dictionary.Add throws ArgumentException when the key is already present, so the ejn()
		// values of all listed members must differ. For example, if two members both returned 17,
		// the second Add would throw and the method would return no table at all.
		table.Add(code.ejn(), new DispatchEntry(catalog.ddd, new CommandHandler(ahjd)));
		code = catalog.deo;
		// Each CommandHandler wraps one method group and the wiring is purely positional. Swapping
		// two handler names on different lines silently routes each code to the other's handler
		// with no compile-time or runtime error, as long as both signatures match CommandHandler.
		table.Add(code.ejn(), new DispatchEntry(catalog.deo, new CommandHandler(ahqi)));
		code = catalog.dix;
		table.Add(code.ejn(), new DispatchEntry(catalog.dix, new CommandHandler(ahlu)));
		code = catalog.dcp;
		table.Add(code.ejn(), new DispatchEntry(catalog.dcp, new CommandHandler(ahul)));
		code = catalog.ddg;
		table.Add(code.ejn(), new DispatchEntry(catalog.ddg, new CommandHandler(ahsh)));
		code = catalog.djd;
		// For lookups the order of these Add calls does not matter; order only decides which Add
		// throws first when two keys collide.
		table.Add(code.ejn(), new DispatchEntry(catalog.djd, new CommandHandler(ahvx)));
		code = catalog.dev;
		table.Add(code.ejn(), new DispatchEntry(catalog.dev, new CommandHandler(ahrc)));
		code = catalog.dkr;
		table.Add(code.ejn(), new DispatchEntry(catalog.dkr, new CommandHandler(ahll)));
		code = catalog.dfl;
		table.Add(code.ejn(), new DispatchEntry(catalog.dfl, new CommandHandler(ahou)));
		code = catalog.dfr;
		table.Add(code.ejn(), new DispatchEntry(catalog.dfr, new CommandHandler(ahpl)));
		code = catalog.dcx;
		table.Add(code.ejn(), new DispatchEntry(catalog.dcx, new CommandHandler(ahum)));
		code = catalog.dhs;
		table.Add(code.ejn(), new DispatchEntry(catalog.dhs, new CommandHandler(ahji)));
		code = catalog.dkv;
		table.Add(code.ejn(), new DispatchEntry(catalog.dkv, new CommandHandler(ahql)));
		code = catalog.dia;
		table.Add(code.ejn(), new DispatchEntry(catalog.dia, new CommandHandler(ahvy)));
		code = catalog.die;
		table.Add(code.ejn(), new DispatchEntry(catalog.die, new CommandHandler(ahqg)));
		code = catalog.dgs;
		// A code left out of this list gets no entry, so a lookup by its ejn() value finds nothing
		// in the returned table.
		table.Add(code.ejn(), new DispatchEntry(catalog.dgs, new CommandHandler(ahmr)));
		code = catalog.dja;
		table.Add(code.ejn(), new DispatchEntry(catalog.dja, new CommandHandler(ahlo)));
		code = catalog.ddv;
		table.Add(code.ejn(), new DispatchEntry(catalog.ddv, new CommandHandler(ahpc)));
		code = catalog.djo;
		table.Add(code.ejn(), new DispatchEntry(catalog.djo, new CommandHandler(ahnm)));
		code = catalog.dfp;
		table.Add(code.ejn(), new DispatchEntry(catalog.dfp, new CommandHandler(ahmt)));
		code = catalog.dcs;
		table.Add(code.ejn(), new DispatchEntry(catalog.dcs, new CommandHandler(ahlq)));
		code = catalog.djh;
		table.Add(code.ejn(), new DispatchEntry(catalog.djh, new CommandHandler(ahtq)));
		code = catalog.dhh;
		table.Add(code.ejn(), new DispatchEntry(catalog.dhh, new CommandHandler(ahrp)));
		code = catalog.dkp;
		table.Add(code.ejn(), new DispatchEntry(catalog.dkp, new CommandHandler(ahjl)));
		code = catalog.diy;
		table.Add(code.ejn(), new DispatchEntry(catalog.diy, new CommandHandler(ahmk)));
		code = catalog.dgv;
		table.Add(code.ejn(), new DispatchEntry(catalog.dgv, new CommandHandler(ahpm)));
		code = catalog.dfi;
		table.Add(code.ejn(), new DispatchEntry(catalog.dfi, new CommandHandler(ahnc)));
		code = catalog.dhe;
		table.Add(code.ejn(), new DispatchEntry(catalog.dhe, new CommandHandler(ahvh)));
		code = catalog.djb;
		table.Add(code.ejn(), new DispatchEntry(catalog.djb, new CommandHandler(ahnd)));
		code = catalog.dfo;
		// Last pair using the reused local; it has the same effect as the inline form that
		// follows.
		table.Add(code.ejn(), new DispatchEntry(catalog.dfo, new CommandHandler(ahvu)));
		// From here each line reads the catalog member twice inline, once for ejn() and once for
		// the entry. This gives the same result as the local-variable form as long as the member
		// yields the same code on both reads.
		table.Add(catalog.din.ejn(), new DispatchEntry(catalog.din, new CommandHandler(ahua)));
		table.Add(catalog.dkf.ejn(), new DispatchEntry(catalog.dkf, new CommandHandler(ahph)));
		table.Add(catalog.dkl.ejn(), new DispatchEntry(catalog.dkl, new CommandHandler(ahuv)));
		table.Add(catalog.dgt.ejn(), new DispatchEntry(catalog.dgt, new CommandHandler(ahpb)));
		table.Add(catalog.diq.ejn(), new DispatchEntry(catalog.diq, new CommandHandler(ahsw)));
		table.Add(catalog.dim.ejn(), new DispatchEntry(catalog.dim, new CommandHandler(ahwc)));
		table.Add(catalog.dhx.ejn(), new DispatchEntry(catalog.dhx, new CommandHandler(ahpt)));
		table.Add(catalog.dhj.ejn(), new DispatchEntry(catalog.dhj, new CommandHandler(ahuw)));
		table.Add(catalog.dex.ejn(), new DispatchEntry(catalog.dex, new CommandHandler(ahka)));
		table.Add(catalog.djn.ejn(), new DispatchEntry(catalog.djn, new CommandHandler(ahml)));
		table.Add(catalog.dfv.ejn(), new DispatchEntry(catalog.dfv, new CommandHandler(ahpu)));
		table.Add(catalog.dfk.ejn(), new DispatchEntry(catalog.dfk, new CommandHandler(ahkw)));
		table.Add(catalog.dfh.ejn(), new DispatchEntry(catalog.dfh, new CommandHandler(ahtb)));
		table.Add(catalog.den.ejn(), new DispatchEntry(catalog.den, new CommandHandler(ahqx)));
		table.Add(catalog.dhr.ejn(), new DispatchEntry(catalog.dhr, new CommandHandler(ahsl)));
		table.Add(catalog.dew.ejn(), new DispatchEntry(catalog.dew, new CommandHandler(ahkz)));
		table.Add(catalog.dhb.ejn(), new DispatchEntry(catalog.dhb, new CommandHandler(ahmz)));
		table.Add(catalog.dgw.ejn(), new DispatchEntry(catalog.dgw, new CommandHandler(ahog)));
		table.Add(catalog.dfy.ejn(), new DispatchEntry(catalog.dfy, new CommandHandler(ahnu)));
		table.Add(catalog.dhd.ejn(), new DispatchEntry(catalog.dhd, new CommandHandler(ahma)));
		table.Add(catalog.dct.ejn(), new DispatchEntry(catalog.dct, new CommandHandler(ahto)));
		table.Add(catalog.dfa.ejn(), new DispatchEntry(catalog.dfa, new CommandHandler(ahnq)));
		table.Add(catalog.dkb.ejn(), new DispatchEntry(catalog.dkb, new CommandHandler(ahsf)));
		table.Add(catalog.dik.ejn(), new DispatchEntry(catalog.dik, new CommandHandler(ahsq)));
		table.Add(catalog.dhf.ejn(), new DispatchEntry(catalog.dhf, new CommandHandler(ahjg)));
		table.Add(catalog.dkj.ejn(), new DispatchEntry(catalog.dkj, new CommandHandler(ahqj)));
		table.Add(catalog.dcq.ejn(), new DispatchEntry(catalog.dcq, new CommandHandler(ahtf)));
		table.Add(catalog.dcv.ejn(), new DispatchEntry(catalog.dcv, new CommandHandler(ahtr)));
		table.Add(catalog.did.ejn(), new DispatchEntry(catalog.did, new CommandHandler(ahix)));
		table.Add(catalog.ddh.ejn(), new DispatchEntry(catalog.ddh, new CommandHandler(ahmq)));
		table.Add(catalog.des.ejn(), new DispatchEntry(catalog.des, new CommandHandler(ahmw)));
		// Nothing here prevents the same handler from being bound to two codes; only the keys are
		// checked for uniqueness.
		table.Add(catalog.dib.ejn(), new DispatchEntry(catalog.dib, new CommandHandler(ahnj)));
		table.Add(catalog.djq.ejn(), new DispatchEntry(catalog.djq, new CommandHandler(ahqa)));
		table.Add(catalog.dkd.ejn(), new DispatchEntry(catalog.dkd, new CommandHandler(ahnf)));
		table.Add(catalog.del.ejn(), new DispatchEntry(catalog.del, new CommandHandler(ahvt)));
		table.Add(catalog.ded.ejn(), new DispatchEntry(catalog.ded, new CommandHandler(ahlw)));
		table.Add(catalog.dge.ejn(), new DispatchEntry(catalog.dge, new CommandHandler(ahmp)));
		table.Add(catalog.dhw.ejn(), new DispatchEntry(catalog.dhw, new CommandHandler(ahnh)));
		table.Add(catalog.dif.ejn(), new DispatchEntry(catalog.dif, new CommandHandler(ahve)));
		table.Add(catalog.dfz.ejn(), new DispatchEntry(catalog.dfz, new CommandHandler(ahmh)));
		table.Add(catalog.dka.ejn(), new DispatchEntry(catalog.dka, new CommandHandler(ahjm)));
		table.Add(catalog.dhp.ejn(), new DispatchEntry(catalog.dhp, new CommandHandler(ahko)));
		table.Add(catalog.dgx.ejn(), new DispatchEntry(catalog.dgx, new CommandHandler(ahun)));
		table.Add(catalog.ddw.ejn(), new DispatchEntry(catalog.ddw, new CommandHandler(ahqd)));
		table.Add(catalog.djs.ejn(), new DispatchEntry(catalog.djs, new CommandHandler(ahjn)));
		table.Add(catalog.dii.ejn(), new DispatchEntry(catalog.dii, new CommandHandler(ahlm)));
		table.Add(catalog.dhm.ejn(), new DispatchEntry(catalog.dhm, new CommandHandler(ahsr)));
		table.Add(catalog.def.ejn(), new DispatchEntry(catalog.def, new CommandHandler(ahtx)));
		table.Add(catalog.djf.ejn(), new DispatchEntry(catalog.djf, new CommandHandler(ahnl)));
		table.Add(catalog.dhc.ejn(), new DispatchEntry(catalog.dhc, new CommandHandler(ahvi)));
		table.Add(catalog.dgh.ejn(), new DispatchEntry(catalog.dgh, new CommandHandler(ahwa)));
		table.Add(catalog.ddf.ejn(), new DispatchEntry(catalog.ddf, new CommandHandler(ahvq)));
		table.Add(catalog.ddb.ejn(), new DispatchEntry(catalog.ddb, new CommandHandler(ahqe)));
		table.Add(catalog.dgi.ejn(), new DispatchEntry(catalog.dgi, new CommandHandler(ahur)));
		table.Add(catalog.dhi.ejn(), new DispatchEntry(catalog.dhi, new CommandHandler(ahsx)));
		table.Add(catalog.djp.ejn(), new DispatchEntry(catalog.djp, new CommandHandler(ahvs)));
		table.Add(catalog.ddo.ejn(), new DispatchEntry(catalog.ddo, new CommandHandler(ahqp)));
		table.Add(catalog.dfs.ejn(), new DispatchEntry(catalog.dfs, new CommandHandler(ahmn)));
		table.Add(catalog.ddn.ejn(), new DispatchEntry(catalog.ddn, new CommandHandler(ahjs)));
		table.Add(catalog.dhn.ejn(), new DispatchEntry(catalog.dhn, new CommandHandler(ahiz)));
		table.Add(catalog.det.ejn(), new DispatchEntry(catalog.det, new CommandHandler(ahte)));
		// The int key is compared by value with the default comparer, so two distinct MessageCode
		// objects whose ejn() results are equal still collide on Add.
		table.Add(catalog.dis.ejn(), new DispatchEntry(catalog.dis, new CommandHandler(ahnp)));
		table.Add(catalog.dgm.ejn(), new DispatchEntry(catalog.dgm, new CommandHandler(ahnt)));
		table.Add(catalog.dkm.ejn(), new DispatchEntry(catalog.dkm, new CommandHandler(ahkb)));
		table.Add(catalog.dez.ejn(), new DispatchEntry(catalog.dez, new CommandHandler(ahli)));
		table.Add(catalog.dku.ejn(), new DispatchEntry(catalog.dku, new CommandHandler(ahkl)));
		table.Add(catalog.der.ejn(), new DispatchEntry(catalog.der, new CommandHandler(ahmb)));
		table.Add(catalog.ddr.ejn(), new DispatchEntry(catalog.ddr, new CommandHandler(ahud)));
		table.Add(catalog.dgn.ejn(), new DispatchEntry(catalog.dgn, new CommandHandler(ahkk)));
		table.Add(catalog.dcw.ejn(), new DispatchEntry(catalog.dcw, new CommandHandler(ahqy)));
		table.Add(catalog.dfu.ejn(), new DispatchEntry(catalog.dfu, new CommandHandler(ahlz)));
		table.Add(catalog.ddk.ejn(), new DispatchEntry(catalog.ddk, new CommandHandler(ahrk)));
		table.Add(catalog.djj.ejn(), new DispatchEntry(catalog.djj, new CommandHandler(ahlc)));
		table.Add(catalog.dhk.ejn(), new DispatchEntry(catalog.dhk, new CommandHandler(ahwk)));
		table.Add(catalog.dcu.ejn(), new DispatchEntry(catalog.dcu, new CommandHandler(ahsv)));
		table.Add(catalog.dgr.ejn(), new DispatchEntry(catalog.dgr, new CommandHandler(ahqo)));
		table.Add(catalog.dju.ejn(), new DispatchEntry(catalog.dju, new CommandHandler(ahpx)));
		table.Add(catalog.dfd.ejn(), new DispatchEntry(catalog.dfd, new CommandHandler(ahqb)));
		table.Add(catalog.dha.ejn(), new DispatchEntry(catalog.dha, new CommandHandler(ahpp)));
		table.Add(catalog.djy.ejn(), new DispatchEntry(catalog.djy, new CommandHandler(ahuj)));
		table.Add(catalog.dfq.ejn(), new DispatchEntry(catalog.dfq, new CommandHandler(ahss)));
		table.Add(catalog.ddp.ejn(), new DispatchEntry(catalog.ddp, new CommandHandler(ahoc)));
		table.Add(catalog.dfc.ejn(), new DispatchEntry(catalog.dfc, new CommandHandler(ahlv)));
		table.Add(catalog.dfb.ejn(), new DispatchEntry(catalog.dfb, new CommandHandler(ahri)));
		table.Add(catalog.dgz.ejn(), new DispatchEntry(catalog.dgz, new CommandHandler(ahox)));
		table.Add(catalog.dfe.ejn(), new DispatchEntry(catalog.dfe, new CommandHandler(ahwd)));
		table.Add(catalog.dko.ejn(), new DispatchEntry(catalog.dko, new CommandHandler(ahjt)));
		table.Add(catalog.ddc.ejn(), new DispatchEntry(catalog.ddc, new CommandHandler(ahlx)));
		table.Add(catalog.dkk.ejn(), new DispatchEntry(catalog.dkk, new CommandHandler(ahne)));
		table.Add(catalog.deb.ejn(), new DispatchEntry(catalog.deb, new CommandHandler(ahst)));
		table.Add(catalog.djw.ejn(), new DispatchEntry(catalog.djw, new CommandHandler(ahrj)));
		table.Add(catalog.dgd.ejn(), new DispatchEntry(catalog.dgd, new CommandHandler(ahqk)));
		table.Add(catalog.dkh.ejn(), new DispatchEntry(catalog.dkh, new CommandHandler(ahpg)));
		table.Add(catalog.dip.ejn(), new DispatchEntry(catalog.dip, new CommandHandler(ahoj)));
		table.Add(catalog.djk.ejn(), new DispatchEntry(catalog.djk, new CommandHandler(ahmy)));
		table.Add(catalog.dgp.ejn(), new DispatchEntry(catalog.dgp, new CommandHandler(ahtm)));
		table.Add(catalog.dde.ejn(), new DispatchEntry(catalog.dde, new CommandHandler(ahme)));
		table.Add(catalog.dfm.ejn(), new DispatchEntry(catalog.dfm, new CommandHandler(ahjf)));
		table.Add(catalog.ddz.ejn(), new DispatchEntry(catalog.ddz, new CommandHandler(ahwe)));
		table.Add(catalog.dhl.ejn(), new DispatchEntry(catalog.dhl, new CommandHandler(ahpo)));
		table.Add(catalog.djl.ejn(), new DispatchEntry(catalog.djl, new CommandHandler(ahmi)));
		table.Add(catalog.dea.ejn(), new DispatchEntry(catalog.dea, new CommandHandler(ahvp)));
		table.Add(catalog.dkq.ejn(), new DispatchEntry(catalog.dkq, new CommandHandler(ahoz)));
		table.Add(catalog.dih.ejn(), new DispatchEntry(catalog.dih, new CommandHandler(ahlj)));
		table.Add(catalog.div.ejn(), new DispatchEntry(catalog.div, new CommandHandler(ahlg)));
		table.Add(catalog.dfg.ejn(), new DispatchEntry(catalog.dfg, new CommandHandler(ahjo)));
		table.Add(catalog.ddu.ejn(), new DispatchEntry(catalog.ddu, new CommandHandler(ahux)));
		table.Add(catalog.ddt.ejn(), new DispatchEntry(catalog.ddt, new CommandHandler(ahpq)));
		table.Add(catalog.dhq.ejn(), new DispatchEntry(catalog.dhq, new CommandHandler(ahqn)));
		table.Add(catalog.djt.ejn(), new DispatchEntry(catalog.djt, new CommandHandler(ahol)));
		table.Add(catalog.djv.ejn(), new DispatchEntry(catalog.djv, new CommandHandler(ahwh)));
		table.Add(catalog.dcz.ejn(), new DispatchEntry(catalog.dcz, new CommandHandler(ahro)));
		table.Add(catalog.dft.ejn(), new DispatchEntry(catalog.dft, new CommandHandler(ahjz)));
		table.Add(catalog.djg.ejn(), new DispatchEntry(catalog.djg, new CommandHandler(ahuu)));
		table.Add(catalog.dgl.ejn(), new DispatchEntry(catalog.dgl, new CommandHandler(ahus)));
		table.Add(catalog.dey.ejn(), new DispatchEntry(catalog.dey, new CommandHandler(ahqt)));
		table.Add(catalog.deq.ejn(), new DispatchEntry(catalog.deq, new CommandHandler(ahsc)));
		table.Add(catalog.ddy.ejn(), new DispatchEntry(catalog.ddy, new CommandHandler(ahvc)));
		table.Add(catalog.dgc.ejn(), new DispatchEntry(catalog.dgc, new CommandHandler(ahwj)));
		table.Add(catalog.dei.ejn(), new DispatchEntry(catalog.dei, new CommandHandler(ahpy)));
		table.Add(catalog.dff.ejn(), new DispatchEntry(catalog.dff, new CommandHandler(ahqs)));
		table.Add(catalog.dgf.ejn(), new DispatchEntry(catalog.dgf, new CommandHandler(ahsz)));
		table.Add(catalog.dec.ejn(), new DispatchEntry(catalog.dec, new CommandHandler(ahuo)));
		table.Add(catalog.dfn.ejn(), new DispatchEntry(catalog.dfn, new CommandHandler(ahwr)));
		table.Add(catalog.djr.ejn(), new DispatchEntry(catalog.djr, new CommandHandler(ahtz)));
		table.Add(catalog.dee.ejn(), new DispatchEntry(catalog.dee, new CommandHandler(ahod)));
		table.Add(catalog.dkt.ejn(), new DispatchEntry(catalog.dkt, new CommandHandler(ahlb)));
		table.Add(catalog.ddq.ejn(), new DispatchEntry(catalog.ddq, new CommandHandler(ahwp)));
		table.Add(catalog.ddm.ejn(), new DispatchEntry(catalog.ddm, new CommandHandler(ahtp)));
		table.Add(catalog.dks.ejn(), new DispatchEntry(catalog.dks, new CommandHandler(ahof)));
		table.Add(catalog.diw.ejn(), new DispatchEntry(catalog.diw, new CommandHandler(ahmm)));
		// Each line creates its own delegate instance, so two codes mapped to one handler hold
		// separate delegate objects that still compare equal under Delegate equality.
		table.Add(catalog.dhv.ejn(), new DispatchEntry(catalog.dhv, new CommandHandler(ahqr)));
		table.Add(catalog.dkg.ejn(), new DispatchEntry(catalog.dkg, new CommandHandler(ahor)));
		table.Add(catalog.dek.ejn(), new DispatchEntry(catalog.dek, new CommandHandler(ahsu)));
		table.Add(catalog.dht.ejn(), new DispatchEntry(catalog.dht, new CommandHandler(ahru)));
		table.Add(catalog.dho.ejn(), new DispatchEntry(catalog.dho, new CommandHandler(ahrq)));
		table.Add(catalog.dkc.ejn(), new DispatchEntry(catalog.dkc, new CommandHandler(ahkg)));
		table.Add(catalog.dgg.ejn(), new DispatchEntry(catalog.dgg, new CommandHandler(ahsg)));
		table.Add(catalog.ddl.ejn(), new DispatchEntry(catalog.ddl, new CommandHandler(ahuc)));
		table.Add(catalog.dgq.ejn(), new DispatchEntry(catalog.dgq, new CommandHandler(ahpe)));
		table.Add(catalog.dkw.ejn(), new DispatchEntry(catalog.dkw, new CommandHandler(ahok)));
		table.Add(catalog.dic.ejn(), new DispatchEntry(catalog.dic, new CommandHandler(ahks)));
		table.Add(catalog.djm.ejn(), new DispatchEntry(catalog.djm, new CommandHandler(ahkq)));
		table.Add(catalog.dje.ejn(), new DispatchEntry(catalog.dje, new CommandHandler(ahwo)));
		table.Add(catalog.dit.ejn(), new DispatchEntry(catalog.dit, new CommandHandler(ahvl)));
		table.Add(catalog.dgu.ejn(), new DispatchEntry(catalog.dgu, new CommandHandler(ahjr)));
		table.Add(catalog.dgb.ejn(), new DispatchEntry(catalog.dgb, new CommandHandler(ahmu)));
		table.Add(catalog.dhg.ejn(), new DispatchEntry(catalog.dhg, new CommandHandler(ahvn)));
		table.Add(catalog.dcr.ejn(), new DispatchEntry(catalog.dcr, new CommandHandler(ahlp)));
		table.Add(catalog.dep.ejn(), new DispatchEntry(catalog.dep, new CommandHandler(ahkm)));
		table.Add(catalog.dcy.ejn(), new DispatchEntry(catalog.dcy, new CommandHandler(ahoh)));
		table.Add(catalog.deg.ejn(), new DispatchEntry(catalog.deg, new CommandHandler(ahni)));
		table.Add(catalog.djx.ejn(), new DispatchEntry(catalog.djx, new CommandHandler(ahrg)));
		table.Add(catalog.dkn.ejn(), new DispatchEntry(catalog.dkn, new CommandHandler(ahso)));
		table.Add(catalog.dil.ejn(), new DispatchEntry(catalog.dil, new CommandHandler(ahkp)));
		table.Add(catalog.dhz.ejn(), new DispatchEntry(catalog.dhz, new CommandHandler(ahkx)));
		table.Add(catalog.dki.ejn(), new DispatchEntry(catalog.dki, new CommandHandler(ahtk)));
		table.Add(catalog.dji.ejn(), new DispatchEntry(catalog.dji, new CommandHandler(ahrz)));
		table.Add(catalog.deu.ejn(), new DispatchEntry(catalog.deu, new CommandHandler(ahtt)));
		table.Add(catalog.dig.ejn(), new DispatchEntry(catalog.dig, new CommandHandler(ahup)));
		table.Add(catalog.dgo.ejn(), new DispatchEntry(catalog.dgo, new CommandHandler(ahva)));
		table.Add(catalog.ddj.ejn(), new DispatchEntry(catalog.ddj, new CommandHandler(ahjv)));
		table.Add(catalog.djc.ejn(), new DispatchEntry(catalog.djc, new CommandHandler(ahlt)));
		table.Add(catalog.dgj.ejn(), new DispatchEntry(catalog.dgj, new CommandHandler(ahwl)));
		table.Add(catalog.dfx.ejn(), new DispatchEntry(catalog.dfx, new CommandHandler(ahnk)));
		table.Add(catalog.ddi.ejn(), new DispatchEntry(catalog.ddi, new CommandHandler(ahju)));
		table.Add(catalog.dgk.ejn(), new DispatchEntry(catalog.dgk, new CommandHandler(ahub)));
		table.Add(catalog.dds.ejn(), new DispatchEntry(catalog.dds, new CommandHandler(ahqz)));
		table.Add(catalog.dfw.ejn(), new DispatchEntry(catalog.dfw, new CommandHandler(ahuq)));
		table.Add(catalog.diu.ejn(), new DispatchEntry(catalog.diu, new CommandHandler(ahkc)));
		table.Add(catalog.djz.ejn(), new DispatchEntry(catalog.djz, new CommandHandler(ahjw)));
		table.Add(catalog.dga.ejn(), new DispatchEntry(catalog.dga, new CommandHandler(ahtd)));
		table.Add(catalog.deh.ejn(), new DispatchEntry(catalog.deh, new CommandHandler(ahrb)));
		table.Add(catalog.dfj.ejn(), new DispatchEntry(catalog.dfj, new CommandHandler(ahpj)));
		// No Add call is wrapped in exception handling, so an ejn() collision anywhere in the
		// list, including among lines appended after this one, aborts the whole build.
		table.Add(catalog.dij.ejn(), new DispatchEntry(catalog.dij, new CommandHandler(ahnw)));
		// Returns the table itself without copying or wrapping it, so the caller receives a
		// mutable Dictionary that only it holds. Later changes to the catalog do not alter keys
		// already stored, because each key is an int taken when its Add ran.
		return table;
	}
}
