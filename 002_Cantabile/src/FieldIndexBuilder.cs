/*
 * Maps integer keys to field entries, so that a field's descriptor and its handler can be found
 * from one number. BuildFieldIndex reads 205 descriptor members from a Schema and asks each for
 * its key through dpj(). It then stores a FieldEntry that pairs that descriptor with a
 * FieldHandler delegate bound to a static method. The first 30 pairs are written as braced blocks
 * with a local variable and the remaining 175 as single Add calls, and both forms produce the same
 * kind of entry. The dictionary is built fresh on each call and handed to the caller, and the
 * method keeps nothing between calls.
 */
using System.Collections.Generic;

internal sealed partial class FieldIndexBuilder
{
    /// <summary>
    /// Takes the schema whose members supply both keys and descriptors. A null schema throws
    /// NullReferenceException at the first member read, before any entry is stored. A caller that
    /// looks up a key not produced by any of these dpj() calls gets KeyNotFoundException from the
    /// indexer, or false from TryGetValue.
    /// </summary>
    private static Dictionary<int, FieldEntry> BuildFieldIndex(Schema schema)
    {
        // Capacity 256 exceeds the 205 entries added below, so the dictionary never grows or
        // rehashes while it is filled, leaving 51 slots spare. If more than 51 fields are added
        // here, the build still works but resizes once the count passes 256. Capacity only sizes
        // storage and puts no limit on Count.
        var p = new Dictionary<int, FieldEntry>(256);

        {
            // Each braced block gives the local named field its own scope, which is why the same
            // name can be declared again in every block. The key comes from the local, while the
            // FieldEntry is built from a second read of schema.ecr; for a plain field both reads
            // give the same descriptor.
            FieldDescriptor field = schema.ecr;
            // Add, rather than the indexer, is what enforces unique keys. If dpj() returns, say, 7
            // here and a later descriptor also returns 7, that later Add throws ArgumentException
            // and the method exits without returning. By contrast, p[7] = ... would silently keep
            // only the later entry. With a unique 7, p[7] later yields this descriptor together
            // with the aiqx delegate.
            p.Add(field.dpj(), new FieldEntry(schema.ecr, new FieldHandler(aiqx)));
        }
        {
            FieldDescriptor field = schema.dxo;
            p.Add(field.dpj(), new FieldEntry(schema.dxo, new FieldHandler(aivg)));
        }
        {
            FieldDescriptor field = schema.eat;
            p.Add(field.dpj(), new FieldEntry(schema.eat, new FieldHandler(aipe)));
        }
        {
            FieldDescriptor field = schema.eck;
            p.Add(field.dpj(), new FieldEntry(schema.eck, new FieldHandler(aiuh)));
        }
        {
            FieldDescriptor field = schema.dyk;
            p.Add(field.dpj(), new FieldEntry(schema.dyk, new FieldHandler(aisk)));
        }
        {
            FieldDescriptor field = schema.dyl;
            p.Add(field.dpj(), new FieldEntry(schema.dyl, new FieldHandler(airk)));
        }
        {
            FieldDescriptor field = schema.ebq;
            p.Add(field.dpj(), new FieldEntry(schema.ebq, new FieldHandler(ailq)));
        }
        {
            FieldDescriptor field = schema.eev;
            p.Add(field.dpj(), new FieldEntry(schema.eev, new FieldHandler(aira)));
        }
        {
            FieldDescriptor field = schema.ebf;
            p.Add(field.dpj(), new FieldEntry(schema.ebf, new FieldHandler(aiqb)));
        }
        {
            FieldDescriptor field = schema.dxn;
            p.Add(field.dpj(), new FieldEntry(schema.dxn, new FieldHandler(aiwa)));
        }
        {
            FieldDescriptor field = schema.eds;
            p.Add(field.dpj(), new FieldEntry(schema.eds, new FieldHandler(aiza)));
        }
        {
            FieldDescriptor field = schema.dxk;
            p.Add(field.dpj(), new FieldEntry(schema.dxk, new FieldHandler(aixh)));
        }
        {
            FieldDescriptor field = schema.dyz;
            p.Add(field.dpj(), new FieldEntry(schema.dyz, new FieldHandler(aitu)));
        }
        {
            FieldDescriptor field = schema.dyo;
            // The pairing of descriptor and handler is positional only. The compiler checks that
            // aiqh fits FieldHandler, not that it belongs with dyo, so swapping two handler names
            // between lines still builds and sends each field to the other's handler.
            p.Add(field.dpj(), new FieldEntry(schema.dyo, new FieldHandler(aiqh)));
        }
        {
            FieldDescriptor field = schema.dya;
            p.Add(field.dpj(), new FieldEntry(schema.dya, new FieldHandler(aitx)));
        }
        {
            FieldDescriptor field = schema.dyg;
            p.Add(field.dpj(), new FieldEntry(schema.dyg, new FieldHandler(ainq)));
        }
        {
            FieldDescriptor field = schema.ecb;
            p.Add(field.dpj(), new FieldEntry(schema.ecb, new FieldHandler(aimz)));
        }
        {
            FieldDescriptor field = schema.dzf;
            p.Add(field.dpj(), new FieldEntry(schema.dzf, new FieldHandler(aiql)));
        }
        {
            FieldDescriptor field = schema.ecs;
            p.Add(field.dpj(), new FieldEntry(schema.ecs, new FieldHandler(aimd)));
        }
        {
            FieldDescriptor field = schema.ebw;
            p.Add(field.dpj(), new FieldEntry(schema.ebw, new FieldHandler(aixc)));
        }
        {
            FieldDescriptor field = schema.eby;
            p.Add(field.dpj(), new FieldEntry(schema.eby, new FieldHandler(aiyp)));
        }
        {
            FieldDescriptor field = schema.eeq;
            p.Add(field.dpj(), new FieldEntry(schema.eeq, new FieldHandler(aivj)));
        }
        {
            FieldDescriptor field = schema.dzq;
            p.Add(field.dpj(), new FieldEntry(schema.dzq, new FieldHandler(aisc)));
        }
        {
            FieldDescriptor field = schema.dzc;
            p.Add(field.dpj(), new FieldEntry(schema.dzc, new FieldHandler(aith)));
        }
        {
            FieldDescriptor field = schema.ebp;
            p.Add(field.dpj(), new FieldEntry(schema.ebp, new FieldHandler(aivi)));
        }
        {
            FieldDescriptor field = schema.ecf;
            p.Add(field.dpj(), new FieldEntry(schema.ecf, new FieldHandler(ainm)));
        }
        {
            FieldDescriptor field = schema.dyf;
            p.Add(field.dpj(), new FieldEntry(schema.dyf, new FieldHandler(aiws)));
        }
        {
            FieldDescriptor field = schema.dzx;
            p.Add(field.dpj(), new FieldEntry(schema.dzx, new FieldHandler(ainh)));
        }
        {
            FieldDescriptor field = schema.ebu;
            p.Add(field.dpj(), new FieldEntry(schema.ebu, new FieldHandler(aixa)));
        }
        {
            FieldDescriptor field = schema.eeg;
            // Last of the 30 braced blocks. The single-line form that follows reads each schema
            // member twice in the same way and is equivalent. New fields can be added in either
            // form, as long as the descriptor and the key come from the same member.
            p.Add(field.dpj(), new FieldEntry(schema.eeg, new FieldHandler(aiyk)));
        }
        // From here on each line does the same work inline. dpj() is called once on the member,
        // during this build only. The dictionary stores that int and does not ask the descriptor
        // again, so a lookup must use whatever key dpj() returned at this moment.
        p.Add(schema.ecz.dpj(), new FieldEntry(schema.ecz, new FieldHandler(airn)));
        p.Add(schema.ees.dpj(), new FieldEntry(schema.ees, new FieldHandler(aixr)));
        p.Add(schema.dzk.dpj(), new FieldEntry(schema.dzk, new FieldHandler(aixl)));
        p.Add(schema.ect.dpj(), new FieldEntry(schema.ect, new FieldHandler(airq)));
        p.Add(schema.efb.dpj(), new FieldEntry(schema.efb, new FieldHandler(aimm)));
        p.Add(schema.dzl.dpj(), new FieldEntry(schema.dzl, new FieldHandler(aivu)));
        p.Add(schema.efe.dpj(), new FieldEntry(schema.efe, new FieldHandler(aist)));
        p.Add(schema.eep.dpj(), new FieldEntry(schema.eep, new FieldHandler(ainx)));
        p.Add(schema.eaj.dpj(), new FieldEntry(schema.eaj, new FieldHandler(aiuk)));
        p.Add(schema.dxv.dpj(), new FieldEntry(schema.dxv, new FieldHandler(airy)));
        p.Add(schema.ecd.dpj(), new FieldEntry(schema.ecd, new FieldHandler(aios)));
        p.Add(schema.dzy.dpj(), new FieldEntry(schema.dzy, new FieldHandler(aivd)));
        p.Add(schema.eer.dpj(), new FieldEntry(schema.eer, new FieldHandler(aioc)));
        p.Add(schema.eci.dpj(), new FieldEntry(schema.eci, new FieldHandler(aiqi)));
        p.Add(schema.edp.dpj(), new FieldEntry(schema.edp, new FieldHandler(aird)));
        p.Add(schema.eal.dpj(), new FieldEntry(schema.eal, new FieldHandler(aiuw)));
        p.Add(schema.dxp.dpj(), new FieldEntry(schema.dxp, new FieldHandler(aiwx)));
        p.Add(schema.eca.dpj(), new FieldEntry(schema.eca, new FieldHandler(airt)));
        p.Add(schema.eam.dpj(), new FieldEntry(schema.eam, new FieldHandler(aimv)));
        p.Add(schema.eaf.dpj(), new FieldEntry(schema.eaf, new FieldHandler(ails)));
        p.Add(schema.dxi.dpj(), new FieldEntry(schema.dxi, new FieldHandler(aium)));
        p.Add(schema.edi.dpj(), new FieldEntry(schema.edi, new FieldHandler(aiwy)));
        p.Add(schema.dzz.dpj(), new FieldEntry(schema.dzz, new FieldHandler(aiya)));
        p.Add(schema.ece.dpj(), new FieldEntry(schema.ece, new FieldHandler(aivv)));
        p.Add(schema.edg.dpj(), new FieldEntry(schema.edg, new FieldHandler(aiuj)));
        p.Add(schema.een.dpj(), new FieldEntry(schema.een, new FieldHandler(aitz)));
        p.Add(schema.dzg.dpj(), new FieldEntry(schema.dzg, new FieldHandler(aivq)));
        p.Add(schema.dze.dpj(), new FieldEntry(schema.dze, new FieldHandler(airg)));
        p.Add(schema.ecj.dpj(), new FieldEntry(schema.ecj, new FieldHandler(aiqz)));
        p.Add(schema.dyj.dpj(), new FieldEntry(schema.dyj, new FieldHandler(aioa)));
        // Handlers are named without an instance inside a static method, so each must be a static
        // method whose parameters and return type match FieldHandler; an instance method here
        // would not compile. Each Add creates a new delegate object, even when two lines name the
        // same method.
        p.Add(schema.eaq.dpj(), new FieldEntry(schema.eaq, new FieldHandler(aitg)));
        p.Add(schema.dyi.dpj(), new FieldEntry(schema.dyi, new FieldHandler(ainu)));
        p.Add(schema.ecx.dpj(), new FieldEntry(schema.ecx, new FieldHandler(aioj)));
        p.Add(schema.dxy.dpj(), new FieldEntry(schema.dxy, new FieldHandler(aite)));
        p.Add(schema.efh.dpj(), new FieldEntry(schema.efh, new FieldHandler(aive)));
        p.Add(schema.eab.dpj(), new FieldEntry(schema.eab, new FieldHandler(aixz)));
        p.Add(schema.edo.dpj(), new FieldEntry(schema.edo, new FieldHandler(aiue)));
        p.Add(schema.ear.dpj(), new FieldEntry(schema.ear, new FieldHandler(aiot)));
        p.Add(schema.dxr.dpj(), new FieldEntry(schema.dxr, new FieldHandler(aisy)));
        p.Add(schema.eba.dpj(), new FieldEntry(schema.eba, new FieldHandler(aitq)));
        p.Add(schema.ecv.dpj(), new FieldEntry(schema.ecv, new FieldHandler(aimp)));
        p.Add(schema.dyv.dpj(), new FieldEntry(schema.dyv, new FieldHandler(aixb)));
        p.Add(schema.efc.dpj(), new FieldEntry(schema.efc, new FieldHandler(aivm)));
        p.Add(schema.dxj.dpj(), new FieldEntry(schema.dxj, new FieldHandler(aipi)));
        p.Add(schema.dxw.dpj(), new FieldEntry(schema.dxw, new FieldHandler(aipq)));
        p.Add(schema.ebg.dpj(), new FieldEntry(schema.ebg, new FieldHandler(aisq)));
        p.Add(schema.eez.dpj(), new FieldEntry(schema.eez, new FieldHandler(aipn)));
        p.Add(schema.eeb.dpj(), new FieldEntry(schema.eeb, new FieldHandler(aiss)));
        p.Add(schema.dye.dpj(), new FieldEntry(schema.dye, new FieldHandler(aiwc)));
        p.Add(schema.dzi.dpj(), new FieldEntry(schema.dzi, new FieldHandler(aixi)));
        // Each FieldEntry is constructed with the descriptor first and the handler second, and the
        // key itself is not passed to the entry. Code that holds only a FieldEntry gets the key
        // back by calling dpj() on its descriptor.
        p.Add(schema.dzb.dpj(), new FieldEntry(schema.dzb, new FieldHandler(aiwj)));
        p.Add(schema.dyw.dpj(), new FieldEntry(schema.dyw, new FieldHandler(aiwl)));
        p.Add(schema.dyu.dpj(), new FieldEntry(schema.dyu, new FieldHandler(aism)));
        p.Add(schema.ebr.dpj(), new FieldEntry(schema.ebr, new FieldHandler(aisi)));
        p.Add(schema.ebs.dpj(), new FieldEntry(schema.ebs, new FieldHandler(airm)));
        p.Add(schema.dzh.dpj(), new FieldEntry(schema.dzh, new FieldHandler(aiob)));
        p.Add(schema.eda.dpj(), new FieldEntry(schema.eda, new FieldHandler(aisb)));
        p.Add(schema.edu.dpj(), new FieldEntry(schema.edu, new FieldHandler(aips)));
        p.Add(schema.ebz.dpj(), new FieldEntry(schema.ebz, new FieldHandler(aiov)));
        p.Add(schema.dxx.dpj(), new FieldEntry(schema.dxx, new FieldHandler(aiwo)));
        p.Add(schema.dxq.dpj(), new FieldEntry(schema.dxq, new FieldHandler(aims)));
        p.Add(schema.edf.dpj(), new FieldEntry(schema.edf, new FieldHandler(aiwd)));
        p.Add(schema.ecl.dpj(), new FieldEntry(schema.ecl, new FieldHandler(airz)));
        p.Add(schema.ead.dpj(), new FieldEntry(schema.ead, new FieldHandler(airw)));
        p.Add(schema.eed.dpj(), new FieldEntry(schema.eed, new FieldHandler(airr)));
        p.Add(schema.ecy.dpj(), new FieldEntry(schema.ecy, new FieldHandler(aiwr)));
        p.Add(schema.edl.dpj(), new FieldEntry(schema.edl, new FieldHandler(aiwb)));
        p.Add(schema.ecu.dpj(), new FieldEntry(schema.ecu, new FieldHandler(aiys)));
        p.Add(schema.edk.dpj(), new FieldEntry(schema.edk, new FieldHandler(aixe)));
        p.Add(schema.ebj.dpj(), new FieldEntry(schema.ebj, new FieldHandler(aime)));
        // The order of these calls has no effect on lookups, because the dictionary finds entries
        // by key. Order only decides which line raises the exception when two keys collide: the
        // earlier entry is stored and the later one throws. Callers should not depend on the
        // enumeration order of a Dictionary.
        p.Add(schema.eec.dpj(), new FieldEntry(schema.eec, new FieldHandler(ainp)));
        p.Add(schema.eax.dpj(), new FieldEntry(schema.eax, new FieldHandler(aiwf)));
        p.Add(schema.edz.dpj(), new FieldEntry(schema.edz, new FieldHandler(ailv)));
        p.Add(schema.edj.dpj(), new FieldEntry(schema.edj, new FieldHandler(aipl)));
        p.Add(schema.eeu.dpj(), new FieldEntry(schema.eeu, new FieldHandler(ailo)));
        p.Add(schema.dxt.dpj(), new FieldEntry(schema.dxt, new FieldHandler(aiyf)));
        p.Add(schema.eas.dpj(), new FieldEntry(schema.eas, new FieldHandler(ainv)));
        p.Add(schema.dzs.dpj(), new FieldEntry(schema.dzs, new FieldHandler(aiuy)));
        p.Add(schema.ecc.dpj(), new FieldEntry(schema.ecc, new FieldHandler(aiyl)));
        p.Add(schema.eak.dpj(), new FieldEntry(schema.eak, new FieldHandler(aito)));
        p.Add(schema.efd.dpj(), new FieldEntry(schema.efd, new FieldHandler(ailx)));
        p.Add(schema.dxh.dpj(), new FieldEntry(schema.dxh, new FieldHandler(aiwq)));
        p.Add(schema.edt.dpj(), new FieldEntry(schema.edt, new FieldHandler(ailu)));
        p.Add(schema.eea.dpj(), new FieldEntry(schema.eea, new FieldHandler(ailn)));
        p.Add(schema.dxu.dpj(), new FieldEntry(schema.dxu, new FieldHandler(aizd)));
        p.Add(schema.eeh.dpj(), new FieldEntry(schema.eeh, new FieldHandler(aitd)));
        p.Add(schema.ebk.dpj(), new FieldEntry(schema.ebk, new FieldHandler(aipa)));
        p.Add(schema.eff.dpj(), new FieldEntry(schema.eff, new FieldHandler(aiud)));
        p.Add(schema.ebx.dpj(), new FieldEntry(schema.ebx, new FieldHandler(aioy)));
        p.Add(schema.dyb.dpj(), new FieldEntry(schema.dyb, new FieldHandler(aiyq)));
        p.Add(schema.ebm.dpj(), new FieldEntry(schema.ebm, new FieldHandler(aimw)));
        p.Add(schema.eee.dpj(), new FieldEntry(schema.eee, new FieldHandler(aiom)));
        p.Add(schema.dyh.dpj(), new FieldEntry(schema.dyh, new FieldHandler(aisp)));
        p.Add(schema.dxb.dpj(), new FieldEntry(schema.dxb, new FieldHandler(aiut)));
        p.Add(schema.edw.dpj(), new FieldEntry(schema.edw, new FieldHandler(aiqp)));
        p.Add(schema.edq.dpj(), new FieldEntry(schema.edq, new FieldHandler(ainb)));
        p.Add(schema.dxe.dpj(), new FieldEntry(schema.dxe, new FieldHandler(aivr)));
        p.Add(schema.eaw.dpj(), new FieldEntry(schema.eaw, new FieldHandler(ainj)));
        p.Add(schema.dym.dpj(), new FieldEntry(schema.dym, new FieldHandler(aioe)));
        p.Add(schema.eew.dpj(), new FieldEntry(schema.eew, new FieldHandler(aivc)));
        p.Add(schema.ecn.dpj(), new FieldEntry(schema.ecn, new FieldHandler(aiwh)));
        p.Add(schema.dyy.dpj(), new FieldEntry(schema.dyy, new FieldHandler(airl)));
        p.Add(schema.ecg.dpj(), new FieldEntry(schema.ecg, new FieldHandler(aizf)));
        p.Add(schema.ebl.dpj(), new FieldEntry(schema.ebl, new FieldHandler(aimo)));
        p.Add(schema.ebb.dpj(), new FieldEntry(schema.ebb, new FieldHandler(aius)));
        p.Add(schema.ebn.dpj(), new FieldEntry(schema.ebn, new FieldHandler(aish)));
        p.Add(schema.dyx.dpj(), new FieldEntry(schema.dyx, new FieldHandler(aipf)));
        p.Add(schema.dxf.dpj(), new FieldEntry(schema.dxf, new FieldHandler(ainc)));
        p.Add(schema.eah.dpj(), new FieldEntry(schema.eah, new FieldHandler(ailw)));
        p.Add(schema.edy.dpj(), new FieldEntry(schema.edy, new FieldHandler(aivh)));
        p.Add(schema.ecq.dpj(), new FieldEntry(schema.ecq, new FieldHandler(aiox)));
        p.Add(schema.eej.dpj(), new FieldEntry(schema.eej, new FieldHandler(aipm)));
        p.Add(schema.eav.dpj(), new FieldEntry(schema.eav, new FieldHandler(aiog)));
        p.Add(schema.eay.dpj(), new FieldEntry(schema.eay, new FieldHandler(aiyu)));
        p.Add(schema.dxd.dpj(), new FieldEntry(schema.dxd, new FieldHandler(ainr)));
        p.Add(schema.dzm.dpj(), new FieldEntry(schema.dzm, new FieldHandler(aitm)));
        p.Add(schema.eap.dpj(), new FieldEntry(schema.eap, new FieldHandler(aiwe)));
        p.Add(schema.ebi.dpj(), new FieldEntry(schema.ebi, new FieldHandler(aivs)));
        p.Add(schema.edc.dpj(), new FieldEntry(schema.edc, new FieldHandler(aisw)));
        p.Add(schema.dzj.dpj(), new FieldEntry(schema.dzj, new FieldHandler(aioh)));
        // Adding a field means one more line here, with the same schema member used for both the
        // key and the descriptor. Using different members would file one field's descriptor under
        // another field's key. Keep the total at or below 256 to stay within the initial capacity,
        // or raise the 256 above.
        p.Add(schema.eac.dpj(), new FieldEntry(schema.eac, new FieldHandler(aiuo)));
        p.Add(schema.ean.dpj(), new FieldEntry(schema.ean, new FieldHandler(aiph)));
        p.Add(schema.dzn.dpj(), new FieldEntry(schema.dzn, new FieldHandler(airf)));
        p.Add(schema.ecw.dpj(), new FieldEntry(schema.ecw, new FieldHandler(airx)));
        p.Add(schema.dzv.dpj(), new FieldEntry(schema.dzv, new FieldHandler(aity)));
        p.Add(schema.eef.dpj(), new FieldEntry(schema.eef, new FieldHandler(aiwi)));
        p.Add(schema.dzu.dpj(), new FieldEntry(schema.dzu, new FieldHandler(aivx)));
        p.Add(schema.ebt.dpj(), new FieldEntry(schema.ebt, new FieldHandler(aing)));
        p.Add(schema.dyc.dpj(), new FieldEntry(schema.dyc, new FieldHandler(aiyi)));
        p.Add(schema.dyq.dpj(), new FieldEntry(schema.dyq, new FieldHandler(aiyo)));
        p.Add(schema.eae.dpj(), new FieldEntry(schema.eae, new FieldHandler(aiqm)));
        p.Add(schema.eco.dpj(), new FieldEntry(schema.eco, new FieldHandler(aima)));
        p.Add(schema.ebh.dpj(), new FieldEntry(schema.ebh, new FieldHandler(aina)));
        p.Add(schema.dyp.dpj(), new FieldEntry(schema.dyp, new FieldHandler(aisz)));
        p.Add(schema.efi.dpj(), new FieldEntry(schema.efi, new FieldHandler(aiol)));
        p.Add(schema.eau.dpj(), new FieldEntry(schema.eau, new FieldHandler(aitb)));
        p.Add(schema.eek.dpj(), new FieldEntry(schema.eek, new FieldHandler(aiqn)));
        p.Add(schema.dzr.dpj(), new FieldEntry(schema.dzr, new FieldHandler(aiqf)));
        p.Add(schema.efa.dpj(), new FieldEntry(schema.efa, new FieldHandler(aiod)));
        p.Add(schema.ede.dpj(), new FieldEntry(schema.ede, new FieldHandler(aipy)));
        p.Add(schema.eem.dpj(), new FieldEntry(schema.eem, new FieldHandler(aiqt)));
        p.Add(schema.eaz.dpj(), new FieldEntry(schema.eaz, new FieldHandler(aiwk)));
        p.Add(schema.eel.dpj(), new FieldEntry(schema.eel, new FieldHandler(aine)));
        p.Add(schema.dxs.dpj(), new FieldEntry(schema.dxs, new FieldHandler(aiyx)));
        p.Add(schema.dza.dpj(), new FieldEntry(schema.dza, new FieldHandler(aimy)));
        p.Add(schema.ebd.dpj(), new FieldEntry(schema.ebd, new FieldHandler(aiun)));
        p.Add(schema.eet.dpj(), new FieldEntry(schema.eet, new FieldHandler(aizb)));
        p.Add(schema.ecm.dpj(), new FieldEntry(schema.ecm, new FieldHandler(aimb)));
        p.Add(schema.edx.dpj(), new FieldEntry(schema.edx, new FieldHandler(aiwu)));
        p.Add(schema.ecp.dpj(), new FieldEntry(schema.ecp, new FieldHandler(aiqa)));
        // If any dpj() call or FieldEntry constructor throws, the exception leaves the method at
        // that line. The entries already added are lost with the local dictionary, and the caller
        // receives no partial index.
        p.Add(schema.eai.dpj(), new FieldEntry(schema.eai, new FieldHandler(aiqy)));
        p.Add(schema.eao.dpj(), new FieldEntry(schema.eao, new FieldHandler(aiqk)));
        p.Add(schema.ebe.dpj(), new FieldEntry(schema.ebe, new FieldHandler(aiqe)));
        p.Add(schema.ebv.dpj(), new FieldEntry(schema.ebv, new FieldHandler(aiwp)));
        p.Add(schema.edm.dpj(), new FieldEntry(schema.edm, new FieldHandler(aiyr)));
        p.Add(schema.dxc.dpj(), new FieldEntry(schema.dxc, new FieldHandler(airp)));
        p.Add(schema.dzw.dpj(), new FieldEntry(schema.dzw, new FieldHandler(aiwt)));
        p.Add(schema.eey.dpj(), new FieldEntry(schema.eey, new FieldHandler(ainy)));
        p.Add(schema.ech.dpj(), new FieldEntry(schema.ech, new FieldHandler(aisj)));
        p.Add(schema.dyr.dpj(), new FieldEntry(schema.dyr, new FieldHandler(aiqo)));
        p.Add(schema.efg.dpj(), new FieldEntry(schema.efg, new FieldHandler(aiua)));
        p.Add(schema.dzp.dpj(), new FieldEntry(schema.dzp, new FieldHandler(aivw)));
        p.Add(schema.dxg.dpj(), new FieldEntry(schema.dxg, new FieldHandler(aiyh)));
        p.Add(schema.dyd.dpj(), new FieldEntry(schema.dyd, new FieldHandler(aiuz)));
        p.Add(schema.eeo.dpj(), new FieldEntry(schema.eeo, new FieldHandler(aiuf)));
        p.Add(schema.dzt.dpj(), new FieldEntry(schema.dzt, new FieldHandler(aits)));
        p.Add(schema.eex.dpj(), new FieldEntry(schema.eex, new FieldHandler(aiop)));
        p.Add(schema.edd.dpj(), new FieldEntry(schema.edd, new FieldHandler(aion)));
        p.Add(schema.ebc.dpj(), new FieldEntry(schema.ebc, new FieldHandler(aiqw)));
        p.Add(schema.dxz.dpj(), new FieldEntry(schema.dxz, new FieldHandler(aisu)));
        p.Add(schema.dzd.dpj(), new FieldEntry(schema.dzd, new FieldHandler(aioo)));
        p.Add(schema.dyn.dpj(), new FieldEntry(schema.dyn, new FieldHandler(aixj)));
        p.Add(schema.dzo.dpj(), new FieldEntry(schema.dzo, new FieldHandler(ainz)));
        p.Add(schema.edn.dpj(), new FieldEntry(schema.edn, new FieldHandler(aisl)));
        // Final entry. Once it is added, p holds 205 entries, 30 from the braced blocks and 175
        // from the single-line calls, provided no Add threw.
        p.Add(schema.edb.dpj(), new FieldEntry(schema.edb, new FieldHandler(aiyd)));
        // The dictionary is returned without copying or wrapping, so the caller owns it and may
        // add or remove entries. Since each call builds a new dictionary, such changes stay with
        // that caller's instance and reach neither the schema nor later calls.
        return p;
    }
}
