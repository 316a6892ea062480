/*
 * Builds a table that maps an integer key to a dft entry, getting each key by calling dxe() on a
 * member of the symbols argument, and builds each entry from that same member plus a dfx delegate
 * bound to a static method. The single method here does all the work: it allocates the dictionary,
 * adds 205 entries one by one, and returns the filled table. It reads and writes no fields, so
 * each call is independent and returns a new dictionary. Every key must be distinct, because
 * Dictionary.Add throws on a duplicate and the table is then never returned.
 */
using System.Collections.Generic;

internal sealed partial class dje_qFP3235MKAN28MAFTJCU2UYC9PHUGBMXC8X3WGENJ7DH8NN7Z5VNQ_ejd
{
    /// <summary>
    /// Precondition: symbols must not be null, since its first member is read before anything else.
    /// Each member read here must also be non-null, because dxe() is called on it. If any read,
    /// dxe() call or Add throws, the partly filled dictionary is dropped and the exception reaches
    /// the caller. The caller therefore gets either the whole table or none of it.
    /// </summary>
    private static Dictionary<int, dft> aiuk(t symbols)
    {
        // The capacity of 256 is above the 205 entries added below, so the dictionary never has to
        // grow and rehash while it is filled; 51 slots remain before the first resize. Adding more
        // than 256 entries would still work, but would trigger a resize.
        Dictionary<int, dft> handlers = new Dictionary<int, dft>(256);
        // symbol holds the member whose key is being computed, and it is reassigned before each of
        // the first 30 Add calls. The key comes from this local, while the dft receives a second
        // read of the same member, so key and entry both refer to one member of symbols.
        ap symbol = symbols.doh;
        // Every entry has the same shape: the key comes from dxe() and the value is built from the
        // member plus a dfx wrapping a method group. Because aiuk is static, each of these method
        // groups must name a static method. The delegates therefore carry no instance and share no
        // object state.
        handlers.Add(symbol.dxe(), new dft(symbols.doh, new dfx(aiuh)));
        symbol = symbols.dne;
        // Insertion order matters only when something fails. If dne.dxe() returned the same
        // integer as doh.dxe(), this Add would throw ArgumentException and no later entry would be
        // added. Successful lookups do not depend on the order of these calls.
        handlers.Add(symbol.dxe(), new dft(symbols.dne, new dfx(aiwt)));
        symbol = symbols.dko;
        // Worked trace: if dko.dxe() returns some k, then after this line handlers[k] holds a dft
        // built from dko and a delegate to ajgn, and the dictionary holds 3 entries.
        handlers.Add(symbol.dxe(), new dft(symbols.dko, new dfx(ajgn)));
        symbol = symbols.dke;
        handlers.Add(symbol.dxe(), new dft(symbols.dke, new dfx(ajho)));
        symbol = symbols.dld;
        handlers.Add(symbol.dxe(), new dft(symbols.dld, new dfx(ajhd)));
        symbol = symbols.dli;
        handlers.Add(symbol.dxe(), new dft(symbols.dli, new dfx(ajfz)));
        symbol = symbols.drz;
        handlers.Add(symbol.dxe(), new dft(symbols.drz, new dfx(ajbr)));
        symbol = symbols.dsd;
        handlers.Add(symbol.dxe(), new dft(symbols.dsd, new dfx(aizm)));
        symbol = symbols.dou;
        handlers.Add(symbol.dxe(), new dft(symbols.dou, new dfx(aixm)));
        symbol = symbols.dkn;
        handlers.Add(symbol.dxe(), new dft(symbols.dkn, new dfx(aixr)));
        symbol = symbols.doo;
        // After this Add the count is 11; each pair of lines in this block adds exactly one entry.
        handlers.Add(symbol.dxe(), new dft(symbols.doo, new dfx(aivy)));
        symbol = symbols.dri;
        handlers.Add(symbol.dxe(), new dft(symbols.dri, new dfx(aiwz)));
        symbol = symbols.dnm;
        handlers.Add(symbol.dxe(), new dft(symbols.dnm, new dfx(aiuz)));
        symbol = symbols.dow;
        handlers.Add(symbol.dxe(), new dft(symbols.dow, new dfx(aiwy)));
        symbol = symbols.drr;
        handlers.Add(symbol.dxe(), new dft(symbols.drr, new dfx(ajcf)));
        symbol = symbols.drc;
        handlers.Add(symbol.dxe(), new dft(symbols.drc, new dfx(ajfm)));
        symbol = symbols.dnh;
        handlers.Add(symbol.dxe(), new dft(symbols.dnh, new dfx(ajdd)));
        symbol = symbols.drb;
        handlers.Add(symbol.dxe(), new dft(symbols.drb, new dfx(ajeo)));
        symbol = symbols.dmg;
        handlers.Add(symbol.dxe(), new dft(symbols.dmg, new dfx(ajde)));
        symbol = symbols.dry;
        handlers.Add(symbol.dxe(), new dft(symbols.dry, new dfx(ajbo)));
        symbol = symbols.dmr;
        handlers.Add(symbol.dxe(), new dft(symbols.dmr, new dfx(ajco)));
        symbol = symbols.dpz;
        handlers.Add(symbol.dxe(), new dft(symbols.dpz, new dfx(aiws)));
        symbol = symbols.doj;
        handlers.Add(symbol.dxe(), new dft(symbols.doj, new dfx(aixq)));
        symbol = symbols.dkl;
        handlers.Add(symbol.dxe(), new dft(symbols.dkl, new dfx(ajft)));
        symbol = symbols.dpg;
        handlers.Add(symbol.dxe(), new dft(symbols.dpg, new dfx(ajfw)));
        symbol = symbols.dmt;
        handlers.Add(symbol.dxe(), new dft(symbols.dmt, new dfx(ajex)));
        symbol = symbols.dmd;
        handlers.Add(symbol.dxe(), new dft(symbols.dmd, new dfx(ajbt)));
        symbol = symbols.dll;
        handlers.Add(symbol.dxe(), new dft(symbols.dll, new dfx(aiuu)));
        symbol = symbols.dny;
        handlers.Add(symbol.dxe(), new dft(symbols.dny, new dfx(ajdb)));
        // The last use of the local-variable form; the Add below brings the count to 30.
        symbol = symbols.dpa;
        handlers.Add(symbol.dxe(), new dft(symbols.dpa, new dfx(ajam)));
        // From here each member is read twice inline instead of through symbol, which gives the
        // same key and value with no local. 175 entries follow in this form, for 205 in total.
        handlers.Add(symbols.dlg.dxe(), new dft(symbols.dlg, new dfx(ajga)));
        handlers.Add(symbols.dkq.dxe(), new dft(symbols.dkq, new dfx(ajbi)));
        handlers.Add(symbols.dox.dxe(), new dft(symbols.dox, new dfx(aiwx)));
        handlers.Add(symbols.dpw.dxe(), new dft(symbols.dpw, new dfx(ajgw)));
        handlers.Add(symbols.dpc.dxe(), new dft(symbols.dpc, new dfx(aivl)));
        handlers.Add(symbols.dro.dxe(), new dft(symbols.dro, new dfx(aitv)));
        handlers.Add(symbols.dkc.dxe(), new dft(symbols.dkc, new dfx(aiva)));
        handlers.Add(symbols.dlx.dxe(), new dft(symbols.dlx, new dfx(aizk)));
        handlers.Add(symbols.dra.dxe(), new dft(symbols.dra, new dfx(aiux)));
        handlers.Add(symbols.dpi.dxe(), new dft(symbols.dpi, new dfx(ajgb)));
        handlers.Add(symbols.dov.dxe(), new dft(symbols.dov, new dfx(ajfa)));
        handlers.Add(symbols.dos.dxe(), new dft(symbols.dos, new dfx(ajdw)));
        handlers.Add(symbols.dmw.dxe(), new dft(symbols.dmw, new dfx(ajdt)));
        handlers.Add(symbols.dqb.dxe(), new dft(symbols.dqb, new dfx(ajec)));
        handlers.Add(symbols.dnn.dxe(), new dft(symbols.dnn, new dfx(ajdp)));
        handlers.Add(symbols.drv.dxe(), new dft(symbols.drv, new dfx(aivb)));
        handlers.Add(symbols.dof.dxe(), new dft(symbols.dof, new dfx(ajbm)));
        handlers.Add(symbols.dnx.dxe(), new dft(symbols.dnx, new dfx(ajbe)));
        handlers.Add(symbols.doc.dxe(), new dft(symbols.doc, new dfx(aixg)));
        handlers.Add(symbols.dkj.dxe(), new dft(symbols.dkj, new dfx(aixn)));
        handlers.Add(symbols.dnb.dxe(), new dft(symbols.dnb, new dfx(aiwc)));
        handlers.Add(symbols.dsc.dxe(), new dft(symbols.dsc, new dfx(ajdf)));
        handlers.Add(symbols.drs.dxe(), new dft(symbols.drs, new dfx(aiyt)));
        handlers.Add(symbols.dlt.dxe(), new dft(symbols.dlt, new dfx(aiwd)));
        handlers.Add(symbols.dlm.dxe(), new dft(symbols.dlm, new dfx(aiwh)));
        handlers.Add(symbols.dpt.dxe(), new dft(symbols.dpt, new dfx(ajct)));
        handlers.Add(symbols.dnp.dxe(), new dft(symbols.dnp, new dfx(ajar)));
        handlers.Add(symbols.dlv.dxe(), new dft(symbols.dlv, new dfx(ajap)));
        handlers.Add(symbols.dqw.dxe(), new dft(symbols.dqw, new dfx(aizy)));
        handlers.Add(symbols.dkh.dxe(), new dft(symbols.dkh, new dfx(ajey)));
        handlers.Add(symbols.doq.dxe(), new dft(symbols.doq, new dfx(ajfd)));
        // When adding a line, the member passed to dxe() and the member passed to dft must be the
        // same one. Pairing one member's key with another member's entry would make a lookup
        // return a dft whose stored member does not match the key used to find it.
        handlers.Add(symbols.dpv.dxe(), new dft(symbols.dpv, new dfx(aivj)));
        handlers.Add(symbols.dql.dxe(), new dft(symbols.dql, new dfx(ajep)));
        handlers.Add(symbols.drm.dxe(), new dft(symbols.drm, new dfx(ajav)));
        handlers.Add(symbols.dog.dxe(), new dft(symbols.dog, new dfx(aizd)));
        handlers.Add(symbols.dod.dxe(), new dft(symbols.dod, new dfx(aizs)));
        handlers.Add(symbols.dla.dxe(), new dft(symbols.dla, new dfx(ajgh)));
        handlers.Add(symbols.dpy.dxe(), new dft(symbols.dpy, new dfx(ajae)));
        handlers.Add(symbols.dpx.dxe(), new dft(symbols.dpx, new dfx(aiui)));
        handlers.Add(symbols.dnf.dxe(), new dft(symbols.dnf, new dfx(ajag)));
        handlers.Add(symbols.dqy.dxe(), new dft(symbols.dqy, new dfx(aivq)));
        handlers.Add(symbols.dob.dxe(), new dft(symbols.dob, new dfx(aivk)));
        handlers.Add(symbols.dqu.dxe(), new dft(symbols.dqu, new dfx(ajfo)));
        handlers.Add(symbols.dsb.dxe(), new dft(symbols.dsb, new dfx(aivh)));
        handlers.Add(symbols.dqo.dxe(), new dft(symbols.dqo, new dfx(aizj)));
        handlers.Add(symbols.dqi.dxe(), new dft(symbols.dqi, new dfx(aiyi)));
        handlers.Add(symbols.dlu.dxe(), new dft(symbols.dlu, new dfx(ajhi)));
        handlers.Add(symbols.drx.dxe(), new dft(symbols.drx, new dfx(ajfl)));
        handlers.Add(symbols.dmj.dxe(), new dft(symbols.dmj, new dfx(ajdg)));
        handlers.Add(symbols.dmv.dxe(), new dft(symbols.dmv, new dfx(ajgs)));
        handlers.Add(symbols.drn.dxe(), new dft(symbols.drn, new dfx(aizw)));
        // This is the 82nd entry. If dpb.dxe() threw here, the 81 entries already added would be
        // lost with the dictionary, since it is only reachable through the local until the return.
        handlers.Add(symbols.dpb.dxe(), new dft(symbols.dpb, new dfx(aixe)));
        handlers.Add(symbols.dnq.dxe(), new dft(symbols.dnq, new dfx(aizl)));
        handlers.Add(symbols.dmh.dxe(), new dft(symbols.dmh, new dfx(ajfc)));
        handlers.Add(symbols.dqv.dxe(), new dft(symbols.dqv, new dfx(aivs)));
        handlers.Add(symbols.dol.dxe(), new dft(symbols.dol, new dfx(ajbl)));
        handlers.Add(symbols.dqj.dxe(), new dft(symbols.dqj, new dfx(ajeq)));
        handlers.Add(symbols.dqr.dxe(), new dft(symbols.dqr, new dfx(aiuv)));
        handlers.Add(symbols.dna.dxe(), new dft(symbols.dna, new dfx(aiyo)));
        handlers.Add(symbols.dkx.dxe(), new dft(symbols.dkx, new dfx(aiyc)));
        handlers.Add(symbols.dnr.dxe(), new dft(symbols.dnr, new dfx(ajfi)));
        handlers.Add(symbols.dnc.dxe(), new dft(symbols.dnc, new dfx(ajge)));
        handlers.Add(symbols.dkb.dxe(), new dft(symbols.dkb, new dfx(ajbk)));
        handlers.Add(symbols.dpo.dxe(), new dft(symbols.dpo, new dfx(aizo)));
        handlers.Add(symbols.dkm.dxe(), new dft(symbols.dkm, new dfx(aiue)));
        handlers.Add(symbols.dqf.dxe(), new dft(symbols.dqf, new dfx(aize)));
        handlers.Add(symbols.dse.dxe(), new dft(symbols.dse, new dfx(aivc)));
        handlers.Add(symbols.doe.dxe(), new dft(symbols.doe, new dfx(aiyd)));
        handlers.Add(symbols.dkz.dxe(), new dft(symbols.dkz, new dfx(aiwf)));
        handlers.Add(symbols.dqa.dxe(), new dft(symbols.dqa, new dfx(aizf)));
        handlers.Add(symbols.dok.dxe(), new dft(symbols.dok, new dfx(aive)));
        handlers.Add(symbols.dkk.dxe(), new dft(symbols.dkk, new dfx(ajaf)));
        handlers.Add(symbols.dot.dxe(), new dft(symbols.dot, new dfx(ajgy)));
        handlers.Add(symbols.dmf.dxe(), new dft(symbols.dmf, new dfx(ajfe)));
        handlers.Add(symbols.drg.dxe(), new dft(symbols.drg, new dfx(ajcc)));
        handlers.Add(symbols.dms.dxe(), new dft(symbols.dms, new dfx(aivu)));
        handlers.Add(symbols.dpl.dxe(), new dft(symbols.dpl, new dfx(ajdu)));
        handlers.Add(symbols.dkt.dxe(), new dft(symbols.dkt, new dfx(aixp)));
        handlers.Add(symbols.dky.dxe(), new dft(symbols.dky, new dfx(ajcp)));
        handlers.Add(symbols.dqe.dxe(), new dft(symbols.dqe, new dfx(aivf)));
        handlers.Add(symbols.dmo.dxe(), new dft(symbols.dmo, new dfx(aivn)));
        handlers.Add(symbols.dpn.dxe(), new dft(symbols.dpn, new dfx(ajai)));
        handlers.Add(symbols.dml.dxe(), new dft(symbols.dml, new dfx(aius)));
        handlers.Add(symbols.dru.dxe(), new dft(symbols.dru, new dfx(aizz)));
        handlers.Add(symbols.dlr.dxe(), new dft(symbols.dlr, new dfx(ajaw)));
        handlers.Add(symbols.dlj.dxe(), new dft(symbols.dlj, new dfx(ajgd)));
        handlers.Add(symbols.drh.dxe(), new dft(symbols.drh, new dfx(ajed)));
        handlers.Add(symbols.dqc.dxe(), new dft(symbols.dqc, new dfx(aiyp)));
        handlers.Add(symbols.dqt.dxe(), new dft(symbols.dqt, new dfx(aiww)));
        handlers.Add(symbols.dsg.dxe(), new dft(symbols.dsg, new dfx(ajao)));
        handlers.Add(symbols.doz.dxe(), new dft(symbols.doz, new dfx(aiyr)));
        // Keys are not range-checked here: Dictionary<int, dft> accepts any int, including zero
        // and negatives, so the only rule on a key is that it differs from every other key in this
        // list.
        handlers.Add(symbols.drj.dxe(), new dft(symbols.drj, new dfx(ajda)));
        handlers.Add(symbols.dpp.dxe(), new dft(symbols.dpp, new dfx(aiul)));
        handlers.Add(symbols.dlw.dxe(), new dft(symbols.dlw, new dfx(ajah)));
        handlers.Add(symbols.dre.dxe(), new dft(symbols.dre, new dfx(ajbu)));
        handlers.Add(symbols.dsf.dxe(), new dft(symbols.dsf, new dfx(ajee)));
        handlers.Add(symbols.dor.dxe(), new dft(symbols.dor, new dfx(ajhp)));
        handlers.Add(symbols.dnw.dxe(), new dft(symbols.dnw, new dfx(ajgx)));
        handlers.Add(symbols.dmk.dxe(), new dft(symbols.dmk, new dfx(ajab)));
        handlers.Add(symbols.dlz.dxe(), new dft(symbols.dlz, new dfx(aiuq)));
        handlers.Add(symbols.drk.dxe(), new dft(symbols.drk, new dfx(ajbx)));
        handlers.Add(symbols.dpf.dxe(), new dft(symbols.dpf, new dfx(ajbw)));
        handlers.Add(symbols.drl.dxe(), new dft(symbols.drl, new dfx(aixw)));
        handlers.Add(symbols.dlo.dxe(), new dft(symbols.dlo, new dfx(aizg)));
        handlers.Add(symbols.dop.dxe(), new dft(symbols.dop, new dfx(ajcn)));
        handlers.Add(symbols.dnt.dxe(), new dft(symbols.dnt, new dfx(aiyg)));
        handlers.Add(symbols.dqq.dxe(), new dft(symbols.dqq, new dfx(aivm)));
        handlers.Add(symbols.dle.dxe(), new dft(symbols.dle, new dfx(ajdy)));
        handlers.Add(symbols.dmi.dxe(), new dft(symbols.dmi, new dfx(ajci)));
        handlers.Add(symbols.dmu.dxe(), new dft(symbols.dmu, new dfx(aiwr)));
        handlers.Add(symbols.doa.dxe(), new dft(symbols.doa, new dfx(ajeb)));
        // Removing a line leaves that member's key absent from the returned table, because this
        // method adds nothing except these listed entries.
        handlers.Add(symbols.dmp.dxe(), new dft(symbols.dmp, new dfx(ajhk)));
        handlers.Add(symbols.dqs.dxe(), new dft(symbols.dqs, new dfx(ajba)));
        handlers.Add(symbols.dps.dxe(), new dft(symbols.dps, new dfx(aiuj)));
        handlers.Add(symbols.dpj.dxe(), new dft(symbols.dpj, new dfx(ajbv)));
        handlers.Add(symbols.dku.dxe(), new dft(symbols.dku, new dfx(aivp)));
        handlers.Add(symbols.drw.dxe(), new dft(symbols.drw, new dfx(aiyj)));
        handlers.Add(symbols.dpu.dxe(), new dft(symbols.dpu, new dfx(aity)));
        handlers.Add(symbols.dns.dxe(), new dft(symbols.dns, new dfx(aixi)));
        handlers.Add(symbols.don.dxe(), new dft(symbols.don, new dfx(aixo)));
        handlers.Add(symbols.dkd.dxe(), new dft(symbols.dkd, new dfx(ajgu)));
        handlers.Add(symbols.dkw.dxe(), new dft(symbols.dkw, new dfx(aiyk)));
        handlers.Add(symbols.drp.dxe(), new dft(symbols.drp, new dfx(ajfn)));
        handlers.Add(symbols.dka.dxe(), new dft(symbols.dka, new dfx(ajet)));
        handlers.Add(symbols.dlh.dxe(), new dft(symbols.dlh, new dfx(aizu)));
        handlers.Add(symbols.dqd.dxe(), new dft(symbols.dqd, new dfx(ajay)));
        handlers.Add(symbols.dnk.dxe(), new dft(symbols.dnk, new dfx(ajbz)));
        handlers.Add(symbols.dni.dxe(), new dft(symbols.dni, new dfx(ajbn)));
        handlers.Add(symbols.dnd.dxe(), new dft(symbols.dnd, new dfx(ajdc)));
        handlers.Add(symbols.dlk.dxe(), new dft(symbols.dlk, new dfx(ajdz)));
        handlers.Add(symbols.dqp.dxe(), new dft(symbols.dqp, new dfx(ajbp)));
        // Each line allocates a new dfx and a new dft at once, even for entries that may never be
        // looked up. The full table therefore costs 205 delegate and 205 entry allocations per
        // call.
        handlers.Add(symbols.dpd.dxe(), new dft(symbols.dpd, new dfx(aiya)));
        handlers.Add(symbols.dqx.dxe(), new dft(symbols.dqx, new dfx(ajbg)));
        handlers.Add(symbols.dmm.dxe(), new dft(symbols.dmm, new dfx(aizi)));
        handlers.Add(symbols.dkg.dxe(), new dft(symbols.dkg, new dfx(ajbd)));
        handlers.Add(symbols.dsa.dxe(), new dft(symbols.dsa, new dfx(ajfh)));
        handlers.Add(symbols.dki.dxe(), new dft(symbols.dki, new dfx(aizv)));
        handlers.Add(symbols.dpq.dxe(), new dft(symbols.dpq, new dfx(ajha)));
        handlers.Add(symbols.dng.dxe(), new dft(symbols.dng, new dfx(aiwe)));
        handlers.Add(symbols.dpm.dxe(), new dft(symbols.dpm, new dfx(ajfj)));
        handlers.Add(symbols.dnl.dxe(), new dft(symbols.dnl, new dfx(aiye)));
        handlers.Add(symbols.drq.dxe(), new dft(symbols.drq, new dfx(aiut)));
        handlers.Add(symbols.dnz.dxe(), new dft(symbols.dnz, new dfx(aiwk)));
        handlers.Add(symbols.dkp.dxe(), new dft(symbols.dkp, new dfx(aixl)));
        handlers.Add(symbols.dln.dxe(), new dft(symbols.dln, new dfx(aiuy)));
        handlers.Add(symbols.dlp.dxe(), new dft(symbols.dlp, new dfx(ajef)));
        handlers.Add(symbols.dkr.dxe(), new dft(symbols.dkr, new dfx(ajfb)));
        handlers.Add(symbols.dpe.dxe(), new dft(symbols.dpe, new dfx(aiwl)));
        handlers.Add(symbols.dnu.dxe(), new dft(symbols.dnu, new dfx(ajew)));
        handlers.Add(symbols.dkf.dxe(), new dft(symbols.dkf, new dfx(aiza)));
        handlers.Add(symbols.dkv.dxe(), new dft(symbols.dkv, new dfx(aiwm)));
        // Enumerating the returned dictionary yields these pairs, but Dictionary does not document
        // its enumeration order. Code that walks the table should not rely on that order matching
        // the order of these lines.
        handlers.Add(symbols.dqz.dxe(), new dft(symbols.dqz, new dfx(ajgf)));
        handlers.Add(symbols.dno.dxe(), new dft(symbols.dno, new dfx(ajgc)));
        handlers.Add(symbols.dmq.dxe(), new dft(symbols.dmq, new dfx(aitw)));
        handlers.Add(symbols.dqg.dxe(), new dft(symbols.dqg, new dfx(aiup)));
        handlers.Add(symbols.dlb.dxe(), new dft(symbols.dlb, new dfx(aiug)));
        handlers.Add(symbols.dly.dxe(), new dft(symbols.dly, new dfx(aivx)));
        handlers.Add(symbols.doi.dxe(), new dft(symbols.doi, new dfx(ajen)));
        handlers.Add(symbols.dqh.dxe(), new dft(symbols.dqh, new dfx(aizc)));
        handlers.Add(symbols.dqm.dxe(), new dft(symbols.dqm, new dfx(ajfk)));
        handlers.Add(symbols.djz.dxe(), new dft(symbols.djz, new dfx(aiwp)));
        handlers.Add(symbols.dph.dxe(), new dft(symbols.dph, new dfx(aixz)));
        handlers.Add(symbols.dqk.dxe(), new dft(symbols.dqk, new dfx(ajfx)));
        handlers.Add(symbols.dlq.dxe(), new dft(symbols.dlq, new dfx(ajac)));
        handlers.Add(symbols.dmy.dxe(), new dft(symbols.dmy, new dfx(ajfu)));
        handlers.Add(symbols.dme.dxe(), new dft(symbols.dme, new dfx(ajgv)));
        handlers.Add(symbols.dpk.dxe(), new dft(symbols.dpk, new dfx(ajau)));
        handlers.Add(symbols.dom.dxe(), new dft(symbols.dom, new dfx(ajad)));
        handlers.Add(symbols.dpr.dxe(), new dft(symbols.dpr, new dfx(ajgj)));
        handlers.Add(symbols.dqn.dxe(), new dft(symbols.dqn, new dfx(aixd)));
        handlers.Add(symbols.dlc.dxe(), new dft(symbols.dlc, new dfx(aiyn)));
        handlers.Add(symbols.dlf.dxe(), new dft(symbols.dlf, new dfx(ajds)));
        handlers.Add(symbols.dks.dxe(), new dft(symbols.dks, new dfx(aiub)));
        handlers.Add(symbols.dnv.dxe(), new dft(symbols.dnv, new dfx(ajdl)));
        // The final entry; after it the dictionary holds 205 entries, still below the initial
        // capacity of 256.
        handlers.Add(symbols.dmn.dxe(), new dft(symbols.dmn, new dfx(ajea)));
        // Nothing is cached, so each call builds all 205 entries and every dft and dfx again. A
        // caller that needs the table more than once has to keep the returned reference itself.
        return handlers;
    }
}
