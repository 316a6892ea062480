/*
 * Builds a lookup table that maps integers to command entries. Each entry pairs one field of a
 * CommandSet with a delegate to a handler method of this class. The single method reads 205 fields
 * of the passed set in a fixed sequence. It asks each field for an integer through eda() and
 * stores that integer as the key of a new CommandEntry, which holds the same field and its
 * handler. Every insert uses Dictionary.Add, so a map is returned only when all 205 integers are
 * distinct; a repeated integer throws, and the caller gets no map at all. A new dictionary is
 * created on each call.
 */
using System.Collections.Generic;

internal sealed partial class dje_q88YLGQRNS2UK6XZ5E9B9YUQUQQN88VQJ4SKYLEFAVW3QLDL2SJBA_ejd
{
	/// <summary>
	/// Because this method is static, every method group passed to a CommandHandler here must be a
	/// static method of this class, and its parameters and return type must match the
	/// CommandHandler delegate, or the file does not compile. The method reads only its argument
	/// and creates everything else it uses, so two calls with the same CommandSet run the same 205
	/// inserts in the same order.
	/// </summary>
	private static Dictionary<int, CommandEntry> BuildCommandMap(CommandSet commands)
	{
		// The capacity of 256 is larger than the 205 entries added below, so the table never has
		// to grow while it is being filled. Adding more than 51 further commands would go past
		// 256; the dictionary then resizes itself, which costs time but does not change the
		// result.
		Dictionary<int, CommandEntry> map = new Dictionary<int, CommandEntry>(256);
		// The commands argument is dereferenced here before anything is added, so a null argument
		// throws NullReferenceException at this point and no partial map is built.
		CommandKey key = commands.doo;
		// The field is read twice: once through the local to get the integer key, and once
		// directly for the entry. No code runs between the two reads, so the key and the entry
		// come from the same field. If eda() throws for any field, the exception leaves the method
		// and the dictionary built so far is discarded.
		map.Add(key.eda(), new CommandEntry(commands.doo, new CommandHandler(ajeq)));
		// The local is reused for each of the first 30 entries. It only holds the field long
		// enough to call eda() on it and carries nothing from one entry to the next.
		key = commands.dnf;
		map.Add(key.eda(), new CommandEntry(commands.dnf, new CommandHandler(ajgh)));
		key = commands.dtg;
		map.Add(key.eda(), new CommandEntry(commands.dtg, new CommandHandler(ajhb)));
		key = commands.dpr;
		map.Add(key.eda(), new CommandEntry(commands.dpr, new CommandHandler(ajku)));
		key = commands.dsz;
		map.Add(key.eda(), new CommandEntry(commands.dsz, new CommandHandler(ajbm)));
		key = commands.dmv;
		map.Add(key.eda(), new CommandEntry(commands.dmv, new CommandHandler(ajfv)));
		key = commands.dmj;
		map.Add(key.eda(), new CommandEntry(commands.dmj, new CommandHandler(ajhd)));
		key = commands.dsl;
		map.Add(key.eda(), new CommandEntry(commands.dsl, new CommandHandler(ajag)));
		key = commands.dpd;
		map.Add(key.eda(), new CommandEntry(commands.dpd, new CommandHandler(ajco)));
		key = commands.dqf;
		map.Add(key.eda(), new CommandEntry(commands.dqf, new CommandHandler(ajkh)));
		key = commands.dnu;
		map.Add(key.eda(), new CommandEntry(commands.dnu, new CommandHandler(ajdl)));
		key = commands.dmm;
		map.Add(key.eda(), new CommandEntry(commands.dmm, new CommandHandler(ajkl)));
		key = commands.dqt;
		map.Add(key.eda(), new CommandEntry(commands.dqt, new CommandHandler(ajlk)));
		key = commands.dpk;
		map.Add(key.eda(), new CommandEntry(commands.dpk, new CommandHandler(ajfa)));
		key = commands.dre;
		map.Add(key.eda(), new CommandEntry(commands.dre, new CommandHandler(aiyu)));
		key = commands.dsc;
		map.Add(key.eda(), new CommandEntry(commands.dsc, new CommandHandler(ajdw)));
		key = commands.dto;
		map.Add(key.eda(), new CommandEntry(commands.dto, new CommandHandler(ajbs)));
		key = commands.drx;
		map.Add(key.eda(), new CommandEntry(commands.drx, new CommandHandler(ajeg)));
		key = commands.dmk;
		map.Add(key.eda(), new CommandEntry(commands.dmk, new CommandHandler(ajcm)));
		key = commands.dqe;
		map.Add(key.eda(), new CommandEntry(commands.dqe, new CommandHandler(ajaw)));
		key = commands.doy;
		map.Add(key.eda(), new CommandEntry(commands.doy, new CommandHandler(ajdg)));
		key = commands.dtd;
		map.Add(key.eda(), new CommandEntry(commands.dtd, new CommandHandler(ajkc)));
		key = commands.dsb;
		map.Add(key.eda(), new CommandEntry(commands.dsb, new CommandHandler(ajfp)));
		key = commands.dmp;
		map.Add(key.eda(), new CommandEntry(commands.dmp, new CommandHandler(ajhq)));
		key = commands.dpi;
		map.Add(key.eda(), new CommandEntry(commands.dpi, new CommandHandler(ajjt)));
		key = commands.drt;
		map.Add(key.eda(), new CommandEntry(commands.drt, new CommandHandler(ajgs)));
		key = commands.dpl;
		map.Add(key.eda(), new CommandEntry(commands.dpl, new CommandHandler(ajea)));
		key = commands.dox;
		map.Add(key.eda(), new CommandEntry(commands.dox, new CommandHandler(ajaj)));
		key = commands.dsq;
		map.Add(key.eda(), new CommandEntry(commands.dsq, new CommandHandler(aizr)));
		key = commands.dmf;
		// This is the last of the 30 entries that go through the local key variable. The entries
		// that follow call eda() on the field directly, and each add still computes its key and
		// creates its entry in the same way.
		map.Add(key.eda(), new CommandEntry(commands.dmf, new CommandHandler(ajkn)));
		// From here on, each line is one whole entry. The field name appears twice on each line,
		// once for the key and once inside the CommandEntry. When editing a line, both occurrences
		// must name the same field, or the key would be looked up under one command and would
		// carry another.
		map.Add(commands.dtj.eda(), new CommandEntry(commands.dtj, new CommandHandler(ajcf)));
		map.Add(commands.dqc.eda(), new CommandEntry(commands.dqc, new CommandHandler(ajfr)));
		map.Add(commands.dpw.eda(), new CommandEntry(commands.dpw, new CommandHandler(aizm)));
		map.Add(commands.dny.eda(), new CommandEntry(commands.dny, new CommandHandler(ajfi)));
		map.Add(commands.dmh.eda(), new CommandEntry(commands.dmh, new CommandHandler(ajgi)));
		map.Add(commands.dpu.eda(), new CommandEntry(commands.dpu, new CommandHandler(ajbt)));
		map.Add(commands.dof.eda(), new CommandEntry(commands.dof, new CommandHandler(aiyy)));
		map.Add(commands.dsj.eda(), new CommandEntry(commands.dsj, new CommandHandler(ajgn)));
		map.Add(commands.doe.eda(), new CommandEntry(commands.doe, new CommandHandler(ajfw)));
		map.Add(commands.dnx.eda(), new CommandEntry(commands.dnx, new CommandHandler(ajev)));
		map.Add(commands.dso.eda(), new CommandEntry(commands.dso, new CommandHandler(aiyf)));
		map.Add(commands.doi.eda(), new CommandEntry(commands.doi, new CommandHandler(aixy)));
		map.Add(commands.doz.eda(), new CommandEntry(commands.doz, new CommandHandler(ajgz)));
		map.Add(commands.dmx.eda(), new CommandEntry(commands.dmx, new CommandHandler(aizg)));
		map.Add(commands.doc.eda(), new CommandEntry(commands.doc, new CommandHandler(ajje)));
		map.Add(commands.dmt.eda(), new CommandEntry(commands.dmt, new CommandHandler(ajac)));
		map.Add(commands.dpj.eda(), new CommandEntry(commands.dpj, new CommandHandler(ajkg)));
		map.Add(commands.dpf.eda(), new CommandEntry(commands.dpf, new CommandHandler(ajad)));
		map.Add(commands.dov.eda(), new CommandEntry(commands.dov, new CommandHandler(ajhc)));
		map.Add(commands.dtr.eda(), new CommandEntry(commands.dtr, new CommandHandler(ajda)));
		map.Add(commands.dmc.eda(), new CommandEntry(commands.dmc, new CommandHandler(aize)));
		map.Add(commands.dqm.eda(), new CommandEntry(commands.dqm, new CommandHandler(ajkf)));
		map.Add(commands.dtb.eda(), new CommandEntry(commands.dtb, new CommandHandler(ajlg)));
		map.Add(commands.dop.eda(), new CommandEntry(commands.dop, new CommandHandler(ajek)));
		map.Add(commands.dmw.eda(), new CommandEntry(commands.dmw, new CommandHandler(ajcc)));
		map.Add(commands.don.eda(), new CommandEntry(commands.don, new CommandHandler(ajji)));
		map.Add(commands.dni.eda(), new CommandEntry(commands.dni, new CommandHandler(ajjw)));
		map.Add(commands.dps.eda(), new CommandEntry(commands.dps, new CommandHandler(ajfu)));
		map.Add(commands.dqg.eda(), new CommandEntry(commands.dqg, new CommandHandler(ajhw)));
		map.Add(commands.drp.eda(), new CommandEntry(commands.drp, new CommandHandler(ajex)));
		map.Add(commands.drm.eda(), new CommandEntry(commands.drm, new CommandHandler(ajja)));
		// Field names and handler names follow no pattern the code checks. Pointing an entry at
		// the wrong handler still compiles and inserts without error, so such a slip changes which
		// method a command runs without any visible failure here.
		map.Add(commands.dnb.eda(), new CommandEntry(commands.dnb, new CommandHandler(ajib)));
		map.Add(commands.dlw.eda(), new CommandEntry(commands.dlw, new CommandHandler(ajhe)));
		map.Add(commands.doa.eda(), new CommandEntry(commands.doa, new CommandHandler(ajjk)));
		map.Add(commands.drq.eda(), new CommandEntry(commands.drq, new CommandHandler(ajfg)));
		map.Add(commands.dqs.eda(), new CommandEntry(commands.dqs, new CommandHandler(ajat)));
		map.Add(commands.dlv.eda(), new CommandEntry(commands.dlv, new CommandHandler(ajbc)));
		map.Add(commands.dml.eda(), new CommandEntry(commands.dml, new CommandHandler(ajiy)));
		map.Add(commands.dti.eda(), new CommandEntry(commands.dti, new CommandHandler(aiyd)));
		map.Add(commands.dqo.eda(), new CommandEntry(commands.dqo, new CommandHandler(ajgq)));
		map.Add(commands.dnn.eda(), new CommandEntry(commands.dnn, new CommandHandler(aiyq)));
		map.Add(commands.dsm.eda(), new CommandEntry(commands.dsm, new CommandHandler(ajdz)));
		map.Add(commands.dqr.eda(), new CommandEntry(commands.dqr, new CommandHandler(ajec)));
		map.Add(commands.dte.eda(), new CommandEntry(commands.dte, new CommandHandler(ajig)));
		map.Add(commands.dsa.eda(), new CommandEntry(commands.dsa, new CommandHandler(ajdr)));
		map.Add(commands.dsh.eda(), new CommandEntry(commands.dsh, new CommandHandler(ajhv)));
		map.Add(commands.dra.eda(), new CommandEntry(commands.dra, new CommandHandler(ajas)));
		map.Add(commands.dou.eda(), new CommandEntry(commands.dou, new CommandHandler(ajgb)));
		map.Add(commands.dqb.eda(), new CommandEntry(commands.dqb, new CommandHandler(aiyg)));
		map.Add(commands.dsd.eda(), new CommandEntry(commands.dsd, new CommandHandler(ajlc)));
		map.Add(commands.dpa.eda(), new CommandEntry(commands.dpa, new CommandHandler(ajeh)));
		map.Add(commands.dnr.eda(), new CommandEntry(commands.dnr, new CommandHandler(aiyx)));
		map.Add(commands.drl.eda(), new CommandEntry(commands.drl, new CommandHandler(aizj)));
		map.Add(commands.dmn.eda(), new CommandEntry(commands.dmn, new CommandHandler(aiyk)));
		map.Add(commands.doj.eda(), new CommandEntry(commands.doj, new CommandHandler(ajih)));
		map.Add(commands.drn.eda(), new CommandEntry(commands.drn, new CommandHandler(ajdc)));
		map.Add(commands.dsw.eda(), new CommandEntry(commands.dsw, new CommandHandler(ajbo)));
		map.Add(commands.dos.eda(), new CommandEntry(commands.dos, new CommandHandler(ajbe)));
		map.Add(commands.dmb.eda(), new CommandEntry(commands.dmb, new CommandHandler(ajjg)));
		map.Add(commands.doh.eda(), new CommandEntry(commands.doh, new CommandHandler(ajha)));
		map.Add(commands.dqx.eda(), new CommandEntry(commands.dqx, new CommandHandler(ajce)));
		// To add a command, add one line like these with a field of CommandSet and a static
		// handler that matches CommandHandler. The new field's eda() value must not equal any
		// value already present, or the Add on that line throws ArgumentException.
		map.Add(commands.dtq.eda(), new CommandEntry(commands.dtq, new CommandHandler(aizh)));
		map.Add(commands.dta.eda(), new CommandEntry(commands.dta, new CommandHandler(ajiz)));
		map.Add(commands.dqq.eda(), new CommandEntry(commands.dqq, new CommandHandler(ajbh)));
		map.Add(commands.dok.eda(), new CommandEntry(commands.dok, new CommandHandler(aizo)));
		map.Add(commands.dpp.eda(), new CommandEntry(commands.dpp, new CommandHandler(ajbf)));
		map.Add(commands.dpx.eda(), new CommandEntry(commands.dpx, new CommandHandler(ajca)));
		map.Add(commands.doq.eda(), new CommandEntry(commands.doq, new CommandHandler(ajds)));
		map.Add(commands.dme.eda(), new CommandEntry(commands.dme, new CommandHandler(ajls)));
		map.Add(commands.dpq.eda(), new CommandEntry(commands.dpq, new CommandHandler(ajbp)));
		map.Add(commands.dot.eda(), new CommandEntry(commands.dot, new CommandHandler(ajhz)));
		map.Add(commands.dlu.eda(), new CommandEntry(commands.dlu, new CommandHandler(aixz)));
		map.Add(commands.dpv.eda(), new CommandEntry(commands.dpv, new CommandHandler(ajcy)));
		map.Add(commands.drv.eda(), new CommandEntry(commands.drv, new CommandHandler(ajln)));
		map.Add(commands.dry.eda(), new CommandEntry(commands.dry, new CommandHandler(ajcd)));
		map.Add(commands.dnw.eda(), new CommandEntry(commands.dnw, new CommandHandler(ajil)));
		map.Add(commands.dtn.eda(), new CommandEntry(commands.dtn, new CommandHandler(ajhi)));
		map.Add(commands.dsr.eda(), new CommandEntry(commands.dsr, new CommandHandler(aiyh)));
		map.Add(commands.dna.eda(), new CommandEntry(commands.dna, new CommandHandler(ajct)));
		map.Add(commands.dor.eda(), new CommandEntry(commands.dor, new CommandHandler(aizt)));
		map.Add(commands.dod.eda(), new CommandEntry(commands.dod, new CommandHandler(aiyz)));
		map.Add(commands.dsn.eda(), new CommandEntry(commands.dsn, new CommandHandler(ajkj)));
		map.Add(commands.dtl.eda(), new CommandEntry(commands.dtl, new CommandHandler(ajju)));
		map.Add(commands.dnl.eda(), new CommandEntry(commands.dnl, new CommandHandler(ajff)));
		map.Add(commands.drb.eda(), new CommandEntry(commands.drb, new CommandHandler(ajjo)));
		map.Add(commands.dpy.eda(), new CommandEntry(commands.dpy, new CommandHandler(ajjb)));
		map.Add(commands.dqj.eda(), new CommandEntry(commands.dqj, new CommandHandler(ajaz)));
		map.Add(commands.dpm.eda(), new CommandEntry(commands.dpm, new CommandHandler(ajey)));
		map.Add(commands.dsp.eda(), new CommandEntry(commands.dsp, new CommandHandler(ajae)));
		map.Add(commands.dom.eda(), new CommandEntry(commands.dom, new CommandHandler(aizu)));
		map.Add(commands.dtk.eda(), new CommandEntry(commands.dtk, new CommandHandler(ajko)));
		map.Add(commands.dqn.eda(), new CommandEntry(commands.dqn, new CommandHandler(ajgj)));
		map.Add(commands.dqw.eda(), new CommandEntry(commands.dqw, new CommandHandler(ajav)));
		// Order affects only where a duplicate is detected, not what a successful map contains.
		// For example, suppose this entry, the 124th, returned the same integer as an earlier one,
		// say 42. The 123 earlier adds would have succeeded, and this Add would throw. The method
		// would then end with no return value, and every later line would be skipped.
		map.Add(commands.dtm.eda(), new CommandEntry(commands.dtm, new CommandHandler(ajbn)));
		map.Add(commands.dtc.eda(), new CommandEntry(commands.dtc, new CommandHandler(ajks)));
		map.Add(commands.dnq.eda(), new CommandEntry(commands.dnq, new CommandHandler(ajbq)));
		map.Add(commands.dql.eda(), new CommandEntry(commands.dql, new CommandHandler(ajcl)));
		map.Add(commands.dsy.eda(), new CommandEntry(commands.dsy, new CommandHandler(ajcr)));
		map.Add(commands.dln.eda(), new CommandEntry(commands.dln, new CommandHandler(ajdi)));
		map.Add(commands.dtf.eda(), new CommandEntry(commands.dtf, new CommandHandler(ajix)));
		map.Add(commands.dob.eda(), new CommandEntry(commands.dob, new CommandHandler(ajjc)));
		map.Add(commands.dss.eda(), new CommandEntry(commands.dss, new CommandHandler(ajid)));
		map.Add(commands.dno.eda(), new CommandEntry(commands.dno, new CommandHandler(ajgr)));
		map.Add(commands.dri.eda(), new CommandEntry(commands.dri, new CommandHandler(aizl)));
		map.Add(commands.drw.eda(), new CommandEntry(commands.drw, new CommandHandler(ajcq)));
		map.Add(commands.dqh.eda(), new CommandEntry(commands.dqh, new CommandHandler(ajgg)));
		map.Add(commands.dpz.eda(), new CommandEntry(commands.dpz, new CommandHandler(ajef)));
		map.Add(commands.drc.eda(), new CommandEntry(commands.drc, new CommandHandler(ajhf)));
		map.Add(commands.dsg.eda(), new CommandEntry(commands.dsg, new CommandHandler(ajlf)));
		map.Add(commands.dqu.eda(), new CommandEntry(commands.dqu, new CommandHandler(ajer)));
		map.Add(commands.dnd.eda(), new CommandEntry(commands.dnd, new CommandHandler(ajkv)));
		map.Add(commands.dru.eda(), new CommandEntry(commands.dru, new CommandHandler(ajgu)));
		map.Add(commands.dpe.eda(), new CommandEntry(commands.dpe, new CommandHandler(ajjm)));
		map.Add(commands.dmz.eda(), new CommandEntry(commands.dmz, new CommandHandler(ajlj)));
		map.Add(commands.dlz.eda(), new CommandEntry(commands.dlz, new CommandHandler(ajee)));
		map.Add(commands.dne.eda(), new CommandEntry(commands.dne, new CommandHandler(ajbz)));
		map.Add(commands.dpo.eda(), new CommandEntry(commands.dpo, new CommandHandler(ajcu)));
		map.Add(commands.dly.eda(), new CommandEntry(commands.dly, new CommandHandler(aiyw)));
		map.Add(commands.dtp.eda(), new CommandEntry(commands.dtp, new CommandHandler(aiyv)));
		map.Add(commands.dsu.eda(), new CommandEntry(commands.dsu, new CommandHandler(ajif)));
		map.Add(commands.dnv.eda(), new CommandEntry(commands.dnv, new CommandHandler(ajhu)));
		map.Add(commands.dsv.eda(), new CommandEntry(commands.dsv, new CommandHandler(ajbr)));
		map.Add(commands.dns.eda(), new CommandEntry(commands.dns, new CommandHandler(ajjr)));
		map.Add(commands.dro.eda(), new CommandEntry(commands.dro, new CommandHandler(ajeb)));
		map.Add(commands.dlq.eda(), new CommandEntry(commands.dlq, new CommandHandler(ajhl)));
		map.Add(commands.drz.eda(), new CommandEntry(commands.drz, new CommandHandler(ajbd)));
		map.Add(commands.dlx.eda(), new CommandEntry(commands.dlx, new CommandHandler(ajgl)));
		map.Add(commands.dmu.eda(), new CommandEntry(commands.dmu, new CommandHandler(ajfe)));
		map.Add(commands.dnc.eda(), new CommandEntry(commands.dnc, new CommandHandler(ajip)));
		map.Add(commands.dnp.eda(), new CommandEntry(commands.dnp, new CommandHandler(aiyr)));
		map.Add(commands.drk.eda(), new CommandEntry(commands.drk, new CommandHandler(aizv)));
		// The key is the int from eda(), not the field itself. Two different fields whose eda()
		// results happen to be equal therefore count as a duplicate, even if the fields are
		// otherwise distinct.
		map.Add(commands.dsi.eda(), new CommandEntry(commands.dsi, new CommandHandler(aiyj)));
		map.Add(commands.drs.eda(), new CommandEntry(commands.drs, new CommandHandler(ajgv)));
		map.Add(commands.dst.eda(), new CommandEntry(commands.dst, new CommandHandler(ajez)));
		map.Add(commands.dnt.eda(), new CommandEntry(commands.dnt, new CommandHandler(ajft)));
		map.Add(commands.dmg.eda(), new CommandEntry(commands.dmg, new CommandHandler(ajhy)));
		map.Add(commands.dog.eda(), new CommandEntry(commands.dog, new CommandHandler(ajdb)));
		map.Add(commands.dmo.eda(), new CommandEntry(commands.dmo, new CommandHandler(aiyb)));
		map.Add(commands.dmy.eda(), new CommandEntry(commands.dmy, new CommandHandler(aizd)));
		map.Add(commands.dls.eda(), new CommandEntry(commands.dls, new CommandHandler(ajfn)));
		map.Add(commands.dqi.eda(), new CommandEntry(commands.dqi, new CommandHandler(ajdx)));
		map.Add(commands.dlr.eda(), new CommandEntry(commands.dlr, new CommandHandler(ajio)));
		map.Add(commands.drg.eda(), new CommandEntry(commands.drg, new CommandHandler(aizi)));
		map.Add(commands.dsk.eda(), new CommandEntry(commands.dsk, new CommandHandler(ajjh)));
		map.Add(commands.dmi.eda(), new CommandEntry(commands.dmi, new CommandHandler(ajbi)));
		map.Add(commands.dpb.eda(), new CommandEntry(commands.dpb, new CommandHandler(ajhk)));
		map.Add(commands.dmr.eda(), new CommandEntry(commands.dmr, new CommandHandler(ajke)));
		map.Add(commands.dts.eda(), new CommandEntry(commands.dts, new CommandHandler(ajbl)));
		map.Add(commands.dpt.eda(), new CommandEntry(commands.dpt, new CommandHandler(ajkz)));
		map.Add(commands.dol.eda(), new CommandEntry(commands.dol, new CommandHandler(ajax)));
		map.Add(commands.dqk.eda(), new CommandEntry(commands.dqk, new CommandHandler(ajiq)));
		map.Add(commands.dlo.eda(), new CommandEntry(commands.dlo, new CommandHandler(ajfd)));
		map.Add(commands.drh.eda(), new CommandEntry(commands.drh, new CommandHandler(ajho)));
		map.Add(commands.dsf.eda(), new CommandEntry(commands.dsf, new CommandHandler(ajep)));
		map.Add(commands.dsx.eda(), new CommandEntry(commands.dsx, new CommandHandler(ajgt)));
		map.Add(commands.dqz.eda(), new CommandEntry(commands.dqz, new CommandHandler(ajao)));
		map.Add(commands.dqv.eda(), new CommandEntry(commands.dqv, new CommandHandler(ajie)));
		map.Add(commands.dnh.eda(), new CommandEntry(commands.dnh, new CommandHandler(aiyn)));
		map.Add(commands.dtt.eda(), new CommandEntry(commands.dtt, new CommandHandler(ajay)));
		map.Add(commands.dqd.eda(), new CommandEntry(commands.dqd, new CommandHandler(ajin)));
		map.Add(commands.dmq.eda(), new CommandEntry(commands.dmq, new CommandHandler(ajby)));
		map.Add(commands.dnz.eda(), new CommandEntry(commands.dnz, new CommandHandler(ajjs)));
		map.Add(commands.dph.eda(), new CommandEntry(commands.dph, new CommandHandler(ajch)));
		map.Add(commands.dth.eda(), new CommandEntry(commands.dth, new CommandHandler(aizf)));
		map.Add(commands.dlt.eda(), new CommandEntry(commands.dlt, new CommandHandler(ajjd)));
		map.Add(commands.dow.eda(), new CommandEntry(commands.dow, new CommandHandler(aiya)));
		map.Add(commands.dnj.eda(), new CommandEntry(commands.dnj, new CommandHandler(ajcz)));
		map.Add(commands.dng.eda(), new CommandEntry(commands.dng, new CommandHandler(aizy)));
		map.Add(commands.dqp.eda(), new CommandEntry(commands.dqp, new CommandHandler(ajan)));
		// The entries sit in no sorted order. Dictionary does not promise that enumeration follows
		// insertion order, so code that loops over the returned map should not rely on seeing the
		// commands in the order listed here.
		map.Add(commands.dse.eda(), new CommandEntry(commands.dse, new CommandHandler(ajjq)));
		// This key is added like every other entry. The Add succeeds only if this field's eda()
		// value differs from every other key already in the map.
		map.Add(commands.dqa.eda(), new CommandEntry(commands.dqa, new CommandHandler(ajkb)));
		// This is the 202nd entry. The remaining lines follow the same single-line form, and each
		// is subject to the same rule that its integer must not match any earlier key.
		map.Add(commands.dmd.eda(), new CommandEntry(commands.dmd, new CommandHandler(ajkt)));
		map.Add(commands.drj.eda(), new CommandEntry(commands.drj, new CommandHandler(ajcv)));
		map.Add(commands.drr.eda(), new CommandEntry(commands.drr, new CommandHandler(ajis)));
		// This is the 205th and final insert. Reaching the line after it means that every eda()
		// call returned a value not seen before in this map.
		map.Add(commands.dtu.eda(), new CommandEntry(commands.dtu, new CommandHandler(ajla)));
		// The caller receives the only reference to the dictionary created above, because this
		// method keeps no copy. Each command's integer resolves to one CommandEntry through an
		// ordinary key lookup, and an integer that matched none of the 205 fields is simply absent
		// from the map.
		return map;
	}
}
