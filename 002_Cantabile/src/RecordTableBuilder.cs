/*
 * Builds an int-keyed lookup table from one SourceRecord. For each field named in the method, it
 * calls that field's eot() to get the key and stores a new Entry that pairs the field with a
 * provider from a SharedProviders slot. The slots are filled lazily with ??=, so providers are
 * built on the first call and reused by every later call, while the dictionary and every Entry are
 * new each time. Keys must be distinct within one record: Dictionary.Add throws on a repeat, and
 * the half-built table is then never returned.
 */
using System.Collections.Generic;

internal sealed partial class RecordTableBuilder
{
    /// <summary>
    /// The only state kept between calls is the set of SharedProviders slots this method fills,
    /// reached through the type name. If record is null, the first field read on the next Add line
    /// throws NullReferenceException. That read happens before any slot is touched, so a null
    /// record leaves every slot as it was. The caller owns the returned dictionary outright, since
    /// nothing else keeps a reference to it.
    /// </summary>
    private static Dictionary<int, Entry> BuildEntries(SourceRecord record)
    {
        // The method makes 205 Add calls and the capacity is 256, so the table is sized once and
        // does not grow or rehash while it is filled. If lines are added beyond 256, the method
        // still works, but the dictionary resizes partway through.
        var entries = new Dictionary<int, Entry>(256);
        // On the first call, Slot060 is null, so new(ajhx) builds a provider, stores it in Slot060
        // and passes it to the Entry. On a second call, Slot060 already holds that object, so the
        // new is skipped and both calls' Entry objects share one provider. C# evaluates the
        // arguments left to right, so record.ejh.eot() is computed before the provider or the
        // Entry is created.
        entries.Add(record.ejh.eot(), new Entry(record.ejh, SharedProviders.Slot060 ??= new(ajhx)));
        // This shows what happens with a repeated key. Suppose record.ehy.eot() returns the same
        // int as record.ejh.eot() did on the line above. All arguments are evaluated before Add
        // runs, so Slot137 is assigned first and Add then throws ArgumentException. Slots named on
        // later lines stay as they were, and the next call finds Slot060 and Slot137 already
        // filled.
        entries.Add(record.ehy.eot(), new Entry(record.ehy, SharedProviders.Slot137 ??= new(ajri)));
        entries.Add(record.eih.eot(), new Entry(record.eih, SharedProviders.Slot149 ??= new(ajgr)));
        entries.Add(record.ehe.eot(), new Entry(record.ehe, SharedProviders.Slot201 ??= new(ajhr)));
        entries.Add(record.eju.eot(), new Entry(record.eju, SharedProviders.Slot065 ??= new(ajls)));
        entries.Add(record.eja.eot(), new Entry(record.eja, SharedProviders.Slot143 ??= new(ajer)));
        entries.Add(record.eeq.eot(), new Entry(record.eeq, SharedProviders.Slot133 ??= new(ajli)));
        entries.Add(record.efr.eot(), new Entry(record.efr, SharedProviders.Slot006 ??= new(ajey)));
        entries.Add(record.ehc.eot(), new Entry(record.ehc, SharedProviders.Slot174 ??= new(ajgx)));
        entries.Add(record.ehf.eot(), new Entry(record.ehf, SharedProviders.Slot032 ??= new(ajen)));
        entries.Add(record.ehh.eot(), new Entry(record.ehh, SharedProviders.Slot007 ??= new(ajig)));
        entries.Add(record.ekk.eot(), new Entry(record.ekk, SharedProviders.Slot166 ??= new(ajet)));
        entries.Add(record.elp.eot(), new Entry(record.elp, SharedProviders.Slot072 ??= new(ajpe)));
        entries.Add(record.edw.eot(), new Entry(record.edw, SharedProviders.Slot126 ??= new(ajlg)));
        entries.Add(record.eia.eot(), new Entry(record.eia, SharedProviders.Slot205 ??= new(ajmy)));
        entries.Add(record.eix.eot(), new Entry(record.eix, SharedProviders.Slot073 ??= new(ajhp)));
        entries.Add(record.ela.eot(), new Entry(record.ela, SharedProviders.Slot027 ??= new(ajrg)));
        entries.Add(record.efc.eot(), new Entry(record.efc, SharedProviders.Slot152 ??= new(ajmt)));
        entries.Add(record.eil.eot(), new Entry(record.eil, SharedProviders.Slot182 ??= new(ajgb)));
        entries.Add(record.ekp.eot(), new Entry(record.ekp, SharedProviders.Slot118 ??= new(ajel)));
        entries.Add(record.ekd.eot(), new Entry(record.ekd, SharedProviders.Slot140 ??= new(ajnm)));
        // Each line alone fixes the link between a field, the slot it reads and the constructor
        // argument used to fill that slot. Moving a line changes only the order of the Add calls
        // and of the first-call constructions. It does not change which provider an Entry
        // receives.
        entries.Add(record.eij.eot(), new Entry(record.eij, SharedProviders.Slot069 ??= new(ajfa)));
        entries.Add(record.ejr.eot(), new Entry(record.ejr, SharedProviders.Slot128 ??= new(ajma)));
        entries.Add(record.eee.eot(), new Entry(record.eee, SharedProviders.Slot025 ??= new(ajqz)));
        entries.Add(record.ekw.eot(), new Entry(record.ekw, SharedProviders.Slot053 ??= new(ajft)));
        entries.Add(record.ejq.eot(), new Entry(record.ejq, SharedProviders.Slot096 ??= new(ajfo)));
        entries.Add(record.ehr.eot(), new Entry(record.ehr, SharedProviders.Slot136 ??= new(ajgl)));
        entries.Add(record.ego.eot(), new Entry(record.ego, SharedProviders.Slot049 ??= new(ajkr)));
        entries.Add(record.edz.eot(), new Entry(record.edz, SharedProviders.Slot124 ??= new(ajle)));
        entries.Add(record.ekq.eot(), new Entry(record.ekq, SharedProviders.Slot132 ??= new(ajof)));
        entries.Add(record.eif.eot(), new Entry(record.eif, SharedProviders.Slot141 ??= new(ajll)));
        entries.Add(record.elq.eot(), new Entry(record.elq, SharedProviders.Slot153 ??= new(ajge)));
        entries.Add(record.elf.eot(), new Entry(record.elf, SharedProviders.Slot002 ??= new(ajmm)));
        entries.Add(record.eii.eot(), new Entry(record.eii, SharedProviders.Slot039 ??= new(ajpt)));
        entries.Add(record.elj.eot(), new Entry(record.elj, SharedProviders.Slot173 ??= new(ajpy)));
        entries.Add(record.eeh.eot(), new Entry(record.eeh, SharedProviders.Slot019 ??= new(ajlm)));
        entries.Add(record.eks.eot(), new Entry(record.eks, SharedProviders.Slot123 ??= new(ajja)));
        entries.Add(record.eeb.eot(), new Entry(record.eeb, SharedProviders.Slot058 ??= new(ajjb)));
        entries.Add(record.eeu.eot(), new Entry(record.eeu, SharedProviders.Slot135 ??= new(ajeb)));
        entries.Add(record.ehu.eot(), new Entry(record.ehu, SharedProviders.Slot111 ??= new(ajdx)));
        entries.Add(record.eiq.eot(), new Entry(record.eiq, SharedProviders.Slot183 ??= new(ajrm)));
        entries.Add(record.eht.eot(), new Entry(record.eht, SharedProviders.Slot074 ??= new(ajfv)));
        entries.Add(record.eds.eot(), new Entry(record.eds, SharedProviders.Slot102 ??= new(ajee)));
        entries.Add(record.edv.eot(), new Entry(record.edv, SharedProviders.Slot010 ??= new(ajkt)));
        entries.Add(record.egz.eot(), new Entry(record.egz, SharedProviders.Slot100 ??= new(ajrj)));
        entries.Add(record.ejc.eot(), new Entry(record.ejc, SharedProviders.Slot021 ??= new(ajgo)));
        // Slot001 is first filled here, on the forty-seventh Add, not at the start of the method.
        // On the first call, providers are constructed in line order, not in slot-number order.
        // Any side effects of these constructors therefore happen in the order the lines appear.
        entries.Add(record.ejt.eot(), new Entry(record.ejt, SharedProviders.Slot001 ??= new(ajht)));
        entries.Add(record.ehw.eot(), new Entry(record.ehw, SharedProviders.Slot064 ??= new(ajpu)));
        entries.Add(record.ejy.eot(), new Entry(record.ejy, SharedProviders.Slot139 ??= new(ajmn)));
        entries.Add(record.elu.eot(), new Entry(record.elu, SharedProviders.Slot078 ??= new(ajqb)));
        entries.Add(record.egj.eot(), new Entry(record.egj, SharedProviders.Slot204 ??= new(ajem)));
        entries.Add(record.egd.eot(), new Entry(record.egd, SharedProviders.Slot054 ??= new(ajoh)));
        entries.Add(record.egf.eot(), new Entry(record.egf, SharedProviders.Slot013 ??= new(ajnr)));
        entries.Add(record.ejb.eot(), new Entry(record.ejb, SharedProviders.Slot029 ??= new(ajic)));
        entries.Add(record.efd.eot(), new Entry(record.efd, SharedProviders.Slot099 ??= new(ajkf)));
        entries.Add(record.ekr.eot(), new Entry(record.ekr, SharedProviders.Slot109 ??= new(ajfw)));
        entries.Add(record.efk.eot(), new Entry(record.efk, SharedProviders.Slot057 ??= new(ajrr)));
        entries.Add(record.ein.eot(), new Entry(record.ein, SharedProviders.Slot008 ??= new(ajqf)));
        entries.Add(record.eik.eot(), new Entry(record.eik, SharedProviders.Slot114 ??= new(ajjr)));
        entries.Add(record.efj.eot(), new Entry(record.efj, SharedProviders.Slot125 ??= new(ajlx)));
        entries.Add(record.elo.eot(), new Entry(record.elo, SharedProviders.Slot101 ??= new(ajip)));
        entries.Add(record.ehp.eot(), new Entry(record.ehp, SharedProviders.Slot083 ??= new(ajpj)));
        entries.Add(record.eej.eot(), new Entry(record.eej, SharedProviders.Slot047 ??= new(ajez)));
        entries.Add(record.eld.eot(), new Entry(record.eld, SharedProviders.Slot070 ??= new(ajgy)));
        entries.Add(record.ehb.eot(), new Entry(record.ehb, SharedProviders.Slot199 ??= new(ajjx)));
        entries.Add(record.eer.eot(), new Entry(record.eer, SharedProviders.Slot170 ??= new(ajlh)));
        entries.Add(record.egu.eot(), new Entry(record.egu, SharedProviders.Slot185 ??= new(ajrp)));
        entries.Add(record.eff.eot(), new Entry(record.eff, SharedProviders.Slot202 ??= new(ajnz)));
        entries.Add(record.elc.eot(), new Entry(record.elc, SharedProviders.Slot067 ??= new(ajpo)));
        entries.Add(record.efa.eot(), new Entry(record.efa, SharedProviders.Slot059 ??= new(ajos)));
        entries.Add(record.eko.eot(), new Entry(record.eko, SharedProviders.Slot043 ??= new(ajex)));
        // The provider an Entry receives depends only on the slot named on its line, not on the
        // record passed in. Two calls with different records give Entry objects for egk that point
        // to the same Slot071 provider. The field each Entry wraps and the key under which it is
        // stored come from the current record.
        entries.Add(record.egk.eot(), new Entry(record.egk, SharedProviders.Slot071 ??= new(ajkq)));
        entries.Add(record.efh.eot(), new Entry(record.efh, SharedProviders.Slot198 ??= new(ajpk)));
        entries.Add(record.eed.eot(), new Entry(record.eed, SharedProviders.Slot144 ??= new(ajfh)));
        entries.Add(record.ekt.eot(), new Entry(record.ekt, SharedProviders.Slot044 ??= new(ajpl)));
        entries.Add(record.eei.eot(), new Entry(record.eei, SharedProviders.Slot176 ??= new(ajjw)));
        entries.Add(record.efx.eot(), new Entry(record.efx, SharedProviders.Slot061 ??= new(ajit)));
        entries.Add(record.ehg.eot(), new Entry(record.ehg, SharedProviders.Slot131 ??= new(ajlq)));
        entries.Add(record.egy.eot(), new Entry(record.egy, SharedProviders.Slot158 ??= new(ajie)));
        entries.Add(record.ejx.eot(), new Entry(record.ejx, SharedProviders.Slot159 ??= new(ajlv)));
        entries.Add(record.eku.eot(), new Entry(record.eku, SharedProviders.Slot087 ??= new(ajqx)));
        entries.Add(record.ell.eot(), new Entry(record.ell, SharedProviders.Slot112 ??= new(ajfk)));
        entries.Add(record.edr.eot(), new Entry(record.edr, SharedProviders.Slot197 ??= new(ajpg)));
        entries.Add(record.eis.eot(), new Entry(record.eis, SharedProviders.Slot097 ??= new(ajhb)));
        entries.Add(record.ejj.eot(), new Entry(record.ejj, SharedProviders.Slot063 ??= new(ajmu)));
        entries.Add(record.elx.eot(), new Entry(record.elx, SharedProviders.Slot034 ??= new(ajot)));
        entries.Add(record.elm.eot(), new Entry(record.elm, SharedProviders.Slot172 ??= new(ajkk)));
        entries.Add(record.egv.eot(), new Entry(record.egv, SharedProviders.Slot130 ??= new(ajiv)));
        entries.Add(record.eje.eot(), new Entry(record.eje, SharedProviders.Slot115 ??= new(ajkc)));
        entries.Add(record.egl.eot(), new Entry(record.egl, SharedProviders.Slot011 ??= new(ajgh)));
        entries.Add(record.efo.eot(), new Entry(record.efo, SharedProviders.Slot119 ??= new(ajev)));
        entries.Add(record.elr.eot(), new Entry(record.elr, SharedProviders.Slot016 ??= new(ajly)));
        entries.Add(record.elw.eot(), new Entry(record.elw, SharedProviders.Slot147 ??= new(ajgj)));
        entries.Add(record.efq.eot(), new Entry(record.efq, SharedProviders.Slot104 ??= new(ajgw)));
        entries.Add(record.eky.eot(), new Entry(record.eky, SharedProviders.Slot022 ??= new(ajqm)));
        entries.Add(record.eiu.eot(), new Entry(record.eiu, SharedProviders.Slot129 ??= new(ajqn)));
        entries.Add(record.egm.eot(), new Entry(record.egm, SharedProviders.Slot106 ??= new(ajmc)));
        entries.Add(record.efe.eot(), new Entry(record.efe, SharedProviders.Slot005 ??= new(ajfr)));
        entries.Add(record.ejo.eot(), new Entry(record.ejo, SharedProviders.Slot160 ??= new(ajho)));
        entries.Add(record.eiv.eot(), new Entry(record.eiv, SharedProviders.Slot117 ??= new(ajfm)));
        entries.Add(record.ely.eot(), new Entry(record.ely, SharedProviders.Slot040 ??= new(ajhc)));
        entries.Add(record.eim.eot(), new Entry(record.eim, SharedProviders.Slot148 ??= new(ajpc)));
        entries.Add(record.ekm.eot(), new Entry(record.ekm, SharedProviders.Slot167 ??= new(ajou)));
        // If new(ajlz) throws, ??= makes no assignment, so Slot163 stays null and the exception
        // leaves the method. The next call tries to build that provider again at this line. Slots
        // filled on earlier lines keep their providers, so the retry constructs only the slots
        // that are still null.
        entries.Add(record.eki.eot(), new Entry(record.eki, SharedProviders.Slot163 ??= new(ajlz)));
        entries.Add(record.ejn.eot(), new Entry(record.ejn, SharedProviders.Slot033 ??= new(ajnl)));
        entries.Add(record.efw.eot(), new Entry(record.efw, SharedProviders.Slot195 ??= new(ajpb)));
        entries.Add(record.elt.eot(), new Entry(record.elt, SharedProviders.Slot171 ??= new(ajjf)));
        entries.Add(record.ees.eot(), new Entry(record.ees, SharedProviders.Slot178 ??= new(ajhw)));
        entries.Add(record.eli.eot(), new Entry(record.eli, SharedProviders.Slot020 ??= new(ajky)));
        entries.Add(record.ehd.eot(), new Entry(record.ehd, SharedProviders.Slot082 ??= new(ajiu)));
        entries.Add(record.ejf.eot(), new Entry(record.ejf, SharedProviders.Slot184 ??= new(ajmj)));
        entries.Add(record.eev.eot(), new Entry(record.eev, SharedProviders.Slot031 ??= new(ajed)));
        entries.Add(record.elk.eot(), new Entry(record.elk, SharedProviders.Slot095 ??= new(ajqp)));
        entries.Add(record.egt.eot(), new Entry(record.egt, SharedProviders.Slot169 ??= new(ajrn)));
        entries.Add(record.ejs.eot(), new Entry(record.ejs, SharedProviders.Slot181 ??= new(ajkl)));
        entries.Add(record.ehl.eot(), new Entry(record.ehl, SharedProviders.Slot177 ??= new(ajlu)));
        entries.Add(record.ejd.eot(), new Entry(record.ejd, SharedProviders.Slot155 ??= new(ajfg)));
        entries.Add(record.egq.eot(), new Entry(record.egq, SharedProviders.Slot068 ??= new(ajgz)));
        entries.Add(record.efm.eot(), new Entry(record.efm, SharedProviders.Slot076 ??= new(ajqc)));
        entries.Add(record.ekx.eot(), new Entry(record.ekx, SharedProviders.Slot098 ??= new(ajgq)));
        entries.Add(record.egg.eot(), new Entry(record.egg, SharedProviders.Slot200 ??= new(ajpf)));
        entries.Add(record.eek.eot(), new Entry(record.eek, SharedProviders.Slot012 ??= new(ajlj)));
        entries.Add(record.ekj.eot(), new Entry(record.ekj, SharedProviders.Slot009 ??= new(ajil)));
        entries.Add(record.eka.eot(), new Entry(record.eka, SharedProviders.Slot028 ??= new(ajlr)));
        entries.Add(record.ega.eot(), new Entry(record.ega, SharedProviders.Slot048 ??= new(ajfe)));
        entries.Add(record.efu.eot(), new Entry(record.efu, SharedProviders.Slot014 ??= new(ajeo)));
        entries.Add(record.eet.eot(), new Entry(record.eet, SharedProviders.Slot187 ??= new(ajlc)));
        entries.Add(record.ehs.eot(), new Entry(record.ehs, SharedProviders.Slot004 ??= new(ajkv)));
        entries.Add(record.efi.eot(), new Entry(record.efi, SharedProviders.Slot122 ??= new(ajhv)));
        entries.Add(record.eip.eot(), new Entry(record.eip, SharedProviders.Slot168 ??= new(ajnx)));
        entries.Add(record.efs.eot(), new Entry(record.efs, SharedProviders.Slot092 ??= new(ajoy)));
        // The record's field is read twice on each line: once to compute the key with eot() and
        // once to pass it to the Entry. Both reads take the same member of the same record within
        // one statement, so the stored Entry wraps the field that produced its key.
        entries.Add(record.efg.eot(), new Entry(record.efg, SharedProviders.Slot120 ??= new(ajpv)));
        entries.Add(record.efb.eot(), new Entry(record.efb, SharedProviders.Slot090 ??= new(ajhd)));
        entries.Add(record.egs.eot(), new Entry(record.egs, SharedProviders.Slot165 ??= new(ajpx)));
        entries.Add(record.egh.eot(), new Entry(record.egh, SharedProviders.Slot075 ??= new(ajiw)));
        entries.Add(record.ege.eot(), new Entry(record.ege, SharedProviders.Slot085 ??= new(ajqa)));
        entries.Add(record.ekb.eot(), new Entry(record.ekb, SharedProviders.Slot066 ??= new(ajov)));
        entries.Add(record.egp.eot(), new Entry(record.egp, SharedProviders.Slot121 ??= new(ajfs)));
        entries.Add(record.eem.eot(), new Entry(record.eem, SharedProviders.Slot105 ??= new(ajhk)));
        entries.Add(record.egr.eot(), new Entry(record.egr, SharedProviders.Slot193 ??= new(ajjy)));
        entries.Add(record.ekn.eot(), new Entry(record.ekn, SharedProviders.Slot180 ??= new(ajpn)));
        entries.Add(record.eln.eot(), new Entry(record.eln, SharedProviders.Slot191 ??= new(ajor)));
        entries.Add(record.eel.eot(), new Entry(record.eel, SharedProviders.Slot203 ??= new(ajfd)));
        entries.Add(record.eew.eot(), new Entry(record.eew, SharedProviders.Slot024 ??= new(ajjk)));
        entries.Add(record.ejz.eot(), new Entry(record.ejz, SharedProviders.Slot041 ??= new(ajhn)));
        entries.Add(record.eho.eot(), new Entry(record.eho, SharedProviders.Slot134 ??= new(ajhz)));
        entries.Add(record.eig.eot(), new Entry(record.eig, SharedProviders.Slot094 ??= new(ajni)));
        entries.Add(record.eha.eot(), new Entry(record.eha, SharedProviders.Slot103 ??= new(ajin)));
        entries.Add(record.eiz.eot(), new Entry(record.eiz, SharedProviders.Slot138 ??= new(ajne)));
        entries.Add(record.eie.eot(), new Entry(record.eie, SharedProviders.Slot084 ??= new(ajny)));
        entries.Add(record.ekz.eot(), new Entry(record.ekz, SharedProviders.Slot003 ??= new(ajjh)));
        entries.Add(record.ejg.eot(), new Entry(record.ejg, SharedProviders.Slot056 ??= new(ajlo)));
        entries.Add(record.egi.eot(), new Entry(record.egi, SharedProviders.Slot052 ??= new(ajfj)));
        entries.Add(record.egw.eot(), new Entry(record.egw, SharedProviders.Slot015 ??= new(ajjm)));
        entries.Add(record.ekh.eot(), new Entry(record.ekh, SharedProviders.Slot079 ??= new(ajlb)));
        entries.Add(record.eea.eot(), new Entry(record.eea, SharedProviders.Slot110 ??= new(ajhf)));
        entries.Add(record.egn.eot(), new Entry(record.egn, SharedProviders.Slot036 ??= new(ajol)));
        entries.Add(record.els.eot(), new Entry(record.els, SharedProviders.Slot194 ??= new(ajoi)));
        entries.Add(record.eec.eot(), new Entry(record.eec, SharedProviders.Slot080 ??= new(ajoo)));
        entries.Add(record.eep.eot(), new Entry(record.eep, SharedProviders.Slot150 ??= new(ajme)));
        entries.Add(record.ehm.eot(), new Entry(record.ehm, SharedProviders.Slot145 ??= new(ajog)));
        // When a line is added, naming a slot that another line already uses makes the new line
        // receive whatever provider the earlier line stored. ??= skips its own constructor
        // argument once the slot is non-null. A line that needs its own provider has to name a
        // slot no other line names.
        entries.Add(record.elv.eot(), new Entry(record.elv, SharedProviders.Slot051 ??= new(ajjl)));
        entries.Add(record.ejv.eot(), new Entry(record.ejv, SharedProviders.Slot196 ??= new(ajgd)));
        entries.Add(record.elb.eot(), new Entry(record.elb, SharedProviders.Slot086 ??= new(ajop)));
        entries.Add(record.ekc.eot(), new Entry(record.ekc, SharedProviders.Slot161 ??= new(ajmh)));
        entries.Add(record.efy.eot(), new Entry(record.efy, SharedProviders.Slot046 ??= new(ajgu)));
        entries.Add(record.edx.eot(), new Entry(record.edx, SharedProviders.Slot156 ??= new(ajfc)));
        entries.Add(record.eji.eot(), new Entry(record.eji, SharedProviders.Slot116 ??= new(ajkn)));
        entries.Add(record.elh.eot(), new Entry(record.elh, SharedProviders.Slot146 ??= new(ajoc)));
        entries.Add(record.ele.eot(), new Entry(record.ele, SharedProviders.Slot151 ??= new(ajnd)));
        entries.Add(record.efp.eot(), new Entry(record.efp, SharedProviders.Slot189 ??= new(ajgc)));
        entries.Add(record.eeo.eot(), new Entry(record.eeo, SharedProviders.Slot091 ??= new(ajiq)));
        entries.Add(record.ejm.eot(), new Entry(record.ejm, SharedProviders.Slot142 ??= new(ajmr)));
        entries.Add(record.eit.eot(), new Entry(record.eit, SharedProviders.Slot045 ??= new(ajej)));
        entries.Add(record.elg.eot(), new Entry(record.elg, SharedProviders.Slot038 ??= new(ajkd)));
        entries.Add(record.edt.eot(), new Entry(record.edt, SharedProviders.Slot113 ??= new(ajii)));
        entries.Add(record.ehj.eot(), new Entry(record.ehj, SharedProviders.Slot042 ??= new(ajlw)));
        entries.Add(record.ehi.eot(), new Entry(record.ehi, SharedProviders.Slot088 ??= new(ajod)));
        entries.Add(record.edy.eot(), new Entry(record.edy, SharedProviders.Slot108 ??= new(ajfy)));
        entries.Add(record.eeg.eot(), new Entry(record.eeg, SharedProviders.Slot077 ??= new(ajki)));
        entries.Add(record.eex.eot(), new Entry(record.eex, SharedProviders.Slot026 ??= new(ajoq)));
        entries.Add(record.efn.eot(), new Entry(record.efn, SharedProviders.Slot093 ??= new(ajqj)));
        entries.Add(record.eio.eot(), new Entry(record.eio, SharedProviders.Slot037 ??= new(ajeq)));
        entries.Add(record.ejl.eot(), new Entry(record.ejl, SharedProviders.Slot050 ??= new(ajhq)));
        entries.Add(record.eke.eot(), new Entry(record.eke, SharedProviders.Slot035 ??= new(ajid)));
        entries.Add(record.ehq.eot(), new Entry(record.ehq, SharedProviders.Slot164 ??= new(ajmd)));
        entries.Add(record.efv.eot(), new Entry(record.efv, SharedProviders.Slot188 ??= new(ajrd)));
        entries.Add(record.egb.eot(), new Entry(record.egb, SharedProviders.Slot162 ??= new(ajrc)));
        entries.Add(record.egc.eot(), new Entry(record.egc, SharedProviders.Slot055 ??= new(ajml)));
        entries.Add(record.ekl.eot(), new Entry(record.ekl, SharedProviders.Slot157 ??= new(ajrq)));
        entries.Add(record.eft.eot(), new Entry(record.eft, SharedProviders.Slot179 ??= new(ajhj)));
        // Keys depend only on what eot() returns for each field, so the order of these lines has
        // no effect on which key maps to which Entry. Order matters only for which Add throws
        // first when two fields share a key, and for the order in which slots are first filled.
        entries.Add(record.eic.eot(), new Entry(record.eic, SharedProviders.Slot107 ??= new(ajje)));
        entries.Add(record.ehx.eot(), new Entry(record.ehx, SharedProviders.Slot089 ??= new(ajno)));
        entries.Add(record.een.eot(), new Entry(record.een, SharedProviders.Slot192 ??= new(ajox)));
        entries.Add(record.ehn.eot(), new Entry(record.ehn, SharedProviders.Slot154 ??= new(ajnh)));
        entries.Add(record.eib.eot(), new Entry(record.eib, SharedProviders.Slot081 ??= new(ajld)));
        entries.Add(record.ehk.eot(), new Entry(record.ehk, SharedProviders.Slot175 ??= new(ajnq)));
        entries.Add(record.ejk.eot(), new Entry(record.ejk, SharedProviders.Slot017 ??= new(ajjo)));
        entries.Add(record.ehz.eot(), new Entry(record.ehz, SharedProviders.Slot018 ??= new(ajjq)));
        entries.Add(record.ehv.eot(), new Entry(record.ehv, SharedProviders.Slot023 ??= new(ajpp)));
        entries.Add(record.efl.eot(), new Entry(record.efl, SharedProviders.Slot127 ??= new(ajjj)));
        entries.Add(record.ekg.eot(), new Entry(record.ekg, SharedProviders.Slot062 ??= new(ajmb)));
        entries.Add(record.eir.eot(), new Entry(record.eir, SharedProviders.Slot186 ??= new(ajrl)));
        entries.Add(record.egx.eot(), new Entry(record.egx, SharedProviders.Slot190 ??= new(ajir)));
        // This is the last Add. If the method gets past it, every slot named in the method holds a
        // provider, because a constructor invoked by new never yields null. The dictionary then
        // holds 205 entries, one per line, and every later call skips construction for all of
        // them.
        entries.Add(record.edu.eot(), new Entry(record.edu, SharedProviders.Slot030 ??= new(ajgv)));
        // The dictionary is returned only when all 205 Add calls succeed. On any exception, the
        // partly filled local is dropped, and only the slot assignments already made remain as
        // lasting effects.
        return entries;
    }
}
