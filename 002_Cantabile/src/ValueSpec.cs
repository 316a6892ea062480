/*
 * Turns loosely typed arguments into checked ValueSpec values, and also holds a small JSON port
 * description, a range limiter that keeps state and a group of channel assignments written as
 * JSON. ValueSpec.Parse checks the label, picks a variant by a case-insensitive kind string, and
 * throws through ParameterChecks.CreateError when an argument does not fit that variant. Specs get
 * record-like equality, hashing, cloning and deconstruction over all eight fields. RangeLimiter
 * fits a value to a from/to window according to its mode. AssignmentGroup creates per-key lists on
 * demand and drops empty ones before writing.
 */
using System.Linq;

/// <summary>
/// Mutable spec with record-style equality: every field except Range has a setter, and Equals and
/// GetHashCode read the current values, so changing a spec already used as a key in a hash-based
/// collection makes it unfindable there.
/// </summary>
internal sealed class ValueSpec : System.IEquatable<ValueSpec>
{
    private string label;
    
    /// <summary>
    /// Holds the OR of KnownFlags bits for flag specs; Parse stores 0 here for range, payload and
    /// exclusive specs.
    /// </summary>
    private int kind;
    
    private System.Nullable<int> minimum;
    
    private System.Nullable<int> maximum;
    
    private int width;
    
    /// <summary>
    /// Pair of a non-negative index and a fraction between 0 and 1, set only for range specs;
    /// readonly, so only the constructors and the init accessor assign it.
    /// </summary>
    private readonly System.Nullable<System.ValueTuple<int, float>> range;
    
    private bool isExclusive;
    
    /// <summary>
    /// Chunks from BinaryToken.SplitChunks for payload specs, otherwise null; the copy constructor
    /// and Deconstruct hand out the same list, not a copy.
    /// </summary>
    private System.Collections.Generic.IReadOnlyList<byte[]> payloads;
    
    public ValueSpec(string label, int kind, System.Nullable<int> minimum, System.Nullable<int> maximum, int width, System.Nullable<System.ValueTuple<int, float>> range = default(System.Nullable<System.ValueTuple<int, float>>), bool isExclusive = false, System.Collections.Generic.IReadOnlyList<byte[]> payloads = default(System.Collections.Generic.IReadOnlyList<byte[]>))
    {
        this.label = label;
        this.kind = kind;
        this.minimum = minimum;
        this.maximum = maximum;
        this.width = width;
        this.range = range;
        this.isExclusive = isExclusive;
        this.payloads = payloads;
    }
    
    /// <summary>
    /// Field-by-field shallow copy used by Clone; the payload list and its byte arrays are the same
    /// objects in both specs.
    /// </summary>
    private ValueSpec(ValueSpec original)
    {
        this.label = original.label;
        this.kind = original.kind;
        this.minimum = original.minimum;
        this.maximum = original.maximum;
        this.width = original.width;
        this.range = original.range;
        this.isExclusive = original.isExclusive;
        this.payloads = original.payloads;
    }
    
    /// <summary>
    /// Flag names from StringDecoder.GetString, each paired with its own bit from 1 up to 512, so
    /// any subset ORs into a value from 0 to 1023 with no overlap. ParseFlags matches names against
    /// this table case-insensitively, and its error message lists all names in table order.
    /// </summary>
    public static readonly System.Collections.Generic.IReadOnlyList<(string Name, int Flag)> KnownFlags = new ReadOnlyArray2<(string Name, int Flag)>(new (string Name, int Flag)[] {
                (StringDecoder.GetString(1409892597), 1),
                (StringDecoder.GetString(1409893135), 2),
                (StringDecoder.GetString(1409893151), 4),
                (StringDecoder.GetString(1409893174), 8),
                (StringDecoder.GetString(1409893193), 16),
                (StringDecoder.GetString(1409893216), 32),
                (StringDecoder.GetString(1409893250), 64),
                (StringDecoder.GetString(1409893278), 128),
                (StringDecoder.GetString(1409893296), 256),
                (StringDecoder.GetString(1409893335), 512)});
    
    /// <summary>
    /// Always typeof(ValueSpec); Equals compares it and GetHashCode starts from its hash.
    /// </summary>
    private global::System.Type EqualityContract
    {
        get
        {
            return typeof(ValueSpec);
        }
    }
    
