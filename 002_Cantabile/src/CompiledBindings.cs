#nullable enable
#pragma warning disable

internal sealed partial class CompiledBindings
{
    /// <summary>
    /// Being static, Slots cannot be instantiated and can hold only static members, so its fields
    /// are always read and written through the type name. Being private, it cannot be named outside
    /// CompiledBindings, so the public modifier on each field gives access only to code within
    /// CompiledBindings. Changing Slots to internal or public would expose all 205 fields to the
    /// rest of the assembly or beyond.
    /// </summary>
    private static class Slots
    {
        /// <summary>
        /// The sequence starts at index 0, with one field per index and no gaps up to 204. Each
        /// field is a separate storage location, so a write to one never changes another. The
        /// fields have no volatile modifier and no lock around them, so reads and writes from
        /// different threads are ordinary unsynchronized static field accesses. A value stored here
        /// stays reachable for as long as the type remains loaded, unless it is overwritten.
        /// </summary>
        public static CompiledBindings.Binding __b0;
        public static CompiledBindings.Binding __b1;
        public static CompiledBindings.Binding __b2;
        public static CompiledBindings.Binding __b3;
        public static CompiledBindings.Binding __b4;
        public static CompiledBindings.Binding __b5;
        public static CompiledBindings.Binding __b6;
        public static CompiledBindings.Binding __b7;
        public static CompiledBindings.Binding __b8;
        public static CompiledBindings.Binding __b9;
        /// <summary>
        /// Index 10 is the first two-digit name. The numbers are not zero-padded, so an ordinal
        /// text sort does not follow numeric order. For example, __b10 sorts directly after __b1
        /// and before __b2, so sort numerically when checking for gaps or duplicates.
        /// </summary>
        public static CompiledBindings.Binding __b10;
        public static CompiledBindings.Binding __b11;
        public static CompiledBindings.Binding __b12;
        public static CompiledBindings.Binding __b13;
        public static CompiledBindings.Binding __b14;
        public static CompiledBindings.Binding __b15;
        public static CompiledBindings.Binding __b16;
        public static CompiledBindings.Binding __b17;
        public static CompiledBindings.Binding __b18;
        public static CompiledBindings.Binding __b19;
        public static CompiledBindings.Binding __b20;
        public static CompiledBindings.Binding __b21;
        public static CompiledBindings.Binding __b22;
        public static CompiledBindings.Binding __b23;
        public static CompiledBindings.Binding __b24;
        public static CompiledBindings.Binding __b25;
        public static CompiledBindings.Binding __b26;
        public static CompiledBindings.Binding __b27;
        public static CompiledBindings.Binding __b28;
        public static CompiledBindings.Binding __b29;
        public static CompiledBindings.Binding __b30;
        public static CompiledBindings.Binding __b31;
        public static CompiledBindings.Binding __b32;
        public static CompiledBindings.Binding __b33;
        public static CompiledBindings.Binding __b34;
        public static CompiledBindings.Binding __b35;
        public static CompiledBindings.Binding __b36;
        public static CompiledBindings.Binding __b37;
        public static CompiledBindings.Binding __b38;
        public static CompiledBindings.Binding __b39;
        public static CompiledBindings.Binding __b40;
        public static CompiledBindings.Binding __b41;
        public static CompiledBindings.Binding __b42;
        public static CompiledBindings.Binding __b43;
        public static CompiledBindings.Binding __b44;
        public static CompiledBindings.Binding __b45;
        public static CompiledBindings.Binding __b46;
        public static CompiledBindings.Binding __b47;
        public static CompiledBindings.Binding __b48;
        public static CompiledBindings.Binding __b49;
        /// <summary>
        /// The fields carry no attributes or initializers and differ only in their numeric suffix.
        /// Inserting a field in the middle would therefore need every later name renumbered by
        /// hand, or the contiguous numbering from 0 to 204 would break.
        /// </summary>
        public static CompiledBindings.Binding __b50;
        public static CompiledBindings.Binding __b51;
        public static CompiledBindings.Binding __b52;
        public static CompiledBindings.Binding __b53;
        public static CompiledBindings.Binding __b54;
        public static CompiledBindings.Binding __b55;
        public static CompiledBindings.Binding __b56;
        public static CompiledBindings.Binding __b57;
        public static CompiledBindings.Binding __b58;
        public static CompiledBindings.Binding __b59;
        public static CompiledBindings.Binding __b60;
        public static CompiledBindings.Binding __b61;
        public static CompiledBindings.Binding __b62;
        public static CompiledBindings.Binding __b63;
        public static CompiledBindings.Binding __b64;
        public static CompiledBindings.Binding __b65;
        public static CompiledBindings.Binding __b66;
        public static CompiledBindings.Binding __b67;
        public static CompiledBindings.Binding __b68;
        public static CompiledBindings.Binding __b69;
        public static CompiledBindings.Binding __b70;
        public static CompiledBindings.Binding __b71;
        public static CompiledBindings.Binding __b72;
        public static CompiledBindings.Binding __b73;
        public static CompiledBindings.Binding __b74;
        public static CompiledBindings.Binding __b75;
        public static CompiledBindings.Binding __b76;
        public static CompiledBindings.Binding __b77;
        public static CompiledBindings.Binding __b78;
        public static CompiledBindings.Binding __b79;
        public static CompiledBindings.Binding __b80;
        public static CompiledBindings.Binding __b81;
        public static CompiledBindings.Binding __b82;
        public static CompiledBindings.Binding __b83;
        public static CompiledBindings.Binding __b84;
        public static CompiledBindings.Binding __b85;
        public static CompiledBindings.Binding __b86;
        public static CompiledBindings.Binding __b87;
        public static CompiledBindings.Binding __b88;
        public static CompiledBindings.Binding __b89;
        public static CompiledBindings.Binding __b90;
        public static CompiledBindings.Binding __b91;
        public static CompiledBindings.Binding __b92;
        public static CompiledBindings.Binding __b93;
        public static CompiledBindings.Binding __b94;
        public static CompiledBindings.Binding __b95;
        public static CompiledBindings.Binding __b96;
        public static CompiledBindings.Binding __b97;
        public static CompiledBindings.Binding __b98;
        public static CompiledBindings.Binding __b99;
        /// <summary>
        /// Index 100 is the first three-digit name. In an ordinal comparison, __b100 sorts before
        /// __b11, because the fifth characters '0' and '1' decide it. A name-sorted view therefore
        /// interleaves three-digit indices among the two-digit ones.
        /// </summary>
        public static CompiledBindings.Binding __b100;
        public static CompiledBindings.Binding __b101;
        public static CompiledBindings.Binding __b102;
        public static CompiledBindings.Binding __b103;
        public static CompiledBindings.Binding __b104;
        public static CompiledBindings.Binding __b105;
        public static CompiledBindings.Binding __b106;
        public static CompiledBindings.Binding __b107;
        public static CompiledBindings.Binding __b108;
        public static CompiledBindings.Binding __b109;
        public static CompiledBindings.Binding __b110;
        public static CompiledBindings.Binding __b111;
        public static CompiledBindings.Binding __b112;
        public static CompiledBindings.Binding __b113;
        public static CompiledBindings.Binding __b114;
        public static CompiledBindings.Binding __b115;
        public static CompiledBindings.Binding __b116;
        public static CompiledBindings.Binding __b117;
        public static CompiledBindings.Binding __b118;
        public static CompiledBindings.Binding __b119;
        public static CompiledBindings.Binding __b120;
        public static CompiledBindings.Binding __b121;
        public static CompiledBindings.Binding __b122;
        public static CompiledBindings.Binding __b123;
        public static CompiledBindings.Binding __b124;
        public static CompiledBindings.Binding __b125;
        public static CompiledBindings.Binding __b126;
        public static CompiledBindings.Binding __b127;
        public static CompiledBindings.Binding __b128;
        public static CompiledBindings.Binding __b129;
        public static CompiledBindings.Binding __b130;
        public static CompiledBindings.Binding __b131;
        public static CompiledBindings.Binding __b132;
        public static CompiledBindings.Binding __b133;
        public static CompiledBindings.Binding __b134;
        public static CompiledBindings.Binding __b135;
        public static CompiledBindings.Binding __b136;
        public static CompiledBindings.Binding __b137;
        public static CompiledBindings.Binding __b138;
        public static CompiledBindings.Binding __b139;
        public static CompiledBindings.Binding __b140;
        public static CompiledBindings.Binding __b141;
        public static CompiledBindings.Binding __b142;
        public static CompiledBindings.Binding __b143;
        public static CompiledBindings.Binding __b144;
        public static CompiledBindings.Binding __b145;
        public static CompiledBindings.Binding __b146;
        public static CompiledBindings.Binding __b147;
        public static CompiledBindings.Binding __b148;
        public static CompiledBindings.Binding __b149;
        /// <summary>
        /// No field has a static constructor or an initializer behind it. Reading any field before
        /// something assigns it yields default(Binding), and that holds for every field from __b0
        /// to __b204 alike.
        /// </summary>
        public static CompiledBindings.Binding __b150;
        public static CompiledBindings.Binding __b151;
        public static CompiledBindings.Binding __b152;
        public static CompiledBindings.Binding __b153;
        public static CompiledBindings.Binding __b154;
        public static CompiledBindings.Binding __b155;
        public static CompiledBindings.Binding __b156;
        public static CompiledBindings.Binding __b157;
        public static CompiledBindings.Binding __b158;
        public static CompiledBindings.Binding __b159;
        public static CompiledBindings.Binding __b160;
        public static CompiledBindings.Binding __b161;
        public static CompiledBindings.Binding __b162;
        public static CompiledBindings.Binding __b163;
        public static CompiledBindings.Binding __b164;
        public static CompiledBindings.Binding __b165;
        public static CompiledBindings.Binding __b166;
        public static CompiledBindings.Binding __b167;
        public static CompiledBindings.Binding __b168;
        public static CompiledBindings.Binding __b169;
        public static CompiledBindings.Binding __b170;
        public static CompiledBindings.Binding __b171;
        public static CompiledBindings.Binding __b172;
        public static CompiledBindings.Binding __b173;
        public static CompiledBindings.Binding __b174;
        public static CompiledBindings.Binding __b175;
        public static CompiledBindings.Binding __b176;
        public static CompiledBindings.Binding __b177;
        public static CompiledBindings.Binding __b178;
        public static CompiledBindings.Binding __b179;
        public static CompiledBindings.Binding __b180;
        public static CompiledBindings.Binding __b181;
        public static CompiledBindings.Binding __b182;
        public static CompiledBindings.Binding __b183;
        public static CompiledBindings.Binding __b184;
        public static CompiledBindings.Binding __b185;
        public static CompiledBindings.Binding __b186;
        public static CompiledBindings.Binding __b187;
        public static CompiledBindings.Binding __b188;
        public static CompiledBindings.Binding __b189;
        public static CompiledBindings.Binding __b190;
        public static CompiledBindings.Binding __b191;
        public static CompiledBindings.Binding __b192;
        public static CompiledBindings.Binding __b193;
        public static CompiledBindings.Binding __b194;
        public static CompiledBindings.Binding __b195;
        public static CompiledBindings.Binding __b196;
        public static CompiledBindings.Binding __b197;
        public static CompiledBindings.Binding __b198;
        public static CompiledBindings.Binding __b199;
        public static CompiledBindings.Binding __b200;
        public static CompiledBindings.Binding __b201;
        public static CompiledBindings.Binding __b202;
        public static CompiledBindings.Binding __b203;
        /// <summary>
        /// __b204 is the highest index, so the count is 204 + 1 = 205 fields. Any new field added
        /// at the end would continue at __b205, keeping the numbering contiguous.
        /// </summary>
        public static CompiledBindings.Binding __b204;
    }
}
#pragma warning restore
#nullable restore
