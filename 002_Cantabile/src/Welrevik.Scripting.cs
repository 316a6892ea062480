/*
 * Builds a new table on each call that maps integer codes to dga entries. Each entry pairs one
 * member read from the bv argument with a dgy delegate bound to a handler method of this class.
 * Every key comes from calling dpz() on the same member that its entry stores, so a lookup by code
 * returns both that member and the handler to run for it. Nothing is cached between calls: every
 * call reads 205 members, makes 205 Add calls and allocates a fresh set of delegates and entries.
 * The codes must all differ from one another, because a repeated key makes Dictionary.Add throw
 * and the whole build fails.
 */
using System.Collections.Generic;
#nullable enable

internal sealed partial class dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd
{
    private static Dictionary<int, dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga> ajdw(bv @this)
    {
        // The initial capacity of 256 covers the 205 Add calls that follow, so the table never has
        // to resize while it is being filled. Capacity is a sizing hint, not a limit: a 257th
        // entry would still be accepted and would only trigger one internal resize.
        Dictionary<int, dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga> dictionary = new Dictionary<int, dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga>(256);
        // Each line follows the same pattern. C# evaluates Add's arguments left to right, so dpz()
        // runs on the member first and gives the key. The same member expression is then read
        // again and passed to the dga constructor together with the delegate. Because dpz()'s
        // result is used as the key of a Dictionary<int, ...>, it must be an int or a type that
        // converts implicitly to int.
        dictionary.Add(@this.efh.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efh, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyh)));
        // Add is used instead of the indexer. If this member's code equals the one already stored
        // for efh, Dictionary.Add throws ArgumentException instead of overwriting. A collision
        // therefore stops the build rather than silently replacing the earlier handler with this
        // one.
        dictionary.Add(@this.egm.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egm, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwm)));
        // The key is a snapshot taken while the table is built. If the code that dpz() would
        // return for ecr changes afterwards, the entry stays filed under the old number. A lookup
        // with the new number would then miss, even though the entry still holds the same member.
        dictionary.Add(@this.ecr.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecr, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiza)));
        // The expression new dgy(aitr) compiles only if dgy is a delegate type and aitr has a
        // matching parameter list and return type. A handler with the wrong signature is therefore
        // caught at compile time, not when the table is used. Because this method is static, aitr
        // and every other handler named here must be static methods, so the delegates hold no
        // object of this class.
        dictionary.Add(@this.eby.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eby, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aitr)));
        dictionary.Add(@this.eak.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eak, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwu)));
        dictionary.Add(@this.eau.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eau, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwi)));
        dictionary.Add(@this.ehg.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ehg, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajde)));
        dictionary.Add(@this.edp.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edp, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizi)));
        dictionary.Add(@this.ecc.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecc, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiui)));
        dictionary.Add(@this.efl.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efl, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdz)));
        // Lookups do not depend on the order of these lines. A Dictionary finds a value by hashing
        // and comparing the key, not by its position. Order matters only when two members produce
        // the same code: the later of the two Add calls is the one that throws, so the exception
        // points at whichever line comes second.
        dictionary.Add(@this.ecu.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecu, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiya)));
        dictionary.Add(@this.ecm.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecm, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdo)));
        dictionary.Add(@this.ebc.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebc, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcn)));
        dictionary.Add(@this.eam.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eam, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcf)));
        dictionary.Add(@this.efi.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efi, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixg)));
        dictionary.Add(@this.ego.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ego, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyo)));
        dictionary.Add(@this.efz.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efz, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajeq)));
        dictionary.Add(@this.eea.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eea, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajhd)));
        dictionary.Add(@this.egb.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egb, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyn)));
        dictionary.Add(@this.ebh.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebh, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgy)));
        dictionary.Add(@this.ebk.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebk, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiym)));
        dictionary.Add(@this.eaj.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eaj, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdq)));
        dictionary.Add(@this.ebv.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebv, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcg)));
        dictionary.Add(@this.ees.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ees, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiuh)));
        dictionary.Add(@this.egy.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egy, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajak)));
        // This is the 26th Add, so 25 entries are already in the table. That count follows from
        // one Add per line, starting with efh. Count grows by exactly one with each Add that
        // succeeds.
        dictionary.Add(@this.ean.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ean, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivd)));
        dictionary.Add(@this.dzs.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzs, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgv)));
        dictionary.Add(@this.efd.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efd, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizb)));
        dictionary.Add(@this.edh.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edh, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajan)));
        dictionary.Add(@this.ebg.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebg, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgx)));
        dictionary.Add(@this.edz.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edz, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixd)));
        dictionary.Add(@this.egj.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egj, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajft)));
        dictionary.Add(@this.eay.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eay, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfw)));
        dictionary.Add(@this.dzr.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzr, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdp)));
        dictionary.Add(@this.egx.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egx, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgw)));
        dictionary.Add(@this.dzx.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzx, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbh)));
        dictionary.Add(@this.dzw.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzw, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyp)));
        dictionary.Add(@this.eai.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eai, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgu)));
        // Int keys put no restriction on the values of the codes. Zero, negative numbers and
        // int.MinValue are all accepted. Int32.GetHashCode returns the value itself, so each
        // code's hash is simply the code.
        dictionary.Add(@this.dzj.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzj, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdj)));
        dictionary.Add(@this.dzi.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzi, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiug)));
        dictionary.Add(@this.dzu.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzu, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfc)));
        dictionary.Add(@this.ebs.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebs, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiww)));
        dictionary.Add(@this.efs.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efs, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajar)));
        dictionary.Add(@this.ehh.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ehh, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizk)));
        dictionary.Add(@this.edj.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edj, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbo)));
        dictionary.Add(@this.ebn.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebn, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgr)));
        dictionary.Add(@this.ebt.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebt, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivv)));
        dictionary.Add(@this.eas.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eas, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajeg)));
        dictionary.Add(@this.dzf.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzf, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajed)));
        dictionary.Add(@this.efq.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efq, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgz)));
        // This is the 51st entry. If any earlier Add, dpz() call or dga constructor had thrown,
        // control would never reach this point. The half-filled local dictionary is unreachable
        // once the method exits, so a failure gives the caller an exception, never a shorter
        // table.
        dictionary.Add(@this.edv.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edv, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbd)));
        dictionary.Add(@this.dzq.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzq, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwn)));
        dictionary.Add(@this.eeo.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eeo, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajaq)));
        dictionary.Add(@this.edr.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edr, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajai)));
        dictionary.Add(@this.eha.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eha, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivk)));
        dictionary.Add(@this.eco.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eco, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajau)));
        dictionary.Add(@this.edw.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edw, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajha)));
        dictionary.Add(@this.ebi.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebi, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyx)));
        dictionary.Add(@this.edy.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edy, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizf)));
        dictionary.Add(@this.edx.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edx, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizm)));
        dictionary.Add(@this.dzz.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzz, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixc)));
        dictionary.Add(@this.dzv.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzv, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyt)));
        dictionary.Add(@this.ect.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ect, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixy)));
        dictionary.Add(@this.dze.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dze, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajen)));
        dictionary.Add(@this.dzm.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzm, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivo)));
        dictionary.Add(@this.egn.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egn, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgt)));
        dictionary.Add(@this.efr.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efr, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizp)));
        dictionary.Add(@this.efb.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efb, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizq)));
        dictionary.Add(@this.egr.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egr, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajda)));
        dictionary.Add(@this.edd.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edd, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aive)));
        dictionary.Add(@this.dzl.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzl, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbp)));
        dictionary.Add(@this.ehb.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ehb, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgd)));
        dictionary.Add(@this.eee.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eee, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aium)));
        dictionary.Add(@this.eal.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eal, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajec)));
        dictionary.Add(@this.ebw.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebw, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiub)));
        // The member is read twice here as on every line, once for the key and once for the stored
        // value. If eeg is a property rather than a field, both reads go through its getter.
        dictionary.Add(@this.eeg.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eeg, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivc)));
        dictionary.Add(@this.edn.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edn, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbl)));
        dictionary.Add(@this.ebr.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebr, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyl)));
        dictionary.Add(@this.eav.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eav, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdc)));
        dictionary.Add(@this.efy.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efy, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbu)));
        dictionary.Add(@this.ead.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ead, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbq)));
        dictionary.Add(@this.eao.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eao, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aits)));
        dictionary.Add(@this.egt.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egt, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiuy)));
        dictionary.Add(@this.eaq.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eaq, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixl)));
        dictionary.Add(@this.eer.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eer, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivu)));
        dictionary.Add(@this.eae.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eae, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiuu)));
        dictionary.Add(@this.dzb.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzb, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajem)));
        dictionary.Add(@this.eaz.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eaz, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivj)));
        dictionary.Add(@this.ecy.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecy, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgq)));
        dictionary.Add(@this.egs.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egs, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajff)));
        dictionary.Add(@this.ehe.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ehe, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcw)));
        dictionary.Add(@this.eab.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eab, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbw)));
        dictionary.Add(@this.dza.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dza, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivg)));
        dictionary.Add(@this.ebz.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebz, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajef)));
        dictionary.Add(@this.eaa.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eaa, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfr)));
        dictionary.Add(@this.ecz.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecz, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgi)));
        dictionary.Add(@this.eed.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eed, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixz)));
        dictionary.Add(@this.eba.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eba, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aitt)));
        dictionary.Add(@this.eck.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eck, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajei)));
        dictionary.Add(@this.dzd.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzd, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivq)));
        // This is the 101st entry; 100 are already present. Registering another handler needs a
        // line of the same shape: a bv member whose dpz() code differs from every code already in
        // the table, and a static method that matches dgy. The line can go anywhere in the
        // sequence, since position does not affect lookups.
        dictionary.Add(@this.dzg.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzg, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwz)));
        dictionary.Add(@this.dzt.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzt, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivz)));
        dictionary.Add(@this.eap.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eap, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivi)));
        dictionary.Add(@this.ebu.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebu, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiux)));
        dictionary.Add(@this.ege.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ege, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdl)));
        dictionary.Add(@this.edu.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edu, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcu)));
        dictionary.Add(@this.ech.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ech, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiuv)));
        dictionary.Add(@this.ebb.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebb, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajel)));
        dictionary.Add(@this.ebx.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebx, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcb)));
        dictionary.Add(@this.ebd.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebd, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfh)));
        dictionary.Add(@this.eei.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eei, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwe)));
        dictionary.Add(@this.ehd.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ehd, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivf)));
        dictionary.Add(@this.efo.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efo, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiur)));
        dictionary.Add(@this.efw.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efw, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajae)));
        dictionary.Add(@this.ehc.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ehc, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbz)));
        dictionary.Add(@this.eds.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eds, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajet)));
        dictionary.Add(@this.efu.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efu, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiud)));
        dictionary.Add(@this.ehf.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ehf, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbe)));
        dictionary.Add(@this.ecf.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecf, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aitx)));
        dictionary.Add(@this.egl.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egl, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdu)));
        dictionary.Add(@this.efn.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efn, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyq)));
        dictionary.Add(@this.dzo.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzo, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbj)));
        dictionary.Add(@this.efm.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efm, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajco)));
        dictionary.Add(@this.ebl.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebl, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajao)));
        dictionary.Add(@this.eci.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eci, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfx)));
        // This is the 126th entry. The same handler method could appear on more than one line
        // without error, because only the keys have to be unique. A repeated member, however,
        // gives a repeated code and makes Add throw whenever dpz() returns the same value for it
        // both times.
        dictionary.Add(@this.egz.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egz, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcm)));
        dictionary.Add(@this.efa.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efa, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbr)));
        dictionary.Add(@this.eek.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eek, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixr)));
        dictionary.Add(@this.edi.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edi, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfb)));
        dictionary.Add(@this.ebf.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebf, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizl)));
        dictionary.Add(@this.ecq.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecq, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajhi)));
        dictionary.Add(@this.edf.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edf, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajhe)));
        dictionary.Add(@this.eaw.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eaw, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdx)));
        dictionary.Add(@this.edt.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edt, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajeh)));
        dictionary.Add(@this.eeh.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eeh, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwf)));
        dictionary.Add(@this.ecj.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecj, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajhj)));
        dictionary.Add(@this.edm.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edm, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivw)));
        dictionary.Add(@this.ecw.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecw, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbt)));
        dictionary.Add(@this.eat.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eat, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajci)));
        dictionary.Add(@this.eag.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eag, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajby)));
        dictionary.Add(@this.dzh.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzh, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfp)));
        dictionary.Add(@this.ebj.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebj, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcj)));
        dictionary.Add(@this.eeq.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eeq, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwt)));
        dictionary.Add(@this.eem.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eem, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwy)));
        dictionary.Add(@this.eca.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eca, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwo)));
        dictionary.Add(@this.edg.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edg, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyk)));
        dictionary.Add(@this.ece.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ece, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfn)));
        dictionary.Add(@this.dzk.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzk, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfl)));
        dictionary.Add(@this.eda.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eda, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixk)));
        dictionary.Add(@this.ebp.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebp, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiuw)));
        // This is the 151st entry, with 150 already in the table. Still no resize has happened,
        // because the count stays below the initial capacity of 256 through the final Add.
        dictionary.Add(@this.dzp.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzp, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixw)));
        dictionary.Add(@this.eey.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eey, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyg)));
        dictionary.Add(@this.efj.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efj, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajah)));
        dictionary.Add(@this.eel.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eel, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbf)));
        dictionary.Add(@this.dzn.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzn, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajab)));
        dictionary.Add(@this.dzy.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzy, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyc)));
        dictionary.Add(@this.egd.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egd, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajag)));
        dictionary.Add(@this.edb.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edb, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdn)));
        dictionary.Add(@this.eez.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eez, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixj)));
        dictionary.Add(@this.eeu.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eeu, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aitz)));
        dictionary.Add(@this.efg.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efg, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajay)));
        dictionary.Add(@this.ecb.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecb, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajaz)));
        dictionary.Add(@this.ecl.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecl, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfq)));
        dictionary.Add(@this.eej.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eej, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyf)));
        dictionary.Add(@this.ede.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ede, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixe)));
        dictionary.Add(@this.ecd.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecd, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajek)));
        dictionary.Add(@this.efc.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efc, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcz)));
        dictionary.Add(@this.eff.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eff, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiys)));
        dictionary.Add(@this.ebq.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebq, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfz)));
        dictionary.Add(@this.eax.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eax, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajct)));
        dictionary.Add(@this.eft.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eft, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajex)));
        dictionary.Add(@this.egc.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egc, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiup)));
        dictionary.Add(@this.egf.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egf, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiuc)));
        dictionary.Add(@this.ecx.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecx, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfo)));
        dictionary.Add(@this.egu.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egu, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajav)));
        // This is the 176th entry. Each line allocates one dgy delegate and one dga object, so a
        // full build allocates 205 of each in addition to the dictionary's own arrays.
        dictionary.Add(@this.ecv.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecv, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbn)));
        dictionary.Add(@this.edk.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edk, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixv)));
        dictionary.Add(@this.dzc.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.dzc, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajcl)));
        dictionary.Add(@this.eex.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eex, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajax)));
        dictionary.Add(@this.egh.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egh, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbv)));
        dictionary.Add(@this.egp.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egp, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizw)));
        dictionary.Add(@this.egw.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egw, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdi)));
        dictionary.Add(@this.edo.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edo, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizg)));
        dictionary.Add(@this.ecg.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecg, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiua)));
        dictionary.Add(@this.egk.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egk, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajea)));
        dictionary.Add(@this.ecp.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecp, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwv)));
        dictionary.Add(@this.efv.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efv, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyb)));
        dictionary.Add(@this.edq.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edq, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajfi)));
        dictionary.Add(@this.eep.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eep, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyi)));
        dictionary.Add(@this.ecn.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ecn, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajbi)));
        // This is the 191st entry; 15 more Add calls follow before the table is complete.
        dictionary.Add(@this.ebm.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebm, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiwa)));
        dictionary.Add(@this.efp.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efp, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixf)));
        dictionary.Add(@this.eec.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eec, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajdf)));
        dictionary.Add(@this.efk.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efk, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajhl)));
        dictionary.Add(@this.een.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.een, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiuq)));
        dictionary.Add(@this.edl.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.edl, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyy)));
        dictionary.Add(@this.eaf.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eaf, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgp)));
        dictionary.Add(@this.egi.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.egi, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aizz)));
        dictionary.Add(@this.eew.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eew, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajck)));
        dictionary.Add(@this.efe.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.efe, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixa)));
        // This is the 201st entry, four Add calls from the end.
        dictionary.Add(@this.ega.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ega, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aixt)));
        dictionary.Add(@this.eac.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eac, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajgb)));
        dictionary.Add(@this.eet.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.eet, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(ajhf)));
        dictionary.Add(@this.ebo.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ebo, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aiyu)));
        // This is the last of the 205 Add calls. If none of them threw, Count equals 205, which
        // also proves that all 205 codes were distinct.
        dictionary.Add(@this.ear.dpz(), new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dga(@this.ear, new dje_q3HXP7LYN52Y7F5KAGZ7TZBJ8543XYKN95TSY7ATGF736NMAEWG4A_ejd.dgy(aivb)));
        // The caller receives the concrete Dictionary type, so it can add, remove or replace
        // entries. Nothing here makes the table read-only. Such changes affect only the returned
        // instance: the next call builds a fresh table from the current state of its bv argument.
        return dictionary;
    }
}
