/*
 * Builds a lookup table that maps an integer key to a dft object for each of 205 members read from
 * a bq registry. Each entry pairs one registry member with a method group, and the key is whatever
 * that member's duq() returns. The table is built in one pass of Add calls and returned. Nothing
 * is kept here between calls, so each call reads the registry afresh and produces a separate
 * dictionary.
 */
using System.Collections.Generic;

using Topten.RichTextKit;
using Topten.RichTextKit.Utils;
using System.Numerics;

using Topten.GuiKit;
using Topten.GuiKit.Primitives;

internal sealed partial class dje_qFMRS64UN9F8U8EEYNVEGV3NYCCBB2SRPHNEECNJAMBENFNP96NFA_ejd
{
	/// <summary>
	/// Reads 205 members from registry and returns a new dictionary with one entry per member. A
	/// member's own duq() value is the key, and the value is a dft built from that same member and
	/// a fixed method group. Any key produced twice makes Add throw ArgumentException, and the
	/// method then returns nothing. Entries added before the throw are lost with the local table. A
	/// null registry fails on the first member read, before any entry is added.
	/// </summary>
	private static Dictionary<int, dft> ajax(bq registry)
	{
		// The initial capacity of 256 is above the 205 entries added below (30 through the local,
		// 170 direct, the eay entry and 4 after it). The dictionary therefore fills without
		// resizing.
		var table = new Dictionary<int, dft>(256);

		// The local is typed bc, so each of the first thirty members must convert to bc to
		// compile. It holds only the member of the current line, and each line overwrites it.
		bc member;
		
		// Each line reads the same registry member twice: once on the local to get the key and
		// once for the dft. The key and the stored object therefore come from the same field.
		// Example: if registry.dzm.duq() returns 42, then table[42] is a dft built from
		// registry.dzm and ajal.
		member = registry.dzm; table.Add(member.duq(), new dft(registry.dzm, ajal));
		// Every pairing is fixed by its source line. Swapping the method group between two lines
		// changes which handler a key reaches, with no error at build time or at run time.
		member = registry.dyd; table.Add(member.duq(), new dft(registry.dyd, ajcc));
		member = registry.eee; table.Add(member.duq(), new dft(registry.eee, ajcw));
		member = registry.eap; table.Add(member.duq(), new dft(registry.eap, ajgp));
		member = registry.edx; table.Add(member.duq(), new dft(registry.edx, aixh));
		member = registry.dxt; table.Add(member.duq(), new dft(registry.dxt, ajbq));
		member = registry.dxh; table.Add(member.duq(), new dft(registry.dxh, ajcy));
		member = registry.edj; table.Add(member.duq(), new dft(registry.edj, aiwb));
		member = registry.eab; table.Add(member.duq(), new dft(registry.eab, aiyj));
		member = registry.ebd; table.Add(member.duq(), new dft(registry.ebd, ajgc));
		member = registry.dys; table.Add(member.duq(), new dft(registry.dys, aizg));
		// The order of these Add calls does not affect lookups. It only decides which line throws
		// first when two members share a key.
		member = registry.dxk; table.Add(member.duq(), new dft(registry.dxk, ajgg));
		member = registry.ebr; table.Add(member.duq(), new dft(registry.ebr, ajhf));
		member = registry.eai; table.Add(member.duq(), new dft(registry.eai, ajav));
		member = registry.ecc; table.Add(member.duq(), new dft(registry.ecc, aiup));
		member = registry.eda; table.Add(member.duq(), new dft(registry.eda, aizr));
		member = registry.eem; table.Add(member.duq(), new dft(registry.eem, aixn));
		member = registry.ecv; table.Add(member.duq(), new dft(registry.ecv, ajab));
		member = registry.dxi; table.Add(member.duq(), new dft(registry.dxi, aiyh));
		member = registry.ebc; table.Add(member.duq(), new dft(registry.ebc, aiwr));
		member = registry.dzw; table.Add(member.duq(), new dft(registry.dzw, aizb));
		member = registry.eeb; table.Add(member.duq(), new dft(registry.eeb, ajfx));
		member = registry.ecz; table.Add(member.duq(), new dft(registry.ecz, ajbk));
		member = registry.dxn; table.Add(member.duq(), new dft(registry.dxn, ajdl));
		member = registry.eag; table.Add(member.duq(), new dft(registry.eag, ajfo));
		member = registry.ecr; table.Add(member.duq(), new dft(registry.ecr, ajcn));
		member = registry.eaj; table.Add(member.duq(), new dft(registry.eaj, aizv));
		member = registry.dzv; table.Add(member.duq(), new dft(registry.dzv, aiwe));
		member = registry.edo; table.Add(member.duq(), new dft(registry.edo, aivm));
		// Last entry that goes through the bc local. The value left in the local is not used after
		// this line.
		member = registry.dxd; table.Add(member.duq(), new dft(registry.dxd, ajgi));
		// From here on, duq() is called straight on the registry member. There is no local, so
		// these lines do not require conversion to bc. Duplicate keys still throw from Add, the
		// same as above.
		table.Add(registry.eeh.duq(), new dft(registry.eeh, aiya));
		table.Add(registry.eba.duq(), new dft(registry.eba, ajbm));
		table.Add(registry.eau.duq(), new dft(registry.eau, aivh));
		table.Add(registry.dyw.duq(), new dft(registry.dyw, ajbd));
		table.Add(registry.dxf.duq(), new dft(registry.dxf, ajcd));
		table.Add(registry.eas.duq(), new dft(registry.eas, aixo));
		table.Add(registry.dzd.duq(), new dft(registry.dzd, aiut));
		table.Add(registry.edh.duq(), new dft(registry.edh, ajci));
		table.Add(registry.dzc.duq(), new dft(registry.dzc, ajbr));
		table.Add(registry.dyv.duq(), new dft(registry.dyv, ajaq));
		table.Add(registry.edm.duq(), new dft(registry.edm, aiua));
		table.Add(registry.dzg.duq(), new dft(registry.dzg, aitt));
		table.Add(registry.dzx.duq(), new dft(registry.dzx, ajcu));
		table.Add(registry.dxv.duq(), new dft(registry.dxv, aivb));
		table.Add(registry.dza.duq(), new dft(registry.dza, ajez));
		table.Add(registry.dxr.duq(), new dft(registry.dxr, aivx));
		table.Add(registry.eah.duq(), new dft(registry.eah, ajgb));
		table.Add(registry.ead.duq(), new dft(registry.ead, aivy));
		table.Add(registry.dzt.duq(), new dft(registry.dzt, ajcx));
		table.Add(registry.eep.duq(), new dft(registry.eep, aiyv));
		table.Add(registry.dxa.duq(), new dft(registry.dxa, aiuz));
		table.Add(registry.ebk.duq(), new dft(registry.ebk, ajga));
		table.Add(registry.edz.duq(), new dft(registry.edz, ajhb));
		table.Add(registry.dzn.duq(), new dft(registry.dzn, ajaf));
		table.Add(registry.dxu.duq(), new dft(registry.dxu, aixx));
		table.Add(registry.dzl.duq(), new dft(registry.dzl, ajfd));
		table.Add(registry.dyg.duq(), new dft(registry.dyg, ajfr));
		table.Add(registry.eaq.duq(), new dft(registry.eaq, ajbp));
		table.Add(registry.ebe.duq(), new dft(registry.ebe, ajdr));
		table.Add(registry.ecn.duq(), new dft(registry.ecn, ajas));
		table.Add(registry.eck.duq(), new dft(registry.eck, ajev));
		// Adding a member means adding one line here. Its duq() value must differ from every other
		// key in the table, or the whole build fails at that line.
		table.Add(registry.dxz.duq(), new dft(registry.dxz, ajdw));
		table.Add(registry.dwu.duq(), new dft(registry.dwu, ajcz));
		table.Add(registry.dyy.duq(), new dft(registry.dyy, ajff));
		table.Add(registry.eco.duq(), new dft(registry.eco, ajbb));
		table.Add(registry.ebq.duq(), new dft(registry.ebq, aiwo));
		table.Add(registry.dwt.duq(), new dft(registry.dwt, aiwx));
		table.Add(registry.dxj.duq(), new dft(registry.dxj, ajet));
		table.Add(registry.eeg.duq(), new dft(registry.eeg, aity));
		table.Add(registry.ebm.duq(), new dft(registry.ebm, ajcl));
		table.Add(registry.dyl.duq(), new dft(registry.dyl, aiul));
		table.Add(registry.edk.duq(), new dft(registry.edk, aizu));
		table.Add(registry.ebp.duq(), new dft(registry.ebp, aizx));
		table.Add(registry.eec.duq(), new dft(registry.eec, ajeb));
		table.Add(registry.ecy.duq(), new dft(registry.ecy, aizm));
		table.Add(registry.edf.duq(), new dft(registry.edf, ajdq));
		table.Add(registry.eby.duq(), new dft(registry.eby, aiwn));
		table.Add(registry.dzs.duq(), new dft(registry.dzs, ajbw));
		table.Add(registry.eaz.duq(), new dft(registry.eaz, aiub));
		table.Add(registry.edb.duq(), new dft(registry.edb, ajgx));
		table.Add(registry.dzy.duq(), new dft(registry.dzy, ajac));
		table.Add(registry.dyp.duq(), new dft(registry.dyp, aius));
		table.Add(registry.ecj.duq(), new dft(registry.ecj, aive));
		table.Add(registry.dxl.duq(), new dft(registry.dxl, aiuf));
		table.Add(registry.dzh.duq(), new dft(registry.dzh, ajec));
		table.Add(registry.ecl.duq(), new dft(registry.ecl, aiyx));
		table.Add(registry.edu.duq(), new dft(registry.edu, aixj));
		table.Add(registry.dzq.duq(), new dft(registry.dzq, aiwz));
		table.Add(registry.dwz.duq(), new dft(registry.dwz, ajfb));
		table.Add(registry.dzf.duq(), new dft(registry.dzf, ajcv));
		table.Add(registry.ebv.duq(), new dft(registry.ebv, aixz));
		table.Add(registry.eeo.duq(), new dft(registry.eeo, aivc));
		table.Add(registry.edy.duq(), new dft(registry.edy, ajeu));
		table.Add(registry.ebo.duq(), new dft(registry.ebo, aixc));
		table.Add(registry.dzi.duq(), new dft(registry.dzi, aivj));
		table.Add(registry.ean.duq(), new dft(registry.ean, aixa));
		table.Add(registry.eav.duq(), new dft(registry.eav, aixv));
		table.Add(registry.dzo.duq(), new dft(registry.dzo, aizn));
		table.Add(registry.dxc.duq(), new dft(registry.dxc, ajhn));
		table.Add(registry.eao.duq(), new dft(registry.eao, aixk));
		table.Add(registry.dzr.duq(), new dft(registry.dzr, ajdu));
		// A missing or mistyped key is not caught here. Only a key that already exists makes Add
		// throw, so a member whose duq() yields an unexpected value is still stored, just under
		// that value.
		table.Add(registry.dws.duq(), new dft(registry.dws, aitu));
		table.Add(registry.eat.duq(), new dft(registry.eat, aiyt));
		table.Add(registry.ect.duq(), new dft(registry.ect, ajhi));
		table.Add(registry.ecw.duq(), new dft(registry.ecw, aixy));
		table.Add(registry.dyu.duq(), new dft(registry.dyu, ajeg));
		table.Add(registry.eel.duq(), new dft(registry.eel, ajdd));
		table.Add(registry.edp.duq(), new dft(registry.edp, aiuc));
		table.Add(registry.dxy.duq(), new dft(registry.dxy, aiyo));
		table.Add(registry.dzp.duq(), new dft(registry.dzp, aivo));
		table.Add(registry.dzb.duq(), new dft(registry.dzb, aiuu));
		table.Add(registry.edl.duq(), new dft(registry.edl, ajge));
		table.Add(registry.eej.duq(), new dft(registry.eej, ajfp));
		table.Add(registry.dyj.duq(), new dft(registry.dyj, ajba));
		table.Add(registry.ebz.duq(), new dft(registry.ebz, ajfj));
		table.Add(registry.eaw.duq(), new dft(registry.eaw, ajew));
		table.Add(registry.ebh.duq(), new dft(registry.ebh, aiwu));
		table.Add(registry.eak.duq(), new dft(registry.eak, ajat));
		table.Add(registry.edn.duq(), new dft(registry.edn, aivz));
		table.Add(registry.dzk.duq(), new dft(registry.dzk, aivp));
		table.Add(registry.eei.duq(), new dft(registry.eei, ajgj));
		table.Add(registry.ebl.duq(), new dft(registry.ebl, ajce));
		table.Add(registry.ebu.duq(), new dft(registry.ebu, aiwq));
		table.Add(registry.eek.duq(), new dft(registry.eek, aixi));
		table.Add(registry.eea.duq(), new dft(registry.eea, ajgn));
		table.Add(registry.dyo.duq(), new dft(registry.dyo, aixl));
		table.Add(registry.ebj.duq(), new dft(registry.ebj, aiyg));
		table.Add(registry.edw.duq(), new dft(registry.edw, aiym));
		table.Add(registry.dwl.duq(), new dft(registry.dwl, aizd));
		table.Add(registry.eed.duq(), new dft(registry.eed, ajes));
		table.Add(registry.dyz.duq(), new dft(registry.dyz, ajex));
		table.Add(registry.edq.duq(), new dft(registry.edq, ajdy));
		table.Add(registry.dym.duq(), new dft(registry.dym, ajcm));
		table.Add(registry.ecg.duq(), new dft(registry.ecg, aivg));
		table.Add(registry.ecu.duq(), new dft(registry.ecu, aiyl));
		table.Add(registry.ebf.duq(), new dft(registry.ebf, ajcb));
		table.Add(registry.eax.duq(), new dft(registry.eax, ajaa));
		table.Add(registry.eca.duq(), new dft(registry.eca, ajda));
		table.Add(registry.ede.duq(), new dft(registry.ede, ajha));
		table.Add(registry.ebs.duq(), new dft(registry.ebs, ajam));
		table.Add(registry.dyb.duq(), new dft(registry.dyb, ajgq));
		// Two lines may use the same method group without conflict, because only the keys must be
		// distinct. The dft values are separate objects either way.
		table.Add(registry.ecs.duq(), new dft(registry.ecs, ajcp));
		table.Add(registry.eac.duq(), new dft(registry.eac, ajfh));
		table.Add(registry.dxx.duq(), new dft(registry.dxx, ajhe));
		table.Add(registry.dwx.duq(), new dft(registry.dwx, aizz));
		table.Add(registry.dyc.duq(), new dft(registry.dyc, aixu));
		table.Add(registry.eam.duq(), new dft(registry.eam, aiyp));
		table.Add(registry.dww.duq(), new dft(registry.dww, aiur));
		table.Add(registry.een.duq(), new dft(registry.een, aiuq));
		table.Add(registry.eds.duq(), new dft(registry.eds, ajea));
		table.Add(registry.dyt.duq(), new dft(registry.dyt, ajdp));
		table.Add(registry.edt.duq(), new dft(registry.edt, aixm));
		table.Add(registry.dyq.duq(), new dft(registry.dyq, ajfm));
		table.Add(registry.ecm.duq(), new dft(registry.ecm, aizw));
		table.Add(registry.dwo.duq(), new dft(registry.dwo, ajdg));
		table.Add(registry.ecx.duq(), new dft(registry.ecx, aiwy));
		table.Add(registry.dwv.duq(), new dft(registry.dwv, ajcg));
		table.Add(registry.dxs.duq(), new dft(registry.dxs, ajaz));
		table.Add(registry.dya.duq(), new dft(registry.dya, ajek));
		table.Add(registry.dyn.duq(), new dft(registry.dyn, aium));
		table.Add(registry.eci.duq(), new dft(registry.eci, aivq));
		table.Add(registry.edg.duq(), new dft(registry.edg, aiue));
		table.Add(registry.ecq.duq(), new dft(registry.ecq, ajcq));
		table.Add(registry.edr.duq(), new dft(registry.edr, ajau));
		table.Add(registry.dyr.duq(), new dft(registry.dyr, ajbo));
		table.Add(registry.dxe.duq(), new dft(registry.dxe, ajdt));
		table.Add(registry.dze.duq(), new dft(registry.dze, aiyw));
		table.Add(registry.dxm.duq(), new dft(registry.dxm, aitw));
		table.Add(registry.dxw.duq(), new dft(registry.dxw, aiuy));
		table.Add(registry.dwq.duq(), new dft(registry.dwq, ajbi));
		table.Add(registry.ebg.duq(), new dft(registry.ebg, aizs));
		table.Add(registry.dwp.duq(), new dft(registry.dwp, ajej));
		table.Add(registry.ece.duq(), new dft(registry.ece, aivd));
		table.Add(registry.edi.duq(), new dft(registry.edi, ajfc));
		table.Add(registry.dxg.duq(), new dft(registry.dxg, aixd));
		table.Add(registry.dzz.duq(), new dft(registry.dzz, ajdf));
		table.Add(registry.dxp.duq(), new dft(registry.dxp, ajfz));
		table.Add(registry.eeq.duq(), new dft(registry.eeq, aixg));
		table.Add(registry.ear.duq(), new dft(registry.ear, ajgu));
		table.Add(registry.dzj.duq(), new dft(registry.dzj, aiws));
		table.Add(registry.ebi.duq(), new dft(registry.ebi, ajel));
		// Each dft is created once, here. Later lookups with the same key get back this same
		// object for as long as the returned dictionary is kept.
		table.Add(registry.dwm.duq(), new dft(registry.dwm, ajay));
		table.Add(registry.ecf.duq(), new dft(registry.ecf, ajdj));
		table.Add(registry.edd.duq(), new dft(registry.edd, ajak));
		table.Add(registry.edv.duq(), new dft(registry.edv, ajco));
		table.Add(registry.ebx.duq(), new dft(registry.ebx, aiwj));
		table.Add(registry.ebt.duq(), new dft(registry.ebt, ajdz));
		table.Add(registry.dyf.duq(), new dft(registry.dyf, aiui));
		table.Add(registry.eer.duq(), new dft(registry.eer, aiwt));
		table.Add(registry.ebb.duq(), new dft(registry.ebb, ajei));
		table.Add(registry.dxo.duq(), new dft(registry.dxo, aixt));
		table.Add(registry.dyx.duq(), new dft(registry.dyx, ajfn));
		table.Add(registry.eaf.duq(), new dft(registry.eaf, aiyc));
		table.Add(registry.eef.duq(), new dft(registry.eef, aiva));
		table.Add(registry.dwr.duq(), new dft(registry.dwr, ajey));
		table.Add(registry.dzu.duq(), new dft(registry.dzu, aitv));
		table.Add(registry.dyh.duq(), new dft(registry.dyh, aiyu));
		table.Add(registry.dye.duq(), new dft(registry.dye, aivt));
		table.Add(registry.ebn.duq(), new dft(registry.ebn, aiwi));
		// Last of the block before the eay entry. Moving the eay line elsewhere in the list
		// changes nothing except which line reports a clash.
		table.Add(registry.edc.duq(), new dft(registry.edc, ajfl));
		// This item is stored only in its own entry. Keys come from duq() alone, so the keys of
		// dzm and eay must still differ, or Add throws here.
		table.Add(registry.eay.duq(), new dft(registry.eay, ajfw));
		table.Add(registry.dxb.duq(), new dft(registry.dxb, ajgo));
		table.Add(registry.ech.duq(), new dft(registry.ech, aiyq));
		table.Add(registry.ecp.duq(), new dft(registry.ecp, ajen));
		table.Add(registry.ees.duq(), new dft(registry.ees, ajgv));
		// The caller gets sole ownership of a fully built table. Looking up a key that no member
		// produced fails as with any Dictionary: the indexer throws KeyNotFoundException and
		// TryGetValue returns false.
		return table;
	}
}