    public string GetLabel()
    {
        return this.label;
    }
    
    public void SetLabel(string value)
    {
        this.label = value;
    }
    
    public int GetKind()
    {
        return this.kind;
    }

    public void SetKind(int value)
    {
        this.kind = value;
    }

    public System.Nullable<int> GetMinimum()
    {
        return this.minimum;
    }
    
    public void SetMinimum(System.Nullable<int> value)
    {
        this.minimum = value;
    }
    
    public System.Nullable<int> GetMaximum()
    {
        return this.maximum;
    }
    
    public void SetMaximum(System.Nullable<int> value)
    {
        this.maximum = value;
    }
    
    public int GetWidth()
    {
        return this.width;
    }
    
    public void SetWidth(int value)
    {
        this.width = value;
    }
    
    /// <summary>
    /// Unlike the other fields, Range can only be set at construction or in an object initializer.
    /// </summary>
    public System.Nullable<System.ValueTuple<int, float>> Range
    {
        get
        {
            return this.range;
        }
        init
        {
            this.range = value;
        }
    }
    public bool GetIsExclusive()
    {
        return this.isExclusive;
    }
    
    public void SetIsExclusive(bool value)
    {
        this.isExclusive = value;
    }
    
    public System.Collections.Generic.IReadOnlyList<byte[]> GetPayloads()
    {
        return this.payloads;
    }
    
    public void SetPayloads(System.Collections.Generic.IReadOnlyList<byte[]> value)
    {
        this.payloads = value;
    }
    
