/*
 * Builds a lookup table that maps an integer key to a ColumnBinding, which pairs one column
 * descriptor from the schema with a ColumnAccessor delegate. For each column, the key comes from
 * calling dnq() on a schema field, and the same field is stored in the binding next to a delegate
 * made from a static method named by its simple name. Every entry goes in through Dictionary.Add
 * in a single pass, so if two columns yield the same key an ArgumentException is thrown and no
 * table is returned. Nothing is cached: each call reads the schema again and returns a new
 * dictionary of 205 entries.
 */
using System.Collections.Generic;

internal sealed partial class ColumnIndex
{
	/// <summary>
	/// Returns a fresh, mutable dictionary on every call, so callers can store it or change it
	/// without affecting other calls. The result depends only on the schema fields and on what
	/// dnq() returns for them. A null schema fails with a NullReferenceException the first time a
	/// field is read, before any entry is added.
	/// </summary>
	private static Dictionary<int, ColumnBinding> airv(Schema schema)
	{
		// The initial capacity of 256 is above the 205 entries added below, so the table never has
		// to grow and rehash while it is being filled. Going past 256 entries would still work,
		// because the dictionary resizes itself; the capacity only saves that cost.
		var bindings = new Dictionary<int, ColumnBinding>(256);
		// This local only holds the descriptor while its key is computed. The binding on the same
		// line reads the schema field again instead of using the local, so the key and the stored
		// column agree only as long as the field does not change between the two reads.
		ColumnDescriptor column;
		// If a schema field is null, the dnq() call on the next line throws a
		// NullReferenceException before Add runs. The build then stops at the first null column
		// and never reaches the columns after it.
		column = schema.dzl;
		// Add is used rather than the indexer, so a repeated key throws instead of silently
		// replacing an earlier binding. For example, if two different fields both return 7 from
		// dnq(), the second Add throws an ArgumentException and the table built so far is lost
		// with the local.
		bindings.Add(column.dnq(), new ColumnBinding(schema.dzl, new ColumnAccessor(aiwl)));
		column = schema.dui;
		// Each new ColumnAccessor(...) turns a method group into a delegate. The method's
		// parameters and return type must match the delegate, or the code does not compile, so an
		// accessor with the wrong shape cannot be bound here. Because the enclosing method is
		// static, each method named here must be static as well.
		bindings.Add(column.dnq(), new ColumnBinding(schema.dui, new ColumnAccessor(ajau)));
		column = schema.dxn;
		bindings.Add(column.dnq(), new ColumnBinding(schema.dxn, new ColumnAccessor(aius)));
		column = schema.dze;
		bindings.Add(column.dnq(), new ColumnBinding(schema.dze, new ColumnAccessor(aizv)));
		column = schema.dve;
		bindings.Add(column.dnq(), new ColumnBinding(schema.dve, new ColumnAccessor(aixy)));
		column = schema.dvf;
		bindings.Add(column.dnq(), new ColumnBinding(schema.dvf, new ColumnAccessor(aiwy)));
		column = schema.dyk;
		bindings.Add(column.dnq(), new ColumnBinding(schema.dyk, new ColumnAccessor(aire)));
		column = schema.ebp;
		bindings.Add(column.dnq(), new ColumnBinding(schema.ebp, new ColumnAccessor(aiwo)));
		column = schema.dxz;
		bindings.Add(column.dnq(), new ColumnBinding(schema.dxz, new ColumnAccessor(aivp)));
		// The Add order decides which of two clashing columns throws, since the later line always
		// reports the duplicate. It has no effect on which binding a lookup by key returns.
		column = schema.duh;
		bindings.Add(column.dnq(), new ColumnBinding(schema.duh, new ColumnAccessor(ajbo)));
		column = schema.eam;
		bindings.Add(column.dnq(), new ColumnBinding(schema.eam, new ColumnAccessor(ajeo)));
		column = schema.due;
		bindings.Add(column.dnq(), new ColumnBinding(schema.due, new ColumnAccessor(ajcv)));
		column = schema.dvt;
		bindings.Add(column.dnq(), new ColumnBinding(schema.dvt, new ColumnAccessor(aizi)));
		column = schema.dvi;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dvi, new ColumnAccessor(aivv)));
            column = schema.duu;
            bindings.Add(column.dnq(), new ColumnBinding(schema.duu, new ColumnAccessor(aizl)));
            column = schema.dva;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dva, new ColumnAccessor(aite)));
            // Only the keys are checked for uniqueness. Nothing here stops the same descriptor
            // field or the same accessor method from appearing on two lines, as long as their
            // dnq() keys differ.
            column = schema.dyv;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dyv, new ColumnAccessor(aisn)));
            column = schema.dvz;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dvz, new ColumnAccessor(aivz)));
            column = schema.dzm;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dzm, new ColumnAccessor(airr)));
            column = schema.dyq;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dyq, new ColumnAccessor(ajcq)));
            column = schema.dys;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dys, new ColumnAccessor(ajed)));
            column = schema.ebk;
            bindings.Add(column.dnq(), new ColumnBinding(schema.ebk, new ColumnAccessor(ajax)));
            column = schema.dwk;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dwk, new ColumnAccessor(aixq)));
            column = schema.dvw;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dvw, new ColumnAccessor(aiyv)));
            column = schema.dyj;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dyj, new ColumnAccessor(ajaw)));
            column = schema.dyz;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dyz, new ColumnAccessor(aita)));
            column = schema.duz;
            bindings.Add(column.dnq(), new ColumnBinding(schema.duz, new ColumnAccessor(ajcg)));
            column = schema.dwr;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dwr, new ColumnAccessor(aisv)));
            column = schema.dyo;
            bindings.Add(column.dnq(), new ColumnBinding(schema.dyo, new ColumnAccessor(ajco)));
            column = schema.eba;
            // This line is the 30th and last entry that goes through the local. The inline entries
            // that follow add 175 more, for 205 in total.
            bindings.Add(column.dnq(), new ColumnBinding(schema.eba, new ColumnAccessor(ajdy)));
            // The entries from here on compute the key inline instead of going through the local.
            // The effect is the same: the key and the column come from one schema field on each
            // line.
            bindings.Add(schema.dzt.dnq(), new ColumnBinding(schema.dzt, new ColumnAccessor(aixb)));
            // The entries that use the local and the inline entries all go into one dictionary. A
            // key clash between a line above and a line below is therefore caught the same way as
            // a clash inside either group.
            bindings.Add(schema.ebm.dnq(), new ColumnBinding(schema.ebm, new ColumnAccessor(ajdf)));
            bindings.Add(schema.dwe.dnq(), new ColumnBinding(schema.dwe, new ColumnAccessor(ajcz)));
            bindings.Add(schema.dzn.dnq(), new ColumnBinding(schema.dzn, new ColumnAccessor(aixe)));
            bindings.Add(schema.ebv.dnq(), new ColumnBinding(schema.ebv, new ColumnAccessor(aisa)));
            bindings.Add(schema.dwf.dnq(), new ColumnBinding(schema.dwf, new ColumnAccessor(ajbi)));
            bindings.Add(schema.eby.dnq(), new ColumnBinding(schema.eby, new ColumnAccessor(aiyh)));
            bindings.Add(schema.ebj.dnq(), new ColumnBinding(schema.ebj, new ColumnAccessor(aitl)));
            bindings.Add(schema.dxd.dnq(), new ColumnBinding(schema.dxd, new ColumnAccessor(aizy)));
            bindings.Add(schema.dup.dnq(), new ColumnBinding(schema.dup, new ColumnAccessor(aixm)));
            bindings.Add(schema.dyx.dnq(), new ColumnBinding(schema.dyx, new ColumnAccessor(aiug)));
            bindings.Add(schema.dws.dnq(), new ColumnBinding(schema.dws, new ColumnAccessor(ajar)));
            bindings.Add(schema.ebl.dnq(), new ColumnBinding(schema.ebl, new ColumnAccessor(aitq)));
            bindings.Add(schema.dzc.dnq(), new ColumnBinding(schema.dzc, new ColumnAccessor(aivw)));
            bindings.Add(schema.eaj.dnq(), new ColumnBinding(schema.eaj, new ColumnAccessor(aiwr)));
            bindings.Add(schema.dxf.dnq(), new ColumnBinding(schema.dxf, new ColumnAccessor(ajak)));
            bindings.Add(schema.duj.dnq(), new ColumnBinding(schema.duj, new ColumnAccessor(ajcl)));
            bindings.Add(schema.dyu.dnq(), new ColumnBinding(schema.dyu, new ColumnAccessor(aixh)));
            bindings.Add(schema.dxg.dnq(), new ColumnBinding(schema.dxg, new ColumnAccessor(aisj)));
            bindings.Add(schema.dwz.dnq(), new ColumnBinding(schema.dwz, new ColumnAccessor(airg)));
            bindings.Add(schema.duc.dnq(), new ColumnBinding(schema.duc, new ColumnAccessor(ajaa)));
            bindings.Add(schema.eac.dnq(), new ColumnBinding(schema.eac, new ColumnAccessor(ajcm)));
            bindings.Add(schema.dwt.dnq(), new ColumnBinding(schema.dwt, new ColumnAccessor(ajdo)));
            bindings.Add(schema.dyy.dnq(), new ColumnBinding(schema.dyy, new ColumnAccessor(ajbj)));
            bindings.Add(schema.eaa.dnq(), new ColumnBinding(schema.eaa, new ColumnAccessor(aizx)));
            bindings.Add(schema.ebh.dnq(), new ColumnBinding(schema.ebh, new ColumnAccessor(aizn)));
            bindings.Add(schema.dwa.dnq(), new ColumnBinding(schema.dwa, new ColumnAccessor(ajbe)));
            // When a line throws, every line after it is skipped and the partly filled dictionary
            // is never returned. A single bad key anywhere in this list makes the whole method
            // fail, not just the entry for that column.
            bindings.Add(schema.dvy.dnq(), new ColumnBinding(schema.dvy, new ColumnAccessor(aiwu)));
            bindings.Add(schema.dzd.dnq(), new ColumnBinding(schema.dzd, new ColumnAccessor(aiwn)));
            bindings.Add(schema.dvd.dnq(), new ColumnBinding(schema.dvd, new ColumnAccessor(aito)));
            bindings.Add(schema.dxk.dnq(), new ColumnBinding(schema.dxk, new ColumnAccessor(aiyu)));
            bindings.Add(schema.dvc.dnq(), new ColumnBinding(schema.dvc, new ColumnAccessor(aiti)));
            bindings.Add(schema.dzr.dnq(), new ColumnBinding(schema.dzr, new ColumnAccessor(aitx)));
            bindings.Add(schema.dus.dnq(), new ColumnBinding(schema.dus, new ColumnAccessor(aiys)));
            bindings.Add(schema.ecb.dnq(), new ColumnBinding(schema.ecb, new ColumnAccessor(ajas)));
            bindings.Add(schema.dwv.dnq(), new ColumnBinding(schema.dwv, new ColumnAccessor(ajdn)));
            bindings.Add(schema.eai.dnq(), new ColumnBinding(schema.eai, new ColumnAccessor(aizs)));
            bindings.Add(schema.dxl.dnq(), new ColumnBinding(schema.dxl, new ColumnAccessor(aiuh)));
            bindings.Add(schema.dul.dnq(), new ColumnBinding(schema.dul, new ColumnAccessor(aiym)));
            bindings.Add(schema.dxu.dnq(), new ColumnBinding(schema.dxu, new ColumnAccessor(aize)));
            bindings.Add(schema.dzp.dnq(), new ColumnBinding(schema.dzp, new ColumnAccessor(aisd)));
            bindings.Add(schema.dvp.dnq(), new ColumnBinding(schema.dvp, new ColumnAccessor(ajcp)));
            bindings.Add(schema.ebw.dnq(), new ColumnBinding(schema.ebw, new ColumnAccessor(ajba)));
            bindings.Add(schema.dud.dnq(), new ColumnBinding(schema.dud, new ColumnAccessor(aiuw)));
            bindings.Add(schema.duq.dnq(), new ColumnBinding(schema.duq, new ColumnAccessor(aive)));
            bindings.Add(schema.dya.dnq(), new ColumnBinding(schema.dya, new ColumnAccessor(aiye)));
            bindings.Add(schema.ebt.dnq(), new ColumnBinding(schema.ebt, new ColumnAccessor(aivb)));
            bindings.Add(schema.eav.dnq(), new ColumnBinding(schema.eav, new ColumnAccessor(aiyg)));
            bindings.Add(schema.duy.dnq(), new ColumnBinding(schema.duy, new ColumnAccessor(ajbq)));
            bindings.Add(schema.dwc.dnq(), new ColumnBinding(schema.dwc, new ColumnAccessor(ajcw)));
            bindings.Add(schema.dvv.dnq(), new ColumnBinding(schema.dvv, new ColumnAccessor(ajbx)));
            bindings.Add(schema.dvq.dnq(), new ColumnBinding(schema.dvq, new ColumnAccessor(ajbz)));
            bindings.Add(schema.dvo.dnq(), new ColumnBinding(schema.dvo, new ColumnAccessor(aiya)));
            bindings.Add(schema.dyl.dnq(), new ColumnBinding(schema.dyl, new ColumnAccessor(aixw)));
            bindings.Add(schema.dym.dnq(), new ColumnBinding(schema.dym, new ColumnAccessor(aixa)));
            bindings.Add(schema.dwb.dnq(), new ColumnBinding(schema.dwb, new ColumnAccessor(aitp)));
            bindings.Add(schema.dzu.dnq(), new ColumnBinding(schema.dzu, new ColumnAccessor(aixp)));
            // Which accessor is paired with which descriptor is set only by the pairing on each
            // line. Swapping the method names on two lines would build without error and silently
            // link each column to the other column's accessor.
            bindings.Add(schema.eao.dnq(), new ColumnBinding(schema.eao, new ColumnAccessor(aivg)));
            bindings.Add(schema.dyt.dnq(), new ColumnBinding(schema.dyt, new ColumnAccessor(aiuj)));
            bindings.Add(schema.dur.dnq(), new ColumnBinding(schema.dur, new ColumnAccessor(ajcc)));
            bindings.Add(schema.duk.dnq(), new ColumnBinding(schema.duk, new ColumnAccessor(aisg)));
            bindings.Add(schema.dzz.dnq(), new ColumnBinding(schema.dzz, new ColumnAccessor(ajbr)));
            bindings.Add(schema.dzf.dnq(), new ColumnBinding(schema.dzf, new ColumnAccessor(aixn)));
            bindings.Add(schema.dwx.dnq(), new ColumnBinding(schema.dwx, new ColumnAccessor(aixk)));
            bindings.Add(schema.eax.dnq(), new ColumnBinding(schema.eax, new ColumnAccessor(aixf)));
            bindings.Add(schema.dzs.dnq(), new ColumnBinding(schema.dzs, new ColumnAccessor(ajcf)));
            bindings.Add(schema.eaf.dnq(), new ColumnBinding(schema.eaf, new ColumnAccessor(ajbp)));
            bindings.Add(schema.dzo.dnq(), new ColumnBinding(schema.dzo, new ColumnAccessor(ajeg)));
            bindings.Add(schema.eae.dnq(), new ColumnBinding(schema.eae, new ColumnAccessor(ajcs)));
            bindings.Add(schema.dyd.dnq(), new ColumnBinding(schema.dyd, new ColumnAccessor(airs)));
            bindings.Add(schema.eaw.dnq(), new ColumnBinding(schema.eaw, new ColumnAccessor(aitd)));
            bindings.Add(schema.dxr.dnq(), new ColumnBinding(schema.dxr, new ColumnAccessor(ajbt)));
            bindings.Add(schema.eat.dnq(), new ColumnBinding(schema.eat, new ColumnAccessor(airj)));
            bindings.Add(schema.ead.dnq(), new ColumnBinding(schema.ead, new ColumnAccessor(aiuz)));
            bindings.Add(schema.ebo.dnq(), new ColumnBinding(schema.ebo, new ColumnAccessor(airc)));
            bindings.Add(schema.dun.dnq(), new ColumnBinding(schema.dun, new ColumnAccessor(ajdt)));
            bindings.Add(schema.dxm.dnq(), new ColumnBinding(schema.dxm, new ColumnAccessor(aitj)));
            bindings.Add(schema.dwm.dnq(), new ColumnBinding(schema.dwm, new ColumnAccessor(ajam)));
            bindings.Add(schema.dyw.dnq(), new ColumnBinding(schema.dyw, new ColumnAccessor(ajdz)));
            bindings.Add(schema.dxe.dnq(), new ColumnBinding(schema.dxe, new ColumnAccessor(aizc)));
            bindings.Add(schema.ebx.dnq(), new ColumnBinding(schema.ebx, new ColumnAccessor(airl)));
            bindings.Add(schema.dub.dnq(), new ColumnBinding(schema.dub, new ColumnAccessor(ajce)));
            bindings.Add(schema.ean.dnq(), new ColumnBinding(schema.ean, new ColumnAccessor(airi)));
            bindings.Add(schema.eau.dnq(), new ColumnBinding(schema.eau, new ColumnAccessor(airb)));
            bindings.Add(schema.duo.dnq(), new ColumnBinding(schema.duo, new ColumnAccessor(ajer)));
            bindings.Add(schema.ebb.dnq(), new ColumnBinding(schema.ebb, new ColumnAccessor(aiyr)));
            bindings.Add(schema.dye.dnq(), new ColumnBinding(schema.dye, new ColumnAccessor(aiuo)));
            // A lookup by dnq() key on the returned table gives both the descriptor and its
            // accessor together, so callers do not need a second table to get from a key to the
            // column.
            bindings.Add(schema.ebz.dnq(), new ColumnBinding(schema.ebz, new ColumnAccessor(aizr)));
            bindings.Add(schema.dyr.dnq(), new ColumnBinding(schema.dyr, new ColumnAccessor(aium)));
            bindings.Add(schema.duv.dnq(), new ColumnBinding(schema.duv, new ColumnAccessor(ajee)));
            bindings.Add(schema.dyg.dnq(), new ColumnBinding(schema.dyg, new ColumnAccessor(aisk)));
            bindings.Add(schema.eay.dnq(), new ColumnBinding(schema.eay, new ColumnAccessor(aiua)));
            bindings.Add(schema.dvb.dnq(), new ColumnBinding(schema.dvb, new ColumnAccessor(aiyd)));
            bindings.Add(schema.dtv.dnq(), new ColumnBinding(schema.dtv, new ColumnAccessor(ajah)));
            bindings.Add(schema.eaq.dnq(), new ColumnBinding(schema.eaq, new ColumnAccessor(aiwd)));
            bindings.Add(schema.eak.dnq(), new ColumnBinding(schema.eak, new ColumnAccessor(aisp)));
            bindings.Add(schema.dty.dnq(), new ColumnBinding(schema.dty, new ColumnAccessor(ajbf)));
            bindings.Add(schema.dxq.dnq(), new ColumnBinding(schema.dxq, new ColumnAccessor(aisx)));
            bindings.Add(schema.dvg.dnq(), new ColumnBinding(schema.dvg, new ColumnAccessor(aits)));
            bindings.Add(schema.ebq.dnq(), new ColumnBinding(schema.ebq, new ColumnAccessor(ajaq)));
            bindings.Add(schema.dzh.dnq(), new ColumnBinding(schema.dzh, new ColumnAccessor(ajbv)));
            bindings.Add(schema.dvs.dnq(), new ColumnBinding(schema.dvs, new ColumnAccessor(aiwz)));
            bindings.Add(schema.dza.dnq(), new ColumnBinding(schema.dza, new ColumnAccessor(ajet)));
            bindings.Add(schema.dyf.dnq(), new ColumnBinding(schema.dyf, new ColumnAccessor(aisc)));
            bindings.Add(schema.dxv.dnq(), new ColumnBinding(schema.dxv, new ColumnAccessor(ajag)));
            bindings.Add(schema.dyh.dnq(), new ColumnBinding(schema.dyh, new ColumnAccessor(aixv)));
            bindings.Add(schema.dvr.dnq(), new ColumnBinding(schema.dvr, new ColumnAccessor(aiut)));
            bindings.Add(schema.dtz.dnq(), new ColumnBinding(schema.dtz, new ColumnAccessor(aisq)));
            bindings.Add(schema.dxb.dnq(), new ColumnBinding(schema.dxb, new ColumnAccessor(airk)));
            bindings.Add(schema.eas.dnq(), new ColumnBinding(schema.eas, new ColumnAccessor(ajav)));
            bindings.Add(schema.dzk.dnq(), new ColumnBinding(schema.dzk, new ColumnAccessor(aiul)));
            bindings.Add(schema.ebd.dnq(), new ColumnBinding(schema.ebd, new ColumnAccessor(aiva)));
            bindings.Add(schema.dxp.dnq(), new ColumnBinding(schema.dxp, new ColumnAccessor(aitu)));
            bindings.Add(schema.dxs.dnq(), new ColumnBinding(schema.dxs, new ColumnAccessor(ajei)));
            bindings.Add(schema.dtx.dnq(), new ColumnBinding(schema.dtx, new ColumnAccessor(aitf)));
            bindings.Add(schema.dwg.dnq(), new ColumnBinding(schema.dwg, new ColumnAccessor(aiza)));
            bindings.Add(schema.dxj.dnq(), new ColumnBinding(schema.dxj, new ColumnAccessor(ajbs)));
            // Int keys are hashed by the dictionary, so lookups take about the same time wherever
            // an entry sits in this list. Grouping or reordering these lines for readability does
            // not change lookup speed.
            bindings.Add(schema.dyc.dnq(), new ColumnBinding(schema.dyc, new ColumnAccessor(ajbg)));
            bindings.Add(schema.dzw.dnq(), new ColumnBinding(schema.dzw, new ColumnAccessor(aiyk)));
            bindings.Add(schema.dwd.dnq(), new ColumnBinding(schema.dwd, new ColumnAccessor(aitv)));
            bindings.Add(schema.dww.dnq(), new ColumnBinding(schema.dww, new ColumnAccessor(ajac)));
            bindings.Add(schema.dxh.dnq(), new ColumnBinding(schema.dxh, new ColumnAccessor(aiuv)));
            bindings.Add(schema.dwh.dnq(), new ColumnBinding(schema.dwh, new ColumnAccessor(aiwt)));
            bindings.Add(schema.dzq.dnq(), new ColumnBinding(schema.dzq, new ColumnAccessor(aixl)));
            bindings.Add(schema.dwp.dnq(), new ColumnBinding(schema.dwp, new ColumnAccessor(aizm)));
            bindings.Add(schema.eaz.dnq(), new ColumnBinding(schema.eaz, new ColumnAccessor(ajbw)));
            bindings.Add(schema.dwo.dnq(), new ColumnBinding(schema.dwo, new ColumnAccessor(ajbl)));
            bindings.Add(schema.dyn.dnq(), new ColumnBinding(schema.dyn, new ColumnAccessor(aisu)));
            bindings.Add(schema.duw.dnq(), new ColumnBinding(schema.duw, new ColumnAccessor(ajdw)));
            bindings.Add(schema.dvk.dnq(), new ColumnBinding(schema.dvk, new ColumnAccessor(ajec)));
            bindings.Add(schema.dwy.dnq(), new ColumnBinding(schema.dwy, new ColumnAccessor(aiwa)));
            bindings.Add(schema.dzi.dnq(), new ColumnBinding(schema.dzi, new ColumnAccessor(airo)));
            bindings.Add(schema.dyb.dnq(), new ColumnBinding(schema.dyb, new ColumnAccessor(aiso)));
            bindings.Add(schema.dvj.dnq(), new ColumnBinding(schema.dvj, new ColumnAccessor(aiyn)));
            bindings.Add(schema.ecc.dnq(), new ColumnBinding(schema.ecc, new ColumnAccessor(aitz)));
            bindings.Add(schema.dxo.dnq(), new ColumnBinding(schema.dxo, new ColumnAccessor(aiyp)));
            bindings.Add(schema.ebe.dnq(), new ColumnBinding(schema.ebe, new ColumnAccessor(aiwb)));
            bindings.Add(schema.dwl.dnq(), new ColumnBinding(schema.dwl, new ColumnAccessor(aivt)));
            bindings.Add(schema.ebu.dnq(), new ColumnBinding(schema.ebu, new ColumnAccessor(aitr)));
            bindings.Add(schema.dzy.dnq(), new ColumnBinding(schema.dzy, new ColumnAccessor(aivm)));
            bindings.Add(schema.ebg.dnq(), new ColumnBinding(schema.ebg, new ColumnAccessor(aiwh)));
            bindings.Add(schema.dxt.dnq(), new ColumnBinding(schema.dxt, new ColumnAccessor(ajby)));
            bindings.Add(schema.ebf.dnq(), new ColumnBinding(schema.ebf, new ColumnAccessor(aiss)));
            bindings.Add(schema.dum.dnq(), new ColumnBinding(schema.dum, new ColumnAccessor(ajel)));
            bindings.Add(schema.dvu.dnq(), new ColumnBinding(schema.dvu, new ColumnAccessor(aism)));
            bindings.Add(schema.dxx.dnq(), new ColumnBinding(schema.dxx, new ColumnAccessor(ajab)));
            bindings.Add(schema.ebn.dnq(), new ColumnBinding(schema.ebn, new ColumnAccessor(ajep)));
            // To add a column, write one more line of the same form anywhere before the return,
            // naming the schema field twice and its accessor once. Its dnq() key must differ from
            // all 205 existing keys, or every call to this method throws.
            bindings.Add(schema.dzg.dnq(), new ColumnBinding(schema.dzg, new ColumnAccessor(airp)));
            bindings.Add(schema.ear.dnq(), new ColumnBinding(schema.ear, new ColumnAccessor(ajci)));
            bindings.Add(schema.dzj.dnq(), new ColumnBinding(schema.dzj, new ColumnAccessor(aivo)));
            bindings.Add(schema.dxc.dnq(), new ColumnBinding(schema.dxc, new ColumnAccessor(aiwm)));
            bindings.Add(schema.dxi.dnq(), new ColumnBinding(schema.dxi, new ColumnAccessor(aivy)));
            bindings.Add(schema.dxy.dnq(), new ColumnBinding(schema.dxy, new ColumnAccessor(aivs)));
            bindings.Add(schema.dyp.dnq(), new ColumnBinding(schema.dyp, new ColumnAccessor(ajcd)));
            bindings.Add(schema.eag.dnq(), new ColumnBinding(schema.eag, new ColumnAccessor(ajef)));
            bindings.Add(schema.dtw.dnq(), new ColumnBinding(schema.dtw, new ColumnAccessor(aixd)));
            bindings.Add(schema.dwq.dnq(), new ColumnBinding(schema.dwq, new ColumnAccessor(ajch)));
            bindings.Add(schema.ebs.dnq(), new ColumnBinding(schema.ebs, new ColumnAccessor(aitm)));
            bindings.Add(schema.dzb.dnq(), new ColumnBinding(schema.dzb, new ColumnAccessor(aixx)));
            bindings.Add(schema.dvl.dnq(), new ColumnBinding(schema.dvl, new ColumnAccessor(aiwc)));
            bindings.Add(schema.eca.dnq(), new ColumnBinding(schema.eca, new ColumnAccessor(aizo)));
            bindings.Add(schema.dwj.dnq(), new ColumnBinding(schema.dwj, new ColumnAccessor(ajbk)));
            bindings.Add(schema.dua.dnq(), new ColumnBinding(schema.dua, new ColumnAccessor(ajdv)));
            bindings.Add(schema.dux.dnq(), new ColumnBinding(schema.dux, new ColumnAccessor(ajan)));
            bindings.Add(schema.ebi.dnq(), new ColumnBinding(schema.ebi, new ColumnAccessor(aizt)));
            bindings.Add(schema.dwn.dnq(), new ColumnBinding(schema.dwn, new ColumnAccessor(aizg)));
            bindings.Add(schema.ebr.dnq(), new ColumnBinding(schema.ebr, new ColumnAccessor(aiud)));
            bindings.Add(schema.dzx.dnq(), new ColumnBinding(schema.dzx, new ColumnAccessor(aiub)));
            bindings.Add(schema.dxw.dnq(), new ColumnBinding(schema.dxw, new ColumnAccessor(aiwk)));
            bindings.Add(schema.dut.dnq(), new ColumnBinding(schema.dut, new ColumnAccessor(aiyi)));
            bindings.Add(schema.dvx.dnq(), new ColumnBinding(schema.dvx, new ColumnAccessor(aiuc)));
            bindings.Add(schema.dvh.dnq(), new ColumnBinding(schema.dvh, new ColumnAccessor(ajcx)));
            bindings.Add(schema.dwi.dnq(), new ColumnBinding(schema.dwi, new ColumnAccessor(aitn)));
            bindings.Add(schema.eah.dnq(), new ColumnBinding(schema.eah, new ColumnAccessor(aixz)));
            // This is the last of the 205 entries. If the list grows beyond the 256 capacity set
            // above, raise that number to keep avoiding a resize, although the table works
            // correctly without the change.
            bindings.Add(schema.dzv.dnq(), new ColumnBinding(schema.dzv, new ColumnAccessor(ajdr)));
		// The caller gets the dictionary directly, with no read-only wrapper, so any entries it
		// adds or removes later appear only in that caller's copy, because each call builds a new
		// table.
		return bindings;
	}
}
