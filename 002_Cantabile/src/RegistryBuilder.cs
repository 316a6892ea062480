/*
 * Builds a fresh lookup table that maps an integer key, taken from each descriptor in a
 * ResourceSet, to a Binding that pairs that descriptor with the callback handling it.
 * BuildBindings makes an empty dictionary, then a local helper reads each descriptor's key and
 * stores the pair, one call per descriptor-callback pairing, and returns the filled table. Nothing
 * is shared between calls: the method is static and every call allocates its own dictionary and
 * Binding objects. The keys must all be distinct, because a repeated key stops the build with an
 * exception.
 */
using System.Collections.Generic;

internal sealed partial class RegistryBuilder
{
    /// <summary>
    /// Builds the table of bindings, keyed by each descriptor's id
    /// </summary>
    private static Dictionary<int, Binding> BuildBindings(ResourceSet resources)
    {
        // The initial capacity of 256 is above the 205 entries registered below, so the table is
        // sized up front and does not have to grow while it is being filled. If more registrations
        // are added past 256, the dictionary simply resizes itself; the number is a sizing hint,
        // not a limit.
        var bindings = new Dictionary<int, Binding>(256);

        // Register a descriptor with the callback that handles it
        void Add(Descriptor descriptor, Callback callback)
        {
            // The key comes from calling ejw() on the descriptor itself, so two different
            // descriptors that return the same int collide. Dictionary.Add throws
            // ArgumentException on a duplicate key rather than overwriting, so such a collision
            // aborts the whole build instead of silently replacing the earlier binding. Because
            // the dictionary is local, the partly filled table is then discarded and the caller
            // gets no result.
            bindings.Add(descriptor.ejw(), new Binding(descriptor, callback));
        }

        // Each line pairs one ResourceSet member with one callback, and the pairing is fixed here.
        // To change which handler serves a descriptor, edit its line rather than adding a second
        // line for the same descriptor. A second line would repeat the key and make the Add helper
        // throw. The order of the lines does not change any lookup result. It only decides which
        // registration is the one that fails first if two keys clash.
        Add(resources.dkb, aiby);
        Add(resources.dgo, ahxp);
        Add(resources.dkv, ahww);
        Add(resources.dhh, ahrv);
        Add(resources.dec, ahxk);
        Add(resources.dix, ahyc);
        Add(resources.dgy, ahzi);
        Add(resources.dlp, ahrm);
        Add(resources.dez, ahun);
        Add(resources.dkx, ahuw);
        Add(resources.deh, ahvi);
        Add(resources.dli, ahwl);
        Add(resources.dfk, aiap);
        Add(resources.dis, aiak);
        Add(resources.dju, ahra);
        Add(resources.des, aicf);
        Add(resources.dfq, aiab);
        Add(resources.dhs, ahym);
        Add(resources.dkd, aicz);
        Add(resources.dhl, aibl);
        Add(resources.dkh, aicx);
        Add(resources.dfa, ahvy);
        Add(resources.dkq, ahxh);
        Add(resources.dip, ahyi);
        Add(resources.djd, aidm);
        Add(resources.dif, ahqk);
        Add(resources.den, aibq);
        Add(resources.dgt, ahte);
        Add(resources.dij, ahsv);
        Add(resources.dlu, ahud);
        Add(resources.dfi, aibm);
        Add(resources.dfy, ahrs);
        Add(resources.dib, aidn);
        Add(resources.dkc, ahvq);
        Add(resources.dfm, ahyh);
        Add(resources.dgs, ahxg);
        Add(resources.dfv, aibp);
        Add(resources.dku, ahya);
        Add(resources.dlf, ahxb);
        Add(resources.dmc, ahtp);
        Add(resources.dki, aiay);
        Add(resources.djt, aibe);
        Add(resources.dme, aidc);
        Add(resources.dkp, ahzd);
        Add(resources.dhd, ahyw);
        Add(resources.dgh, ahxq);
        Add(resources.djv, ahvf);
        Add(resources.dhr, aiau);
        Add(resources.dje, ahqr);
        Add(resources.dkl, ahzv);
        Add(resources.dkn, ahxa);
        Add(resources.dih, ahth);
        Add(resources.dgq, aiba);
        Add(resources.dfd, ahuk);
        Add(resources.dig, aibw);
        Add(resources.dfl, aiaq);
        Add(resources.dkf, ahxj);
        Add(resources.dma, ahsc);
        Add(resources.dgc, aicd);
        Add(resources.dlb, aidv);
        Add(resources.djp, ahug);
        Add(resources.djw, aico);
        Add(resources.dfw, aicq);
        Add(resources.deq, ahzq);
        Add(resources.dgj, ahrp);
        Add(resources.dky, ahzc);
        Add(resources.dln, ahzf);
        Add(resources.dhp, ahql);
        Add(resources.dgb, aidq);
        Add(resources.dfn, ahvp);
        Add(resources.dkz, ahrg);
        Add(resources.dhc, ahve);
        Add(resources.diz, ahyb);
        Add(resources.dhb, ahqq);
        Add(resources.dim, ahvk);
        Add(resources.dir, ahsz);
        Add(resources.djf, aidt);
        Add(resources.djo, aibc);
        Add(resources.dgg, ahtq);
        Add(resources.djg, ahvs);
        Add(resources.dlo, aibt);
        Add(resources.dgn, ahxt);
        Add(resources.dkj, ahwa);
        Add(resources.dhk, ahro);
        Add(resources.dfp, aiav);
        Add(resources.dhf, ahue);
        Add(resources.dkk, aibk);
        Add(resources.dgi, ahzb);
        Add(resources.ded, aial);
        Add(resources.dio, aiar);
        Add(resources.dhx, ahta);
        Add(resources.dey, ahry);
        Add(resources.dgd, ahul);
        Add(resources.dle, aiax);
        Add(resources.deu, aido);
        Add(resources.dea, aidk);
        Add(resources.dkg, aiat);
        Add(resources.dmd, ahqe);
        Add(resources.dhy, ahuq);
        Add(resources.dkm, ahum);
        // Registrations keep going in the same one-line form; each is independent of the ones
        // around it and reads only its own descriptor from the ResourceSet.
        Add(resources.ddy, ahur);
        Add(resources.del, ahts);
        Add(resources.deb, ahrd);
        Add(resources.din, ahqt);
        Add(resources.dka, aics);
        Add(resources.dfz, ahrr);
        Add(resources.dlr, ahzo);
        Add(resources.dke, ahze);
        Add(resources.dlm, ahtc);
        Add(resources.dia, ahqb);
        Add(resources.dex, ahwu);
        Add(resources.dkr, ahsn);
        Add(resources.dja, ahrj);
        Add(resources.dfr, ahxu);
        Add(resources.dji, ahvh);
        Add(resources.diw, aibi);
        Add(resources.deg, ahrb);
        Add(resources.dfx, aidg);
        Add(resources.dlw, ahwc);
        Add(resources.dfs, aiaj);
        Add(resources.dha, aidl);
        Add(resources.ddx, ahuc);
        Add(resources.dls, ahwb);
        Add(resources.djy, ahvc);
        Add(resources.dhi, ahvv);
        Add(resources.djm, ahzj);
        Add(resources.dhg, aibo);
        Add(resources.der, ahyr);
        Add(resources.dff, ahvx);
        Add(resources.djn, aibu);
        Add(resources.dlx, aidp);
        Add(resources.did, ahuo);
        Add(resources.dge, ahwk);
        Add(resources.dhu, aibz);
        Add(resources.dej, ahwy);
        Add(resources.diq, ahtd);
        Add(resources.dgf, aicn);
        Add(resources.dly, aicv);
        Add(resources.dhm, ahsk);
        Add(resources.diu, ahrl);
        Add(resources.djz, ahqd);
        Add(resources.det, ahtw);
        Add(resources.dll, ahvg);
        Add(resources.dik, ahtz);
        Add(resources.def, aicu);
        Add(resources.dii, ahtm);
        Add(resources.dlq, ahvw);
        Add(resources.dmb, ahsy);
        Add(resources.djc, ahyf);
        Add(resources.dhw, ahrh);
        Add(resources.dit, aicc);
        Add(resources.dlk, aiaw);
        Add(resources.dei, ahrw);
        Add(resources.dhz, aicm);
        Add(resources.dgz, ahsp);
        Add(resources.djs, aidh);
        Add(resources.dkw, ahqj);
        Add(resources.dht, ahtk);
        Add(resources.djk, ahxz);
        Add(resources.djl, ahxy);
        Add(resources.dic, ahrf);
        Add(resources.dgr, ahuh);
        Add(resources.dgu, aidr);
        Add(resources.dko, aiag);
        Add(resources.ddz, ahsi);
        Add(resources.dla, ahvr);
        Add(resources.dfh, ahzp);
        Add(resources.dho, ahqi);
        Add(resources.dem, aict);
        Add(resources.djr, ahty);
        Add(resources.dhe, ahtb);
        Add(resources.dgw, aibn);
        Add(resources.dfu, ahzh);
        Add(resources.dee, ahqx);
        Add(resources.dlz, aiae);
        Add(resources.dft, aiad);
        Add(resources.diy, ahut);
        Add(resources.dlg, ahqn);
        Add(resources.dlv, ahrq);
        Add(resources.dev, ahqg);
        Add(resources.dhv, ahuz);
        Add(resources.djh, aidd);
        Add(resources.dfj, ahxm);
        Add(resources.dgx, ahtu);
        Add(resources.dfe, ahys);
        Add(resources.dlj, ahwz);
        Add(resources.dgm, ahsf);
        Add(resources.dlh, aiai);
        Add(resources.djx, ahuv);
        Add(resources.dld, aida);
        Add(resources.dep, ahxs);
        Add(resources.dhq, ahuf);
        Add(resources.dgk, ahxe);
        Add(resources.dfo, ahqo);
        Add(resources.dkt, ahru);
        Add(resources.dhj, ahqy);
        Add(resources.dlt, ahrk);
        Add(resources.dil, ahzr);
        Add(resources.dew, ahzs);
        Add(resources.dks, aidi);
        Add(resources.dgp, ahxd);
        Add(resources.die, ahsx);
        Add(resources.dgv, ahyq);
        Add(resources.dfc, ahvb);
        // This is the last of the 205 registrations. Any entry added after it must still give a
        // key that no earlier descriptor gives, or the build fails.
        Add(resources.dek, ahqu);

        // The caller gets the fully built dictionary only if every registration succeeded. A
        // lookup with a key that was never registered is not handled here and follows the normal
        // Dictionary behaviour for missing keys.
        return bindings;
    }
}