    /// <summary>
    /// Every argument arrives as object and is checked by hand: the label must be a non-empty
    /// string, kind picks the variant, and any argument the variant does not use must be null or
    /// the call throws. The kind comparisons run in order and the first match wins; a kind that is
    /// not a string matches none and ends in the unknown-kind error.
    /// </summary>
    public static ValueSpec Parse(object label, object kind, object flags, object minimum, object maximum, object width, object rangeIndex, object rangeValue, object payload)
    {
        string name = ValueHelpers2.RequireNonEmptyString(StringDecoder.GetString(1409893358), label);
        // The payload kind is tested before the payload-must-be-null rule below, so only this
        // branch may receive a payload.
        if (string.Equals((kind as string), StringDecoder.GetString(1409892868), global::System.StringComparison.OrdinalIgnoreCase))
        {
            return ValueSpec.ParsePayloadSpec(name, flags, minimum, maximum, width, rangeIndex, rangeValue, payload);
        }
        if ((payload != null))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409892885));
        }
        int flagBits;
        bool implicitFirst;
        // Both kinds here fall through to flag parsing; they differ only in whether bit 1 is
        // forced on and whether an empty flag set is allowed.
        if (string.Equals((kind as string), StringDecoder.GetString(1409969226), global::System.StringComparison.OrdinalIgnoreCase))
        {
            implicitFirst = true;
        }
        else
        {
            if (string.Equals((kind as string), StringDecoder.GetString(1409892920), global::System.StringComparison.OrdinalIgnoreCase))
            {
                implicitFirst = false;
            }
            else
            {
                if (string.Equals((kind as string), StringDecoder.GetString(1409892938), global::System.StringComparison.OrdinalIgnoreCase))
                {
                    return ValueSpec.ParseRangeSpec(name, flags, minimum, maximum, width, rangeIndex, rangeValue);
                }
                // Exclusive kind accepts only a label and width, and stores kind 0, no bounds and
                // isExclusive true.
                if (string.Equals((kind as string), StringDecoder.GetString(1409892955), global::System.StringComparison.OrdinalIgnoreCase))
                {
                    if (((((flags != null) 
                                || (minimum != null)) 
                                || (maximum != null)) 
                                || ((rangeIndex != null) 
                                || (rangeValue != null))))
                    {
                        throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409892968));
                    }
                    return new ValueSpec(name, 0, null, null, ValueSpec.ParseWidth(width), null, true);
                }
                // Reached for any kind matching none of the five cases, including null.
                throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), (StringDecoder.GetString(1409893042) + (ParameterChecks.DescribeValue(kind) + StringDecoder.GetString(1410061852))));
            }
        }
        // Flag kinds take no range arguments.
        if (((rangeIndex != null) 
                    || (rangeValue != null)))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409893647));
        }
        flagBits = ValueSpec.ParseFlags(flags);
        // Example: flags giving bits 4 and 16 yield 20, and the implicit kind turns that into 21.
        // That kind therefore never reaches the zero check, while the other flag kind must name at
        // least one flag or it throws.
        if (implicitFirst)
        {
            flagBits = (flagBits | 1);
        }
        else
        {
            if ((flagBits == 0))
            {
                throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409893692));
            }
        }
        // Bounds come as a pair: giving exactly one of minimum and maximum throws, while leaving
        // out both gives an unbounded spec.
        if (((minimum == null) 
                    != (maximum == null)))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409893767));
        }
        // Parsed only after the pairing check, so min and max are both null or both set on return.
        System.Nullable<int> min = ValueHelpers2.ParseOptionalInt(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409892405), minimum);
        System.Nullable<int> max = ValueHelpers2.ParseOptionalInt(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409892416), maximum);
        return new ValueSpec(name, flagBits, min, max, ValueSpec.ParseWidth(width));
    }

    /// <summary>
    /// A missing width defaults to 1; a given width goes through ParameterChecks.ParseIntInRange
    /// with bounds 1 and 16.
    /// </summary>
    private static int ParseWidth(object width)
    {
        if ((width != null))
        {
            return ParameterChecks.ParseIntInRange(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409893841), width, 1, 16);
        }
        return 1;
    }

    /// <summary>
    /// Range variant: requires an index and a value, forbids flags and bounds, and leaves kind at
    /// 0.
    /// </summary>
    private static ValueSpec ParseRangeSpec(string name, object flags, object minimum, object maximum, object width, object rangeIndex, object rangeValue)
    {
        if (((flags != null) 
                    || ((minimum != null) 
                    || (maximum != null))))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409893853));
        }
        if ((rangeIndex == null))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409893403));
        }
        // Bounds 0 and int.MaxValue, so this call admits any non-negative integer index.
        int index = ParameterChecks.ParseIntInRange(StringDecoder.GetString(1409893358), StringDecoder.GetString(1410047131), rangeIndex, 0, int.MaxValue);
        if ((rangeValue == null))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409893494));
        }
        double amount;
        // The value must convert to a double from 0 to 1 inclusive; for example 0.25 is stored as
        // (index, 0.25f), while 1.5 or a non-numeric value throws, with the value described in the
        // message.
        if (((ParameterChecks.TryConvertToDouble(rangeValue, out amount) == false) 
                    || ((amount < 0) 
                    || (amount > 1))))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), (StringDecoder.GetString(1409893560) + (ParameterChecks.DescribeValue(rangeValue) + StringDecoder.GetString(1410061852))));
        }
        // The double is narrowed to float here, so the stored fraction keeps only float precision.
        return new ValueSpec(name, 0, null, null, ValueSpec.ParseWidth(width), (index, ((float)(amount))));
    }
    
    /// <summary>
    /// Payload variant: every argument other than width must be absent; the payload is turned into
    /// bytes, split into chunks, and the chunk list becomes the spec's payloads.
    /// </summary>
    private static ValueSpec ParsePayloadSpec(string name, object flags, object minimum, object maximum, object width, object rangeIndex, object rangeValue, object payload)
    {
        if (((flags != null) 
                    || ((minimum != null) 
                    || ((maximum != null) 
                    || ((rangeIndex != null) 
                    || (rangeValue != null))))))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), StringDecoder.GetString(1409893607));
        }
        byte[] data = BinaryToken.ToBytes(StringDecoder.GetString(1409893358), payload);
        System.Collections.Generic.List<byte[]> chunks = BinaryToken.SplitChunks(StringDecoder.GetString(1409893358), data);
        // Byte position where the current chunk starts within the whole payload, used only in the
        // error message.
        int offset = 0;
        foreach (byte[] chunk in chunks)
        {
            // Rejects any chunk whose first byte is 240. Example: with chunks of lengths 3 and 5
            // where the second starts with 240, the error reports offset 3.
            if ((chunk[0] == 240))
            {
                string parameterName = StringDecoder.GetString(1409893358);
                string message = (StringDecoder.GetString(1409894167) + (offset + StringDecoder.GetString(1410061852)));
                throw ParameterChecks.CreateError(parameterName, message);
            }
            offset = (offset + chunk.Length);
        }
        return new ValueSpec(name, 0, null, null, ValueSpec.ParseWidth(width), null, false, chunks);
    }
    
    /// <summary>
    /// Null means no flags and returns 0. Otherwise the value must be an enumerable of names that
    /// is neither a string nor a dictionary; each name ORs in its bit, so repeating a name changes
    /// nothing. Example: names with bits 2 and 8 give 10.
    /// </summary>
    private static int ParseFlags(object value)
    {
        if ((value == null))
        {
            return 0;
        }
        System.Collections.IEnumerable items = (value as System.Collections.IEnumerable);
        // Strings and dictionaries are themselves enumerable, so they are ruled out here rather
        // than being walked character by character or as key-value pairs.
        if (((items == null) 
                    || ((value is string) 
                    || (value is System.Collections.IDictionary))))
        {
            throw ParameterChecks.CreateError(StringDecoder.GetString(1409893358), (StringDecoder.GetString(1409894224) + (ParameterChecks.DescribeValue(value) + StringDecoder.GetString(1410061852))));
        }
        int result = 0;
        foreach (object item in items)
        {
            (string Name, int Flag) match = ValueSpec.KnownFlags.FirstOrDefault(flag => string.Equals(flag.Name, (item as string), global::System.StringComparison.OrdinalIgnoreCase));
            // FirstOrDefault yields a default tuple with a null Name when nothing matches; an item
            // that is not a string becomes null through the as cast and also ends here.
            if ((match.Name == null))
            {
                string parameterName = StringDecoder.GetString(1409893358);
                string message = (StringDecoder.GetString(1409894285) + (ParameterChecks.DescribeValue(item) + (StringDecoder.GetString(1409894313) + (string.Join(StringDecoder.GetString(1410061829), ValueSpec.KnownFlags.Select(flag => flag.Name)) + StringDecoder.GetString(1410061852)))));
                throw ParameterChecks.CreateError(parameterName, message);
            }
            result = (result | match.Flag);
        }
        return result;
    }
    
    /// <summary>
    /// Builds the record-like text: a type name, an opening brace, the members, a space and a
    /// closing brace.
    /// </summary>
    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder(StringDecoder.GetString(1409894329));
        builder.Append(StringDecoder.GetString(1410030241));
        if (this.PrintMembers(builder))
        {
            builder.Append(' ');
        }
        builder.Append('}');
        return builder.ToString();
    }
    
    /// <summary>
    /// Appends each field after its label from StringDecoder.GetString in declaration order; null
    /// nullables print as empty text, and the payload list goes through
    /// StringBuilder.Append(object), so its ToString is used. Returns true so ToString adds the
    /// separating space.
    /// </summary>
    private bool PrintMembers(System.Text.StringBuilder builder)
    {
        // Throws InsufficientExecutionStackException when the stack is nearly exhausted, instead
        // of overflowing during deeply nested formatting.
        System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();
        builder.Append(StringDecoder.GetString(1409894357));
        builder.Append(this.GetLabel());
        builder.Append(StringDecoder.GetString(1409894373));
        builder.Append(this.GetKind().ToString());
        builder.Append(StringDecoder.GetString(1409894397));
        builder.Append(this.GetMinimum().ToString());
        builder.Append(StringDecoder.GetString(1410031039));
        builder.Append(this.GetMaximum().ToString());
        builder.Append(StringDecoder.GetString(1409893907));
        builder.Append(this.GetWidth().ToString());
        builder.Append(StringDecoder.GetString(1409893922));
        builder.Append(this.Range.ToString());
        builder.Append(StringDecoder.GetString(1409893942));
        builder.Append(this.GetIsExclusive().ToString());
        builder.Append(StringDecoder.GetString(1409893966));
        builder.Append(this.GetPayloads());
        return true;
    }
    
    /// <summary>
    /// Defined through == so the two operators always agree.
    /// </summary>
    public static bool operator !=(ValueSpec a, ValueSpec b)
    {
        return (a == b == false);
    }
    
    /// <summary>
    /// The same reference, including both null, is equal; otherwise a non-null left side defers to
    /// Equals, and a null left with a non-null right is unequal.
    /// </summary>
    public static bool operator ==(ValueSpec a, ValueSpec b)
    {
        return ((a == (object)b) 
                    || (((object)a != null) 
                    && a.Equals(b)));
    }
    
    /// <summary>
    /// Mixes the type and all eight fields with the multiplier -1521134295, covering the same
    /// fields Equals compares, so equal specs hash equal. Payloads hash through the list's own
    /// GetHashCode, which for a List is its identity.
    /// </summary>
    public override int GetHashCode()
    {
        return (((((((System.Collections.Generic.EqualityComparer<global::System.Type>.Default.GetHashCode(this.EqualityContract) * -1521134295 + System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(this.label)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(this.kind)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<int>>.Default.GetHashCode(this.minimum)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Nullable<int>>.Default.GetHashCode(this.maximum)) * -1521134295 + System.Collections.Generic.EqualityComparer<int>.Default.GetHashCode(this.width)) * -1521134295 + System.Collections.Generic.EqualityComparer<global::System.Nullable<global::System.ValueTuple<int, float>>>.Default.GetHashCode(this.range)) * -1521134295 + System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(this.isExclusive)) * -1521134295 + System.Collections.Generic.EqualityComparer<System.Collections.Generic.IReadOnlyList<byte[]>>.Default.GetHashCode(this.payloads);
    }
    
    /// <summary>
    /// Any object that is not a ValueSpec becomes null through the as cast and compares unequal.
    /// </summary>
    public override bool Equals(object other)
    {
        return this.Equals((other as ValueSpec));
    }
    
    /// <summary>
    /// Compares field by field after a reference shortcut. Payloads use the list's own Equals, so
    /// specs holding the same bytes in different List instances compare unequal; Range uses
    /// value-tuple equality on the index and the float.
    /// </summary>
    public bool Equals(ValueSpec other)
    {
        return (this == (object)other) 
                    || (((object)other != null) 
                    && (this.EqualityContract == other.EqualityContract) 
                    && System.Collections.Generic.EqualityComparer<string>.Default.Equals(this.label, other.label) 
                    && System.Collections.Generic.EqualityComparer<int>.Default.Equals(this.kind, other.kind) 
                    && System.Collections.Generic.EqualityComparer<System.Nullable<int>>.Default.Equals(this.minimum, other.minimum) 
                    && System.Collections.Generic.EqualityComparer<System.Nullable<int>>.Default.Equals(this.maximum, other.maximum) 
                    && System.Collections.Generic.EqualityComparer<int>.Default.Equals(this.width, other.width) 
                    && System.Collections.Generic.EqualityComparer<global::System.Nullable<global::System.ValueTuple<int, float>>>.Default.Equals(this.range, other.range) 
                    && System.Collections.Generic.EqualityComparer<bool>.Default.Equals(this.isExclusive, other.isExclusive) 
                    && System.Collections.Generic.EqualityComparer<System.Collections.Generic.IReadOnlyList<byte[]>>.Default.Equals(this.payloads, other.payloads));
    }
    
    /// <summary>
    /// Shallow copy through the private constructor; later setter calls on either spec leave the
    /// other alone, but the payload arrays stay shared.
    /// </summary>
    public ValueSpec Clone()
    {
        return new ValueSpec(this);
    }
    
    /// <summary>
    /// Allows var (label, kind, min, max, width, range, exclusive, payloads) = spec; the order
    /// matches the public constructor.
    /// </summary>
    public void Deconstruct(out string label, out int kind, out System.Nullable<int> minimum, out System.Nullable<int> maximum, out int width, out System.Nullable<System.ValueTuple<int, float>> range, out bool isExclusive, out System.Collections.Generic.IReadOnlyList<byte[]> payloads)
    {
        label = this.GetLabel();
        kind = this.GetKind();
        minimum = this.GetMinimum();
        maximum = this.GetMaximum();
        width = this.GetWidth();
        range = this.Range;
        isExclusive = this.GetIsExclusive();
        payloads = this.GetPayloads();
    }
}
/// <summary>
/// JSON shape with the keys flags, inputs and outputs, mapped by Topten.JsonKit field attributes.
/// </summary>
internal sealed class PortInfo2
{
    [Topten.JsonKit.Json("flags")]
    public string Flags;
    
    [Topten.JsonKit.Json("inputs")]
    public int Inputs;
    
    [Topten.JsonKit.Json("outputs")]
    public int Outputs;
    
    public PortInfo2()
    {
    }
    
    /// <summary>
    /// Inputs and outputs are always 2; Flags is a string from StringDecoder.GetString when
    /// callback equals 0 and empty otherwise.
    /// </summary>
    public static PortInfo2 Create(NativeCallback callback)
    {
        return new PortInfo2() {
                Flags = (callback == 0 
                            ? StringDecoder.GetString(1409892490)
                            : string.Empty), 
                Inputs = 2, 
                Outputs = 2};
    }
}
/// <summary>
/// Being a struct, each copy of a RangeLimiter carries its own offset, so Apply must run on the
/// stored instance (a field or a ref) for the slide offset to persist between calls.
/// </summary>
internal struct RangeLimiter
{
    /// <summary>
    /// Shift added to both window edges in slide mode; starts at 0 and is cleared by ResetOffset.
    /// </summary>
    private double offset;
    
    private Cantabile.Core.OutOfRangeMode mode;
    
    public double GetOffset()
    {
        return this.offset;
    }
    
    public void SetOffset(double value)
    {
        this.offset = value;
    }
    
    public Cantabile.Core.OutOfRangeMode GetMode()
    {
        return this.mode;
    }
    
    public void SetMode(Cantabile.Core.OutOfRangeMode value)
    {
        this.mode = value;
    }
    
    public void ResetOffset()
    {
        this.offset = 0;
    }
    
    /// <summary>
    /// Adjusts value in place and returns false only when Discard rejects it. from and to may come
    /// in either order, and the smaller acts as the lower edge; only Slide rewrites from and to,
    /// and a mode not handled here leaves everything unchanged and returns true.
    /// </summary>
    public bool Apply(ref double value, ref double from, ref double to)
    {
        switch (this.mode)
        {
            // Slide moves the window instead of the value: when value passes an edge, offset is
            // set so that edge lands on value. Example: from 0, to 10, offset 0 and value 12 set
            // offset 2 and report from 2, to 12; a later 5 stays inside, and a later 1 sets offset
            // 1.
            case Cantabile.Core.OutOfRangeMode.Slide:
                if ((from < to))
                {
                    if ((value < (from + this.offset)))
                    {
                        this.offset = (value - from);
                        value = (from + this.offset);
                    }
                    else
                    {
                        if ((value > (to + this.offset)))
                        {
                            this.offset = (value - to);
                            value = (to + this.offset);
                        }
                    }
                }
                else
                {
                    // Descending window: here to is the lower edge, so the same shifting runs
                    // mirrored.
                    if ((value < (to + this.offset)))
                    {
                        this.offset = (value - to);
                        value = (to + this.offset);
                    }
                    else
                    {
                        if ((value > (from + this.offset)))
                        {
                            this.offset = (value - from);
                            value = (from + this.offset);
                        }
                    }
                }
                // The reported bounds include the offset even when value was already inside, so
                // callers always see the shifted window.
                from = (from + this.offset);
                to = (to + this.offset);
                break;
            // Clamp pins value to the nearer edge without touching offset or bounds; for example
            // from 10, to 0 with value -3 gives 0.
            case Cantabile.Core.OutOfRangeMode.Clamp:
                if ((from < to))
                {
                    if ((value < from))
                    {
                        value = from;
                    }
                    if ((value > to))
                    {
                        value = to;
                    }
                }
                else
                {
                    if ((value < to))
                    {
                        value = to;
                    }
                    if ((value > from))
                    {
                        value = from;
                    }
                }
                break;
            // Discard leaves value as it is and returns false when it lies outside the window; the
            // edges count as inside.
            case Cantabile.Core.OutOfRangeMode.Discard:
                if ((from < to))
                {
                    if (((value < from) 
                                || (value > to)))
                    {
                        return false;
                    }
                }
                else
                {
                    if (((value < to) 
                                || (value > from)))
                    {
                        return false;
                    }
                }
                break;
        }
        return true;
    }
}
/// <summary>
/// Named node whose assignment lists are keyed by string; lists are created on first access, and
/// empty ones are pruned just before JSON writing.
/// </summary>
public sealed class AssignmentGroup : INamedNode, Topten.JsonKit.IJsonWriting
{
    private string name;
    
    /// <summary>
    /// Written under "assignments"; each key owns its list, and GetOrCreateAssignments hands out
    /// the stored list itself, so a caller's edits change this group.
    /// </summary>
    [Topten.JsonKit.Json("assignments")]
    private System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ChannelSettings3>> assignments = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<ChannelSettings3>>();
    
    public AssignmentGroup()
    {
    }
    
    [Topten.JsonKit.Json("name")]
    public string Name
    {
        get
        {
            return this.name;
        }
        set
        {
            this.name = value;
        }
    }
    
    public System.Collections.Generic.IEnumerable<string> GetNames()
    {
        return this.assignments.Keys;
    }
    
    /// <summary>
    /// Returns the stored list for the key, creating and storing an empty one on first use. A null
    /// key gets a new empty list that is never stored, so anything added to it is lost.
    /// </summary>
    public System.Collections.Generic.List<ChannelSettings3> GetOrCreateAssignments(string key)
    {
        if ((key == null))
        {
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Empty<ChannelSettings3>());
        }
        if ((this.assignments.TryGetValue(key, out System.Collections.Generic.List<ChannelSettings3> list) == true))
        {
            return list;
        }
        list = new System.Collections.Generic.List<ChannelSettings3>();
        this.assignments.Add(key, list);
        return list;
    }
    
    /// <summary>
    /// Appends one ChannelSettings3 whose AssignedChannel is a fixed prefix followed by the channel
    /// number in decimal; with a null key it lands in a list that is not kept.
    /// </summary>
    public void AddAssignment(string key, int channel)
    {
        System.Collections.Generic.List<ChannelSettings3> list = this.GetOrCreateAssignments(key);
        ChannelSettings3 settings = new ChannelSettings3();
        settings.AssignedChannel = (StringDecoder.GetString(1410057067)
                    + channel);
        list.Add(settings);
    }
    
    /// <summary>
    /// Dictionary.Remove ignores a missing key and throws ArgumentNullException for null.
    /// </summary>
    public void RemoveAssignments(string key)
    {
        this.assignments.Remove(key);
    }

    /// <summary>
    /// Runs before the group is written, so keys with empty lists, including ones created only by
    /// lookups in GetOrCreateAssignments, are not serialized.
    /// </summary>
    void Topten.JsonKit.IJsonWriting.OnJsonWriting(Topten.JsonKit.IJsonWriter writer)
    {
        // ToArray collects the keys first, because removing from the dictionary while enumerating
        // it would throw InvalidOperationException.
        EnumerableExtensions2.ForEachItem(this.assignments.Where(entry => (entry.Value.Count == 0)).Select(entry => entry.Key).ToArray(), this.RemoveKey);
    }
    
    /// <summary>
    /// The key must be a string or null, else the cast throws InvalidCastException; a new key gets
    /// an empty stored entry, as in GetOrCreateAssignments.
    /// </summary>
    public System.Collections.Generic.IEnumerable<AssignmentRecord> GetChildren(object key)
    {
        return this.GetOrCreateAssignments(((string)(key)));
    }
    
    /// <summary>
    /// Replaces the contents of the key's list in place, so the same list object stays stored.
    /// </summary>
    public void SetChildren(object key, System.Collections.Generic.IEnumerable<AssignmentRecord> children)
    {
        System.Collections.Generic.List<ChannelSettings3> list = this.GetOrCreateAssignments(((string)(key)));
        list.Clear();
        // Cast is lazy, so an element that is not a ChannelSettings3 throws InvalidCastException
        // while AddRange runs.
        list.AddRange(System.Linq.Enumerable.Cast<ChannelSettings3>(children));
    }
    
    public void RemoveGroup(string key)
    {
        this.assignments.Remove(key);
    }
    
    /// <summary>
    /// Returns a fresh ChannelSettings3 on each call, with no link to this group.
    /// </summary>
    public AssignmentRecord GetParent()
    {
        return new ChannelSettings3();
    }
    
    /// <summary>
    /// Method-group target for the pruning in OnJsonWriting.
    /// </summary>
    private void RemoveKey(string key)
    {
        this.assignments.Remove(key);
    }
}
