/*
 * Builds a lookup table from the integer value each request name's dhh() returns to a dgx entry
 * pairing that name with its handler. The local Add helper writes into the map it captures, so the
 * map is filled only by the fixed list of registrations that follows. The finished dictionary is
 * returned to the caller, and every call builds a fresh map. A repeated key stops the build with
 * an exception rather than replacing the earlier handler.
 */
using System.Collections.Generic;

internal sealed partial class HandlerRegistry
{
    // Maps the hash of each request name to its handler entry
    private static Dictionary<int, dgx> BuildHandlerMap(bj names)
    {
        // The 256 initial capacity is more than the 205 registrations below, so the dictionary
        // never grows while it is being filled.
        var map = new Dictionary<int, dgx>(256);

        // The handler arguments below are method groups, and passing them here converts each one
        // to dfx. Every entry stores both the name and the handler, so someone who finds an entry
        // by its integer key can still read the original name.
        void Add(c name, dfx handler)
        {
            // Dictionary.Add throws ArgumentException when a key is already present. If two
            // different names return the same dhh() value, the whole build fails instead of one
            // handler silently replacing the other. dhh() runs on each name, so a null names
            // argument, or a null name field, throws NullReferenceException at the first such Add.
            map.Add(name.dhh(), new dgx(name, handler));
        }

        // As an example, if names.ebe.dhh() returns 42, then map[42] becomes an entry holding
        // names.ebe and aiyh, and looking up 42 later returns that pair.
        Add(names.ebe, aiyh);
        // The order of these calls does not change any lookup result. It only decides which Add is
        // the one that throws when a key is repeated.
        Add(names.ecj, aiwm);
        Add(names.dyo, aiza);
        Add(names.dxv, aitr);
        Add(names.dwh, aiwu);
        Add(names.dwr, aiwi);
        Add(names.edd, ajde);
        Add(names.dzm, aizi);
        Add(names.dxz, aiui);
        Add(names.ebi, ajdz);
        Add(names.dyr, aiya);
        Add(names.dyj, ajdo);
        Add(names.dwz, ajcn);
        Add(names.dwj, ajcf);
        Add(names.ebf, aixg);
        Add(names.ecl, aiyo);
        Add(names.ebw, ajeq);
        Add(names.dzx, ajhd);
        Add(names.eby, aiyn);
        Add(names.dxe, ajgy);
        Add(names.dxh, aiym);
        Add(names.dwg, ajdq);
        Add(names.dxs, ajcg);
        Add(names.eap, aiuh);
        Add(names.ecv, ajak);
        Add(names.dwk, aivd);
        Add(names.dvp, ajgv);
        Add(names.eba, aizb);
        Add(names.dze, ajan);
        Add(names.dxd, ajgx);
        Add(names.dzw, aixd);
        Add(names.ecg, ajft);
        Add(names.dwv, ajfw);
        Add(names.dvo, ajdp);
        Add(names.ecu, ajgw);
        Add(names.dvu, ajbh);
        Add(names.dvt, aiyp);
        Add(names.dwf, ajgu);
        Add(names.dvg, ajdj);
        Add(names.dvf, aiug);
        Add(names.dvr, ajfc);
        Add(names.dxp, aiww);
        Add(names.ebp, ajar);
        Add(names.ede, aizk);
        Add(names.dzg, ajbo);
        Add(names.dxk, ajgr);
        Add(names.dxq, aivv);
        Add(names.dwp, ajeg);
        Add(names.dvc, ajed);
        Add(names.ebn, ajgz);
        Add(names.dzs, ajbd);
        Add(names.dvn, aiwn);
        Add(names.eal, ajaq);
        Add(names.dzo, ajai);
        Add(names.ecx, aivk);
        Add(names.dyl, ajau);
        Add(names.dzt, ajha);
        Add(names.dxf, aiyx);
        Add(names.dzv, aizf);
        Add(names.dzu, aizm);
        Add(names.dvw, aixc);
        Add(names.dvs, aiyt);
        Add(names.dyq, aixy);
        Add(names.dvb, ajen);
        Add(names.dvj, aivo);
        Add(names.eck, ajgt);
        Add(names.ebo, aizp);
        Add(names.eay, aizq);
        Add(names.eco, ajda);
        Add(names.dza, aive);
        Add(names.dvi, ajbp);
        Add(names.ecy, ajgd);
        Add(names.eab, aium);
        Add(names.dwi, ajec);
        Add(names.dxt, aiub);
        Add(names.ead, aivc);
        Add(names.dzk, ajbl);
        Add(names.dxo, aiyl);
        Add(names.dws, ajdc);
        Add(names.ebv, ajbu);
        Add(names.dwa, ajbq);
        Add(names.dwl, aits);
        Add(names.ecq, aiuy);
        Add(names.dwn, aixl);
        Add(names.eao, aivu);
        Add(names.dwb, aiuu);
        Add(names.duy, ajem);
        Add(names.dww, aivj);
        Add(names.dyv, ajgq);
        Add(names.ecp, ajff);
        Add(names.edb, ajcw);
        Add(names.dvy, ajbw);
        Add(names.dux, aivg);
        Add(names.dxw, ajef);
        Add(names.dvx, ajfr);
        Add(names.dyw, ajgi);
        Add(names.eaa, aixz);
        Add(names.dwx, aitt);
        Add(names.dyh, ajei);
        Add(names.dva, aivq);
        Add(names.dvd, aiwz);
        Add(names.dvq, aivz);
        // Each name field of names is used once in this list. To add a request, add a single line
        // whose name's dhh() value differs from every key already in the list.
        Add(names.dwm, aivi);
        Add(names.dxr, aiux);
        Add(names.ecb, ajdl);
        Add(names.dzr, ajcu);
        Add(names.dye, aiuv);
        Add(names.dwy, ajel);
        Add(names.dxu, ajcb);
        Add(names.dxa, ajfh);
        Add(names.eaf, aiwe);
        Add(names.eda, aivf);
        Add(names.ebl, aiur);
        Add(names.ebt, ajae);
        Add(names.ecz, ajbz);
        Add(names.dzp, ajet);
        Add(names.ebr, aiud);
        Add(names.edc, ajbe);
        Add(names.dyc, aitx);
        Add(names.eci, ajdu);
        Add(names.ebk, aiyq);
        Add(names.dvl, ajbj);
        Add(names.ebj, ajco);
        Add(names.dxi, ajao);
        Add(names.dyf, ajfx);
        Add(names.ecw, ajcm);
        Add(names.eax, ajbr);
        Add(names.eah, aixr);
        Add(names.dzf, ajfb);
        Add(names.dxc, aizl);
        Add(names.dyn, ajhi);
        Add(names.dzc, ajhe);
        Add(names.dwt, ajdx);
        Add(names.dzq, ajeh);
        Add(names.eae, aiwf);
        Add(names.dyg, ajhj);
        Add(names.dzj, aivw);
        Add(names.dyt, ajbt);
        Add(names.dwq, ajci);
        Add(names.dwd, ajby);
        Add(names.dve, ajfp);
        Add(names.dxg, ajcj);
        Add(names.ean, aiwt);
        Add(names.eaj, aiwy);
        Add(names.dxx, aiwo);
        Add(names.dzd, aiyk);
        Add(names.dyb, ajfn);
        Add(names.dvh, ajfl);
        Add(names.dyx, aixk);
        Add(names.dxm, aiuw);
        Add(names.dvm, aixw);
        Add(names.eav, aiyg);
        Add(names.ebg, ajah);
        Add(names.eai, ajbf);
        Add(names.dvk, ajab);
        Add(names.dvv, aiyc);
        Add(names.eca, ajag);
        Add(names.dyy, ajdn);
        Add(names.eaw, aixj);
        Add(names.ear, aitz);
        Add(names.ebd, ajay);
        Add(names.dxy, ajaz);
        Add(names.dyi, ajfq);
        Add(names.eag, aiyf);
        Add(names.dzb, aixe);
        Add(names.dya, ajek);
        Add(names.eaz, ajcz);
        Add(names.ebc, aiys);
        Add(names.dxn, ajfz);
        Add(names.dwu, ajct);
        Add(names.ebq, ajex);
        Add(names.ebz, aiup);
        Add(names.ecc, aiuc);
        Add(names.dyu, ajfo);
        Add(names.ecr, ajav);
        Add(names.dys, ajbn);
        Add(names.dzh, aixv);
        Add(names.duz, ajcl);
        Add(names.eau, ajax);
        Add(names.ece, ajbv);
        Add(names.ecm, aizw);
        Add(names.ect, ajdi);
        Add(names.dzl, aizg);
        Add(names.dyd, aiua);
        Add(names.ech, ajea);
        Add(names.dym, aiwv);
        Add(names.ebs, aiyb);
        Add(names.dzn, ajfi);
        Add(names.eam, aiyi);
        Add(names.dyk, ajbi);
        Add(names.dxj, aiwa);
        Add(names.ebm, aixf);
        Add(names.dzz, ajdf);
        Add(names.ebh, ajhl);
        Add(names.eak, aiuq);
        Add(names.dzi, aiyy);
        Add(names.dwc, ajgp);
        Add(names.ecf, aizz);
        Add(names.eat, ajck);
        Add(names.ebb, aixa);
        Add(names.ebx, aixt);
        Add(names.dvz, ajgb);
        Add(names.eaq, ajhf);
        Add(names.dxl, aiyu);
        // This is the last registration. Any name that is not in the list has no key in the map,
        // so a lookup by its value finds no entry.
        Add(names.dwo, aivb);
        // The map is returned without being copied or wrapped, so the caller can still add or
        // remove entries after it is built.
        return map;
    }
}
