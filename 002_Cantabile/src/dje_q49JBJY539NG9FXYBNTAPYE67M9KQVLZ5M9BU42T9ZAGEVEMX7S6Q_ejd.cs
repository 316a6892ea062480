sealed partial class dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd
{
    /// <summary>
    /// Builds a fresh lookup table from one source object of type be. Each Add call names a member
    /// of source and calls dym on that member to get the int key. The value is a dkw constructed
    /// from that same member plus an object cached in a static field of dkz. A non-null source is
    /// required, because every line dereferences it straight away. Each member used must also be
    /// non-null, because dym is called on it. Any failure part-way through abandons the partly
    /// filled local table, and the caller never sees it.
    /// </summary>
    private static global::System.Collections.Generic.Dictionary<int, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkw> akdf(global::be source)
    {
        // The table is presized to 256 slots, and the method adds 205 entries (one per Add line
        // below). The whole fill therefore runs without the dictionary growing its storage. If
        // more than 51 further Add lines were appended, the count would pass 256 and the
        // dictionary would resize during the fill. That would still be correct, just with one
        // extra rehash per call.
        var table = new global::System.Collections.Generic.Dictionary<int, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkw>(256);
        // Each line follows one pattern. It evaluates source.efr.dym() as the key, then constructs
        // a dkw from source.efr and the cached dkz.akms object. The ??= operator only runs
        // new(ajxy) while akms is still null. The first call therefore stores the instance built
        // from ajxy, and every later call reuses it, even when a different source object is
        // passed. Dictionary.Add throws ArgumentException on a key already present. So the int
        // returned by dym must differ across all 205 members, or the method fails at the first
        // repeat.
        table.Add(source.efr.dym(), new(source.efr, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akms ??= new(ajxy)));
        // C# evaluates arguments left to right, so the key is computed first. Next comes the
        // member reference, and then the ??= assignment, all before Add itself runs. Suppose
        // source.ehm.dym() returned the same int as source.efr.dym(). Then dkz.akmk would already
        // be filled with the instance from akcu by the time Add throws. The cache is updated even
        // though this entry never reaches the table.
        table.Add(source.ehm.dym(), new(source.ehm, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmk ??= new(akcu)));
        // If source.eid were null, the call to dym would throw NullReferenceException before the
        // ??= on dkz.akpq is reached. In that case akpq stays null and is filled on a later
        // successful call. The caches of all earlier lines, such as akms and akmk, keep the
        // instances they received in this call.
        table.Add(source.eid.dym(), new(source.eid, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpq ??= new(akdv)));
        table.Add(source.eej.dym(), new(source.eej, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akil ??= new(akbg)));
        table.Add(source.egu.dym(), new(source.egu, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjm ??= new(akge)));
        // Every line reads the same member twice: once for the key and once for the dkw. If a line
        // is edited, both uses must name the same member. Otherwise the key would describe one
        // member while the stored value wraps another, and a lookup by that key would return the
        // wrong pairing.
        table.Add(source.ega.dym(), new(source.ega, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpn ??= new(akbs)));
        table.Add(source.eak.dym(), new(source.eak, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akog ??= new(ajvn)));
        table.Add(source.efv.dym(), new(source.efv, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akku ??= new(akhc)));
        table.Add(source.ehe.dym(), new(source.ehe, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmh ??= new(ajuz)));
        table.Add(source.ead.dym(), new(source.ead, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkl ??= new(akex)));
        table.Add(source.ecx.dym(), new(source.ecx, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akla ??= new(ajti)));
        table.Add(source.edu.dym(), new(source.edu, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjs ??= new(akgo)));
        table.Add(source.eeo.dym(), new(source.eeo, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmq ??= new(ajvl)));
        table.Add(source.eda.dym(), new(source.eda, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akni ??= new(ajue)));
        table.Add(source.ehs.dym(), new(source.ehs, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklo ??= new(akah)));
        table.Add(source.edi.dym(), new(source.edi, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknt ??= new(ajvo)));
        table.Add(source.eez.dym(), new(source.eez, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkt ??= new(akgv)));
        table.Add(source.eds.dym(), new(source.eds, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpd ??= new(ajye)));
        table.Add(source.eei.dym(), new(source.eei, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akks ??= new(akfr)));
        table.Add(source.eia.dym(), new(source.eia, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akik ??= new(ajxo)));
        table.Add(source.ebp.dym(), new(source.ebp, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmg ??= new(ajxd)));
        table.Add(source.eck.dym(), new(source.eck, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjg ??= new(ajzb)));
        table.Add(source.ego.dym(), new(source.ego, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akji ??= new(akbh)));
        // Each line pairs one dkz field with one method group. The ??= keeps whatever object
        // reached the field first. So if a dkz field were reused on a second line with a different
        // method, that line would silently get the instance built by the first line's method. When
        // adding entries, give each new pairing its own dkz field.
        table.Add(source.ebo.dym(), new(source.ebo, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akid ??= new(ajuk)));
        table.Add(source.ect.dym(), new(source.ect, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmx ??= new(akfi)));
        table.Add(source.ehy.dym(), new(source.ehy, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklz ??= new(akbd)));
        table.Add(source.egf.dym(), new(source.egf, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akiu ??= new(ajzd)));
        table.Add(source.ehq.dym(), new(source.ehq, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akme ??= new(akel)));
        table.Add(source.eic.dym(), new(source.eic, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akig ??= new(akdp)));
        table.Add(source.ebw.dym(), new(source.ebw, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akhx ??= new(ajyb)));
        table.Add(source.efb.dym(), new(source.efb, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akij ??= new(ajut)));
        table.Add(source.efl.dym(), new(source.efl, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpk ??= new(ajyn)));
        table.Add(source.ede.dym(), new(source.ede, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjv ??= new(ajwy)));
        table.Add(source.ebx.dym(), new(source.ebx, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akng ??= new(ajxm)));
        table.Add(source.ecu.dym(), new(source.ecu, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoh ??= new(akei)));
        table.Add(source.edg.dym(), new(source.edg, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkm ??= new(akdm)));
        table.Add(source.eew.dym(), new(source.eew, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akiv ??= new(akcy)));
        table.Add(source.ecb.dym(), new(source.ecb, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknq ??= new(ajwp)));
        // Line order decides which collision is reported. A duplicate key is only detected by the
        // later of the two Add calls. All lines before it have already inserted their entries and
        // filled their caches when the exception surfaces.
        table.Add(source.ebu.dym(), new(source.ebu, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akot ??= new(akep)));
        table.Add(source.eeq.dym(), new(source.eeq, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akir ??= new(ajzm)));
        table.Add(source.egd.dym(), new(source.egd, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknp ??= new(akby)));
        table.Add(source.ehk.dym(), new(source.ehk, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjf ??= new(akeg)));
        table.Add(source.egc.dym(), new(source.egc, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akls ??= new(akeo)));
        table.Add(source.egv.dym(), new(source.egv, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akke ??= new(ajua)));
        table.Add(source.edt.dym(), new(source.edt, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklu ??= new(ajtx)));
        table.Add(source.efp.dym(), new(source.efp, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoc ??= new(ajvs)));
        table.Add(source.egy.dym(), new(source.egy, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akly ??= new(ajwb)));
        table.Add(source.ebr.dym(), new(source.ebr, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoe ??= new(ajzg)));
        table.Add(source.ehf.dym(), new(source.ehf, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akio ??= new(akbf)));
        table.Add(source.ebd.dym(), new(source.ebd, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akko ??= new(akes)));
        table.Add(source.ebg.dym(), new(source.ebg, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjr ??= new(akgz)));
        table.Add(source.eeb.dym(), new(source.eeb, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklv ??= new(ajum)));
        table.Add(source.edy.dym(), new(source.edy, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkz ??= new(ajwl)));
        // The dkz fields are static, so the objects built from methods such as akha outlive this
        // call. They are shared by every table this method ever returns. Only the dkw values and
        // the dictionary itself are created anew per call.
        table.Add(source.ebz.dym(), new(source.ebz, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjb ??= new(akha)));
        table.Add(source.edo.dym(), new(source.edo, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknj ??= new(ajvi)));
        table.Add(source.efo.dym(), new(source.efo, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akln ??= new(ajzq)));
        table.Add(source.ehx.dym(), new(source.ehx, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjt ??= new(akfz)));
        table.Add(source.ebb.dym(), new(source.ebb, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpc ??= new(ajxr)));
        table.Add(source.egi.dym(), new(source.egi, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akic ??= new(ajtt)));
        table.Add(source.eec.dym(), new(source.eec, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoq ??= new(akdg)));
        table.Add(source.ebi.dym(), new(source.ebi, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkw ??= new(akfb)));
        table.Add(source.ebq.dym(), new(source.ebq, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akin ??= new(ajul)));
        table.Add(source.ecm.dym(), new(source.ecm, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmr ??= new(akea)));
        table.Add(source.efa.dym(), new(source.efa, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknw ??= new(ajyh)));
        table.Add(source.efc.dym(), new(source.efc, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmz ??= new(akdd)));
        table.Add(source.eba.dym(), new(source.eba, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoy ??= new(akgb)));
        table.Add(source.eab.dym(), new(source.eab, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpp ??= new(ajww)));
        table.Add(source.eay.dym(), new(source.eay, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akld ??= new(ajyo)));
        // If some other code has already set a dkz field, here aknb, to a non-null value, ??=
        // leaves it alone. That stored object is used instead of a new one built from ajur. The
        // cached instance is whatever was there first, not necessarily something this method
        // created.
        table.Add(source.efx.dym(), new(source.efx, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknb ??= new(ajur)));
        table.Add(source.edv.dym(), new(source.edv, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkf ??= new(ajtz)));
        table.Add(source.eat.dym(), new(source.eat, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklj ??= new(ajuw)));
        table.Add(source.efs.dym(), new(source.efs, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknx ??= new(akeq)));
        table.Add(source.ecf.dym(), new(source.ecf, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akim ??= new(ajzc)));
        table.Add(source.eeu.dym(), new(source.eeu, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akop ??= new(akem)));
        table.Add(source.eam.dym(), new(source.eam, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpo ??= new(akdx)));
        table.Add(source.ehl.dym(), new(source.ehl, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akml ??= new(ajxf)));
        table.Add(source.eih.dym(), new(source.eih, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akob ??= new(akff)));
        table.Add(source.eah.dym(), new(source.eah, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akja ??= new(ajvf)));
        table.Add(source.eby.dym(), new(source.eby, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmy ??= new(akbv)));
        table.Add(source.ege.dym(), new(source.ege, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpg ??= new(ajvq)));
        table.Add(source.eho.dym(), new(source.eho, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklm ??= new(akfg)));
        table.Add(source.eas.dym(), new(source.eas, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoa ??= new(ajxh)));
        table.Add(source.eel.dym(), new(source.eel, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akom ??= new(akgs)));
        table.Add(source.efu.dym(), new(source.efu, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjp ??= new(ajxg)));
        table.Add(source.een.dym(), new(source.een, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akou ??= new(akeh)));
        table.Add(source.egx.dym(), new(source.egx, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akhu ??= new(akfd)));
        table.Add(source.ebe.dym(), new(source.ebe, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akne ??= new(ajze)));
        table.Add(source.egh.dym(), new(source.egh, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknz ??= new(ajzz)));
        table.Add(source.eee.dym(), new(source.eee, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akia ??= new(akfy)));
        table.Add(source.egw.dym(), new(source.egw, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akov ??= new(akdl)));
        table.Add(source.ebl.dym(), new(source.ebl, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akhw ??= new(ajvg)));
        table.Add(source.ehb.dym(), new(source.ehb, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklq ??= new(ajun)));
        table.Add(source.ebc.dym(), new(source.ebc, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmf ??= new(ajxz)));
        // The key comes from calling dym on the member itself, not from the member's position or
        // from a constant. Two calls with different source objects can therefore produce different
        // keys for the same line. Only the cached dkz object stays the same between them.
        table.Add(source.ehp.dym(), new(source.ehp, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akof ??= new(ajwg)));
        table.Add(source.efe.dym(), new(source.efe, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmw ??= new(akgx)));
        table.Add(source.eep.dym(), new(source.eep, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akna ??= new(ajzf)));
        table.Add(source.eaw.dym(), new(source.eaw, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoo ??= new(akar)));
        table.Add(source.ebh.dym(), new(source.ebh, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmn ??= new(akhb)));
        table.Add(source.egt.dym(), new(source.egt, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akif ??= new(ajzx)));
        table.Add(source.edp.dym(), new(source.edp, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklp ??= new(akbe)));
        table.Add(source.egp.dym(), new(source.egp, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akph ??= new(akci)));
        table.Add(source.ecp.dym(), new(source.ecp, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpj ??= new(ajxc)));
        table.Add(source.edk.dym(), new(source.edk, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjq ??= new(akgt)));
        table.Add(source.ebn.dym(), new(source.ebn, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknd ??= new(akfj)));
        table.Add(source.eev.dym(), new(source.eev, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpa ??= new(ajys)));
        table.Add(source.eao.dym(), new(source.eao, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akit ??= new(ajus)));
        table.Add(source.ech.dym(), new(source.ech, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmc ??= new(akcw)));
        table.Add(source.eco.dym(), new(source.eco, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknf ??= new(akcl)));
        table.Add(source.egl.dym(), new(source.egl, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmm ??= new(akce)));
        table.Add(source.edm.dym(), new(source.edm, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akod ??= new(akgn)));
        table.Add(source.efd.dym(), new(source.efd, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmv ??= new(ajzv)));
        table.Add(source.eac.dym(), new(source.eac, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoj ??= new(akbl)));
        table.Add(source.edf.dym(), new(source.edf, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjo ??= new(ajxk)));
        // Adding an entry takes three matching pieces on one line: a member of be that supports
        // dym, a dkz field to hold the cached object, and a method group accepted by that field's
        // target-typed new. Leaving the new line out of this sequence means the returned table
        // simply has no key for that member.
        table.Add(source.egn.dym(), new(source.egn, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akiw ??= new(akgh)));
        table.Add(source.eie.dym(), new(source.eie, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akll ??= new(akgc)));
        table.Add(source.ear.dym(), new(source.ear, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkc ??= new(aker)));
        table.Add(source.efn.dym(), new(source.efn, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkg ??= new(akdi)));
        table.Add(source.efq.dym(), new(source.efq, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akki ??= new(ajuo)));
        table.Add(source.egm.dym(), new(source.egm, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjc ??= new(ajwo)));
        table.Add(source.eed.dym(), new(source.eed, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmp ??= new(akft)));
        table.Add(source.efi.dym(), new(source.efi, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknv ??= new(ajvb)));
        table.Add(source.edd.dym(), new(source.edd, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoi ??= new(ajve)));
        table.Add(source.efk.dym(), new(source.efk, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkq ??= new(ajts)));
        table.Add(source.ean.dym(), new(source.ean, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkd ??= new(akfu)));
        table.Add(source.eaz.dym(), new(source.eaz, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjk ??= new(akgy)));
        table.Add(source.edj.dym(), new(source.edj, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akow ??= new(ajzj)));
        table.Add(source.ecz.dym(), new(source.ecz, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akip ??= new(akfo)));
        table.Add(source.eeg.dym(), new(source.eeg, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklw ??= new(akan)));
        table.Add(source.eaf.dym(), new(source.eaf, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklk ??= new(ajwv)));
        table.Add(source.egg.dym(), new(source.egg, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akiz ??= new(akdo)));
        table.Add(source.efw.dym(), new(source.efw, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkv ??= new(akal)));
        table.Add(source.egq.dym(), new(source.egq, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akli ??= new(akcc)));
        table.Add(source.ehz.dym(), new(source.ehz, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akie ??= new(akgl)));
        table.Add(source.eek.dym(), new(source.eek, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmd ??= new(ajuq)));
        table.Add(source.eht.dym(), new(source.eht, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkj ??= new(akgk)));
        table.Add(source.ebv.dym(), new(source.ebv, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmj ??= new(ajvc)));
        table.Add(source.edc.dym(), new(source.edc, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmu ??= new(akgd)));
        table.Add(source.eem.dym(), new(source.eem, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknn ??= new(akcx)));
        table.Add(source.ecv.dym(), new(source.ecv, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akky ??= new(akcr)));
        table.Add(source.edn.dym(), new(source.edn, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akns ??= new(ajtn)));
        table.Add(source.ecd.dym(), new(source.ecd, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpe ??= new(akev)));
        table.Add(source.eff.dym(), new(source.eff, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjn ??= new(ajyy)));
        table.Add(source.efj.dym(), new(source.efj, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akor ??= new(akgw)));
        // Each call re-evaluates dym on all 205 members and constructs 205 dkw values. After the
        // first call, the ??= lines only perform a null check and never construct again. Repeated
        // calls therefore cost the key computations and the dictionary inserts, not the cached
        // objects.
        table.Add(source.eca.dym(), new(source.eca, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjy ??= new(ajty)));
        table.Add(source.efy.dym(), new(source.efy, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpl ??= new(akgq)));
        table.Add(source.edl.dym(), new(source.edl, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjl ??= new(ajyk)));
        table.Add(source.eal.dym(), new(source.eal, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknr ??= new(ajym)));
        table.Add(source.edw.dym(), new(source.edw, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akka ??= new(ajux)));
        table.Add(source.edb.dym(), new(source.edb, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklc ??= new(ajuj)));
        table.Add(source.egr.dym(), new(source.egr, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpi ??= new(akbi)));
        table.Add(source.efm.dym(), new(source.efm, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpm ??= new(ajtv)));
        table.Add(source.eer.dym(), new(source.eer, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akii ??= new(ajzh)));
        table.Add(source.efz.dym(), new(source.efz, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklx ??= new(akbz)));
        table.Add(source.eet.dym(), new(source.eet, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjh ??= new(akbm)));
        table.Add(source.ecs.dym(), new(source.ecs, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akje ??= new(akam)));
        table.Add(source.edh.dym(), new(source.edh, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknu ??= new(ajvt)));
        table.Add(source.ehr.dym(), new(source.ehr, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akle ??= new(ajxp)));
        table.Add(source.eaj.dym(), new(source.eaj, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjx ??= new(akee)));
        table.Add(source.ecn.dym(), new(source.ecn, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akhz ??= new(ajvz)));
        table.Add(source.ecr.dym(), new(source.ecr, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akox ??= new(akds)));
        table.Add(source.eav.dym(), new(source.eav, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmi ??= new(ajxe)));
        table.Add(source.eag.dym(), new(source.eag, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknm ??= new(akcg)));
        table.Add(source.ees.dym(), new(source.ees, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkp ??= new(ajyx)));
        table.Add(source.eii.dym(), new(source.eii, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akiy ??= new(ajzt)));
        table.Add(source.ecy.dym(), new(source.ecy, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akoz ??= new(ajyf)));
        table.Add(source.eax.dym(), new(source.eax, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklt ??= new(ajuu)));
        table.Add(source.ehd.dym(), new(source.ehd, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmt ??= new(akej)));
        table.Add(source.ecw.dym(), new(source.ecw, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklg ??= new(akca)));
        table.Add(source.ehj.dym(), new(source.ehj, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akiq ??= new(akbn)));
        table.Add(source.egz.dym(), new(source.egz, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akis ??= new(ajyd)));
        table.Add(source.ehc.dym(), new(source.ehc, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akju ??= new(akdc)));
        table.Add(source.ehw.dym(), new(source.ehw, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akok ??= new(akcp)));
        table.Add(source.edz.dym(), new(source.edz, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklh ??= new(ajyg)));
        // An exception from the dkw constructor or from a cached object's construction propagates
        // the same way as a duplicate key. Entries before this line were added to a table that is
        // then discarded. The caches they filled stay set.
        table.Add(source.egb.dym(), new(source.egb, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjw ??= new(akae)));
        table.Add(source.egs.dym(), new(source.egs, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjj ??= new(akda)));
        table.Add(source.eig.dym(), new(source.eig, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akos ??= new(akbp)));
        table.Add(source.eai.dym(), new(source.eai, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklf ??= new(akdr)));
        table.Add(source.ehu.dym(), new(source.ehu, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkh ??= new(ajyp)));
        table.Add(source.edr.dym(), new(source.edr, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akol ??= new(akac)));
        table.Add(source.ehh.dym(), new(source.ehh, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkn ??= new(ajzi)));
        table.Add(source.eea.dym(), new(source.eea, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akih ??= new(akfx)));
        table.Add(source.eeh.dym(), new(source.eeh, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akib ??= new(akfq)));
        table.Add(source.eft.dym(), new(source.eft, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akhy ??= new(akco)));
        table.Add(source.eef.dym(), new(source.eef, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklr ??= new(akai)));
        table.Add(source.efh.dym(), new(source.efh, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkr ??= new(ajtq)));
        table.Add(source.eex.dym(), new(source.eex, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akhv ??= new(ajzu)));
        table.Add(source.ece.dym(), new(source.ece, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akix ??= new(akay)));
        table.Add(source.ehn.dym(), new(source.ehn, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpf ??= new(ajxv)));
        table.Add(source.ebm.dym(), new(source.ebm, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjd ??= new(ajuf)));
        table.Add(source.ecj.dym(), new(source.ecj, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknh ??= new(akcn)));
        table.Add(source.eaq.dym(), new(source.eaq, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akon ??= new(akaq)));
        table.Add(source.eau.dym(), new(source.eau, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmo ??= new(ajyt)));
        table.Add(source.egj.dym(), new(source.egj, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkx ??= new(akeu)));
        // Entries are looked up by the int from dym, not by which member produced it. A caller
        // holding only the key cannot tell from the key alone which line created the entry. It can
        // only do so through the member stored inside the dkw value.
        table.Add(source.eey.dym(), new(source.eey, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknl ??= new(ajxu)));
        table.Add(source.eci.dym(), new(source.eci, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkb ??= new(akao)));
        table.Add(source.eib.dym(), new(source.eib, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aklb ??= new(ajxx)));
        table.Add(source.ehi.dym(), new(source.ehi, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akkk ??= new(akaa)));
        table.Add(source.egk.dym(), new(source.egk, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknc ??= new(akax)));
        table.Add(source.efg.dym(), new(source.efg, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.aknk ??= new(ajvk)));
        table.Add(source.ebf.dym(), new(source.ebf, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akmb ??= new(akas)));
        table.Add(source.ehv.dym(), new(source.ehv, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akjz ??= new(ajug)));
        table.Add(source.edx.dym(), new(source.edx, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akma ??= new(ajws)));
        table.Add(source.eap.dym(), new(source.eap, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akno ??= new(ajwz)));
        table.Add(source.ebt.dym(), new(source.ebt, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akpb ??= new(ajyv)));
        // This is the final Add. Reaching the return below means all 205 keys were distinct and
        // every member of source that is used here was non-null.
        table.Add(source.edq.dym(), new(source.edq, global::dje_q49JBJY539NG9FXYBNTAPYE67M9KQVLZ5M9BU42T9ZAGEVEMX7S6Q_ejd.dkz.akny ??= new(akdh)));
        // A new dictionary is returned on every call and is not kept in any field here. The caller
        // owns it and may modify it without affecting other callers. The only state shared between
        // returned tables is the set of cached dkz objects inside their dkw values.
        return table;
    }
}
