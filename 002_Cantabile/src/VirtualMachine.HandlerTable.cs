/*
 * Builds the lookup that the virtual machine uses to go from an integer instruction code to an
 * opcode object and its handler. One static method fills a dictionary by pairing each opcode from
 * the given OpCodeSet with one handler, keyed by the value that opcode's GetCode returns. A local
 * helper wraps each pair in a HandlerEntry, so a lookup returns the opcode together with its
 * handler. Every registration goes through Dictionary.Add, so two opcodes that report the same
 * code make construction throw instead of one replacing the other.
 */
using System.Collections.Generic;

internal sealed partial class VirtualMachine
{
    // Build the map from instruction code to its handler entry
    private static Dictionary<int, HandlerEntry> CreateHandlerTable(OpCodeSet opCodes)
    {
        // Exactly 205 entries are registered below, so an initial capacity of 256 holds them all
        // without the dictionary growing. Capacity is only a hint, so adding registrations past
        // 256 still works and costs only a resize.
        var table = new Dictionary<int, HandlerEntry>(256);

        // This local function captures table, so every registration writes into the same
        // dictionary. It takes the opcode object rather than a raw code, so the key and the stored
        // OpCode come from one value and cannot disagree.
        void Add(OpCode opCode, Handler handler)
        {
            // GetCode is called once per registration. Dictionary.Add throws ArgumentException if
            // that code is already a key, so a duplicate code shows up when the table is built
            // instead of silently overwriting an earlier handler.
            table.Add(opCode.GetCode(), new HandlerEntry(opCode, handler));
        }

        // Because this method is static, the handlers named here are used without an instance, and
        // the compiler accepts only static members in that position. Dictionary lookups do not
        // depend on insertion order, so the order of these calls only decides which duplicate, if
        // any, is reported first.
        Add(opCodes.dgv, ahly);
        Add(opCodes.dig, ahtd);
        Add(opCodes.dmp, ahop);
        Add(opCodes.dgh, ahxg);
        Add(opCodes.dgy, ahvc);
        Add(opCodes.dmv, ahys);
        Add(opCodes.din, ahtx);
        Add(opCodes.doj, ahog);
        Add(opCodes.djd, ahrp);
        Add(opCodes.djj, ahsg);
        Add(opCodes.dgp, ahxh);
        Add(opCodes.dlk, ahmd);
        Add(opCodes.don, ahtg);
        Add(opCodes.dls, ahyt);
        Add(opCodes.dlw, ahtb);
        Add(opCodes.dkk, ahpm);
        Add(opCodes.dms, ahoj);
        Add(opCodes.dhn, ahrx);
        Add(opCodes.dng, ahqh);
        Add(opCodes.djh, ahpo);
        Add(opCodes.dgk, ahol);
        Add(opCodes.dmz, ahwl);
        Add(opCodes.dkz, ahuk);
        Add(opCodes.doh, ahmg);
        Add(opCodes.dmq, ahpf);
        Add(opCodes.dkn, ahsh);
        Add(opCodes.dja, ahpx);
        Add(opCodes.dkw, ahyc);
        Add(opCodes.dmt, ahpy);
        Add(opCodes.djg, ahyp);
        Add(opCodes.dmf, ahwv);
        Add(opCodes.dnx, ahsc);
        Add(opCodes.dod, ahxq);
        Add(opCodes.dkl, ahrw);
        Add(opCodes.dmi, ahvr);
        Add(opCodes.dme, ahyx);
        Add(opCodes.dlp, ahso);
        Add(opCodes.dlb, ahxr);
        Add(opCodes.dip, ahmv);
        Add(opCodes.dnf, ahpg);
        Add(opCodes.djn, ahsp);
        Add(opCodes.djc, ahnr);
        Add(opCodes.diz, ahvw);
        Add(opCodes.dif, ahts);
        Add(opCodes.dlj, ahvg);
        Add(opCodes.dio, ahnu);
        Add(opCodes.dkt, ahpu);
        Add(opCodes.dko, ahrb);
        Add(opCodes.djq, ahqp);
        Add(opCodes.dkv, ahov);
        Add(opCodes.dgl, ahwj);
        Add(opCodes.dis, ahql);
        Add(opCodes.dnt, ahva);
        Add(opCodes.dmc, ahvl);
        Add(opCodes.dkx, ahmb);
        Add(opCodes.dob, ahte);
        Add(opCodes.dgi, ahwa);
        Add(opCodes.dgn, ahwm);
        Add(opCodes.dlv, ahls);
        Add(opCodes.dgz, ahpl);
        Add(opCodes.dik, ahpr);
        Add(opCodes.dlt, ahqe);
        Add(opCodes.dni, ahsv);
        Add(opCodes.dnv, ahqa);
        Add(opCodes.did, ahyo);
        Add(opCodes.dhv, ahor);
        Add(opCodes.djw, ahpk);
        Add(opCodes.dlo, ahqc);
        Add(opCodes.dlx, ahxz);
        Add(opCodes.djr, ahpc);
        Add(opCodes.dns, ahmh);
        Add(opCodes.dlh, ahnj);
        Add(opCodes.dkp, ahxi);
        Add(opCodes.dho, ahsy);
        Add(opCodes.dnk, ahmi);
        Add(opCodes.dma, ahoh);
        Add(opCodes.dle, ahvm);
        Add(opCodes.dhx, ahws);
        Add(opCodes.dmx, ahqg);
        Add(opCodes.dku, ahyd);
        Add(opCodes.djz, ahyv);
        Add(opCodes.dgx, ahyl);
        Add(opCodes.dgt, ahsz);
        Add(opCodes.dka, ahxm);
        Add(opCodes.dla, ahvs);
        Add(opCodes.dnh, ahyn);
        Add(opCodes.dhg, ahtk);
        Add(opCodes.djk, ahpi);
        Add(opCodes.dhf, ahmn);
        Add(opCodes.dlf, ahlu);
        Add(opCodes.dil, ahvz);
        Add(opCodes.dmk, ahqk);
        Add(opCodes.dke, ahqo);
        Add(opCodes.doe, ahmw);
        Add(opCodes.dir, ahod);
        Add(opCodes.dom, ahng);
        Add(opCodes.dij, ahow);
        Add(opCodes.dhj, ahwy);
        Add(opCodes.dkf, ahnf);
        Add(opCodes.dgo, ahtt);
        Add(opCodes.djm, ahou);
        Add(opCodes.dhc, ahuf);
        Add(opCodes.dnb, ahnx);
        Add(opCodes.dlc, ahzf);
        Add(opCodes.dgm, ahvq);
        Add(opCodes.dkj, ahtj);
        Add(opCodes.dnm, ahss);
        Add(opCodes.div, ahsw);
        Add(opCodes.dks, ahsk);
        Add(opCodes.dnq, ahxe);
        Add(opCodes.dji, ahvn);
        Add(opCodes.dhh, ahqx);
        Add(opCodes.diu, ahoq);
        Add(opCodes.dit, ahud);
        Add(opCodes.dkr, ahrs);
        Add(opCodes.diw, ahyy);
        Add(opCodes.dog, ahmo);
        Add(opCodes.dgu, ahos);
        Add(opCodes.doc, ahpz);
        Add(opCodes.dht, ahvo);
        Add(opCodes.dno, ahue);
        Add(opCodes.djv, ahtf);
        Add(opCodes.dnz, ahsb);
        Add(opCodes.dmh, ahre);
        Add(opCodes.dnc, ahpt);
        Add(opCodes.dkh, ahwh);
        Add(opCodes.dgw, ahoz);
        Add(opCodes.dje, ahma);
        Add(opCodes.dhr, ahyz);
        Add(opCodes.dld, ahsj);
        Add(opCodes.dnd, ahpd);
        Add(opCodes.dhs, ahyk);
        Add(opCodes.doi, ahru);
        Add(opCodes.dlz, ahoe);
        Add(opCodes.dmn, ahob);
        Add(opCodes.diy, ahmj);
        Add(opCodes.dhm, ahxs);
        Add(opCodes.dhl, ahsl);
        Add(opCodes.dli, ahti);
        Add(opCodes.dnl, ahrg);
        Add(opCodes.dnn, ahzc);
        Add(opCodes.dgr, ahuj);
        Add(opCodes.djl, ahmu);
        Add(opCodes.dmy, ahxp);
        Add(opCodes.dkd, ahxn);
        Add(opCodes.diq, ahto);
        Add(opCodes.dii, ahux);
        Add(opCodes.dhq, ahxx);
        Add(opCodes.dju, ahze);
        Add(opCodes.dia, ahst);
        Add(opCodes.dix, ahtn);
        Add(opCodes.djx, ahvu);
        // This line calls table.Add directly rather than the Add helper. The key is the code of
        // dhu, and the stored entry carries dhu and ahxj, so looking up dhu's code yields an
        // entry whose OpCode is dhu.
        table.Add(opCodes.dhu.GetCode(), new HandlerEntry(opCodes.dhu, ahxj));
        // Registrations resume in the helper form after the direct call above. Both forms build
        // the same kind of entry: one opcode's own code as the key, mapped to that opcode and its
        // handler.
        Add(opCodes.djf, ahzm);
        Add(opCodes.dnj, ahwu);
        Add(opCodes.dhw, ahqy);
        Add(opCodes.dol, ahnw);
        Add(opCodes.dhi, ahzk);
        Add(opCodes.dhe, ahwk);
        Add(opCodes.dok, ahra);
        Add(opCodes.dmo, ahph);
        Add(opCodes.dln, ahtm);
        Add(opCodes.dny, ahrm);
        Add(opCodes.dic, ahvp);
        Add(opCodes.dll, ahup);
        Add(opCodes.dlg, ahul);
        Add(opCodes.dnu, ahnb);
        Add(opCodes.djy, ahvb);
        Add(opCodes.dhd, ahwx);
        Add(opCodes.dki, ahrz);
        Add(opCodes.doo, ahrf);
        Add(opCodes.dlu, ahnn);
        Add(opCodes.dne, ahnl);
        Add(opCodes.dmw, ahzj);
        Add(opCodes.dml, ahyg);
        Add(opCodes.dkm, ahmm);
        Add(opCodes.djt, ahpp);
        Add(opCodes.dky, ahyi);
        Add(opCodes.dgj, ahok);
        Add(opCodes.dih, ahnh);
        Add(opCodes.dgq, ahrc);
        Add(opCodes.dhy, ahqd);
        Add(opCodes.dnp, ahub);
        Add(opCodes.dof, ahvj);
        Add(opCodes.dmd, ahnk);
        Add(opCodes.dlr, ahns);
        Add(opCodes.doa, ahwf);
        Add(opCodes.dna, ahuu);
        Add(opCodes.dim, ahwo);
        // dly gets its entry under its own code, paired with ahxk. If the codes of dhu and dly
        // match, this Add throws.
        Add(opCodes.dly, ahxk);
        // Each opcodes field is read once, at the moment its line runs. Replacing a field of the
        // OpCodeSet after this method returns leaves this table's keys and entries unchanged.
        Add(opCodes.dkg, ahxv);
        Add(opCodes.dhb, ahmq);
        Add(opCodes.dmu, ahoo);
        Add(opCodes.dkb, ahzg);
        Add(opCodes.djp, ahqf);
        Add(opCodes.dha, ahmp);
        Add(opCodes.dkc, ahww);
        Add(opCodes.dhk, ahtu);
        Add(opCodes.djo, ahxl);
        Add(opCodes.dmm, ahmx);
        Add(opCodes.dnr, ahmr);
        Add(opCodes.djs, ahvy);
        Add(opCodes.dhz, ahtw);
        Add(opCodes.djb, ahse);
        Add(opCodes.dmb, ahqr);

        // Each call builds and returns a new dictionary, so two calls yield different tables only
        // if they are given OpCodeSets whose codes differ.
        return table;
    }
}
