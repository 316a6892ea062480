/*
 * Builds a lookup from an integer key to a descriptor that pairs each field symbol read from a
 * layout with an accessor. A single static factory fills a fresh dictionary through a local
 * helper, one call per pair, and hands the filled dictionary back to its caller. Keys come from
 * each symbol's efe() result, so the build only succeeds if those results are distinct across all
 * the listed symbols.
 */
using System.Collections.Generic;

internal sealed partial class FieldDescriptorMap
{
    /// <summary>
    /// Returns a new dictionary on every call, and nothing is cached or shared here, so callers
    /// that want one map per layout must keep the result themselves. A null layout throws
    /// NullReferenceException at the first member read below.
    /// </summary>
    private static Dictionary<int, FieldDescriptor> CreateDescriptors(TypeLayout layout)
    {
        // A capacity of 256 covers the 205 entries added below, so the table never has to grow
        // while it is being filled. Adding more than 51 further pairs would make it resize once,
        // which is harmless but costs a rehash.
        Dictionary<int, FieldDescriptor> descriptors = new Dictionary<int, FieldDescriptor>(256);

        // Captures the dictionary so each registration is one short call. The key is computed from
        // the symbol, never from the accessor.
        void Add(FieldSymbol symbol, FieldAccessor accessor)
        {
            // Dictionary.Add throws ArgumentException on a repeated key rather than overwriting
            // it. If two symbols return the same efe() value, the whole build fails and no
            // partially filled map reaches the caller. A null symbol throws when efe() is called
            // on it.
            descriptors.Add(symbol.efe(), new FieldDescriptor(symbol, accessor));
        }

        // Each line pairs one layout member with the accessor passed beside it. Swapping two
        // accessors would silently attach them to the wrong fields, because nothing here checks
        // beyond the parameter types. The order of these calls does not affect lookups; it only
        // decides which of two clashing symbols surfaces in the exception.
        Add(layout.ebd, aing);
        Add(layout.ebf, airr);
        Add(layout.dzh, aimq);
        Add(layout.eeq, aiuu);
        Add(layout.ede, aitv);
        Add(layout.eci, aiof);
        Add(layout.eem, aioo);
        Add(layout.dyv, aiuc);
        Add(layout.ecm, aiww);
        Add(layout.ecg, aivy);
        Add(layout.edy, aiqk);
        Add(layout.dxa, airc);
        Add(layout.edj, aink);
        Add(layout.ebm, aiwu);
        Add(layout.dwu, aixa);
        Add(layout.ecy, aiqf);
        Add(layout.dyd, aiwd);
        Add(layout.ebc, airj);
        Add(layout.dxz, aiph);
        Add(layout.edc, ailo);
        Add(layout.dxx, aixk);
        Add(layout.ebp, aimu);
        Add(layout.dws, aimr);
        Add(layout.ebz, aimt);
        Add(layout.eew, airw);
        Add(layout.ebu, aimx);
        Add(layout.dzy, aitk);
        Add(layout.eeg, aiqa);
        Add(layout.edb, aivw);
        Add(layout.edu, aixv);
        Add(layout.dyp, ailg);
        Add(layout.dyu, aism);
        Add(layout.dzj, aivr);
        Add(layout.dxk, ailt);
        Add(layout.ecn, aimv);
        Add(layout.ecd, aiku);
        Add(layout.eap, aiqd);
        Add(layout.dyl, aist);
        Add(layout.edw, aioi);
        Add(layout.dyh, aipr);
        Add(layout.edr, aixg);
        Add(layout.eaw, airt);
        Add(layout.eac, aimk);
        Add(layout.eae, airu);
        Add(layout.dxd, airl);
        Add(layout.eeo, aiuq);
        Add(layout.dxs, aimj);
        Add(layout.dww, aimn);
        Add(layout.dzw, airn);
        Add(layout.dzt, airx);
        Add(layout.dzu, aisi);
        Add(layout.dzg, aipi);
        Add(layout.dzv, ainr);
        Add(layout.ect, aioq);
        Add(layout.dye, aiod);
        Add(layout.dwq, aiql);
        Add(layout.ecp, aiso);
        Add(layout.dxq, aimy);
        Add(layout.dyn, aipb);
        Add(layout.eeh, aitw);
        Add(layout.dxh, aixo);
        Add(layout.ecc, ainc);
        Add(layout.edz, aisl);
        Add(layout.ecu, aime);
        Add(layout.eav, aisb);
        Add(layout.ece, aimf);
        Add(layout.dzn, aixu);
        Add(layout.ebl, aint);
        Add(layout.dyx, aimp);
        Add(layout.dyc, aiwb);
        Add(layout.dxl, aisk);
        Add(layout.eay, aivf);
        Add(layout.dyb, aiqe);
        Add(layout.ebg, aisn);
        Add(layout.ecl, aiqi);
        Add(layout.edg, aipc);
        Add(layout.ecx, aiub);
        Add(layout.dxn, airk);
        Add(layout.eec, aiwo);
        Add(layout.edo, aiqc);
        Add(layout.dzr, aips);
        Add(layout.dzk, aiwx);
        Add(layout.dyk, aini);
        Add(layout.eeb, aiqz);
        Add(layout.dxm, aixd);
        Add(layout.eer, ailf);
        Add(layout.dxy, aivb);
        Add(layout.eam, aivi);
        Add(layout.dyf, aiuv);
        Add(layout.eag, aitn);
        Add(layout.eev, aipo);
        Add(layout.dwy, aiwe);
        Add(layout.dxg, ailw);
        Add(layout.dxi, aivq);
        Add(layout.edh, aikn);
        Add(layout.dzc, aivj);
        Add(layout.eda, ailc);
        Add(layout.edi, aiox);
        Add(layout.ebq, aikp);
        Add(layout.edv, aive);
        Add(layout.dxo, aiti);
        Add(layout.dyj, aity);
        // New pairs can go anywhere in this list, because lookups depend only on keys; weigh the
        // running count against the initial capacity above.
        Add(layout.dxe, aioc);
        Add(layout.eau, ainx);
        Add(layout.ear, aiss);
        Add(layout.ecf, aiua);
        Add(layout.ecz, aiws);
        Add(layout.ebj, aivt);
        Add(layout.eah, airo);
        Add(layout.dys, aimo);
        Add(layout.edk, aiqp);
        Add(layout.dzq, aile);
        Add(layout.edd, aiuk);
        Add(layout.dyz, ailn);
        Add(layout.edf, aisa);
        Add(layout.eco, ainq);
        Add(layout.edx, aioa);
        Add(layout.ebe, aiqs);
        Add(layout.edt, aipa);
        Add(layout.eat, ailm);
        Add(layout.eak, aiml);
        Add(layout.dxb, ainp);
        Add(layout.dxp, aixs);
        Add(layout.ebo, ailp);
        Add(layout.eby, ailj);
        Add(layout.dzx, aiuh);
        Add(layout.ecb, aiuz);
        Add(layout.ecq, aits);
        Add(layout.ees, aiue);
        Add(layout.dza, aikl);
        Add(layout.eab, aikg);
        Add(layout.ecv, aiot);
        Add(layout.dxr, aixn);
        Add(layout.eet, aily);
        Add(layout.eep, aipv);
        Add(layout.dzd, aipd);
        Add(layout.dwx, aitx);
        Add(layout.eea, aius);
        Add(layout.dzo, aimm);
        Add(layout.eaa, ains);
        Add(layout.ean, aiqw);
        Add(layout.dzp, aitj);
        Add(layout.eai, aivm);
        Add(layout.dxv, aikj);
        Add(layout.eeu, aiuo);
        Add(layout.dxj, aikz);
        Add(layout.edl, aiwa);
        Add(layout.dxt, airf);
        Add(layout.dyg, airq);
        Add(layout.eba, aisu);
        Add(layout.eds, aixt);
        Add(layout.edp, ainw);
        Add(layout.eaj, aisv);
        Add(layout.eas, aivo);
        Add(layout.ebb, aiuj);
        Add(layout.eck, ailx);
        Add(layout.dze, aivn);
        Add(layout.dzb, aisr);
        Add(layout.dzl, aiwz);
        Add(layout.eed, aitf);
        Add(layout.eaz, aixz);
        Add(layout.dxc, aiki);
        Add(layout.dwp, aium);
        Add(layout.dya, aiqx);
        Add(layout.eel, aixf);
        Add(layout.dzf, aivk);
        Add(layout.edn, aish);
        Add(layout.ecw, aiop);
        Add(layout.dyi, ailh);
        Add(layout.eaf, aixh);
        Add(layout.edq, aikx);
        Add(layout.eei, aisf);
        Add(layout.dxu, aipw);
        Add(layout.eef, aisj);
        Add(layout.dwz, aikr);
        Add(layout.ecj, aiud);
        Add(layout.dzi, aitz);
        Add(layout.dwt, aivh);
        Add(layout.eek, ainm);
        Add(layout.dwv, aitb);
        Add(layout.dyr, aitq);
        Add(layout.een, aixc);
        Add(layout.ebt, ainz);
        Add(layout.dwr, aili);
        Add(layout.ebk, airp);
        Add(layout.ecs, aimz);
        Add(layout.dzs, aikh);
        Add(layout.eej, aioz);
        Add(layout.ebv, aill);
        Add(layout.ebn, ainv);
        Add(layout.ebr, aiov);
        Add(layout.eao, aipq);
        Add(layout.ebh, aiut);
        Add(layout.dyq, aira);
        Add(layout.dyt, aios);
        Add(layout.eaq, aimc);
        Add(layout.ebx, aitp);
        Add(layout.dzz, aiom);
        Add(layout.eax, aisx);
        Add(layout.eee, aipj);
        Add(layout.ebi, aixb);
        Add(layout.eca, aiwk);
        Add(layout.ech, aisp);
        Add(layout.dym, ainn);
        // This is the 205th and final registration.
        Add(layout.ebs, aikq);

        // The dictionary is returned mutable, and this method keeps no reference to it, so
        // anything the caller adds or removes later changes the only copy.
        return descriptors;
    }
}
