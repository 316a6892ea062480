/*
 * Turns a text list of expressions into a byte array. The constructor parses the text into
 * expressions kept in order. ToBytes evaluates them one by one against a fresh context seeded with
 * the caller's arguments. A key-value result becomes a variable for later expressions, and any
 * other result is appended through AppendBytes. AppendBytes converts a value to bytes by its type
 * and recurses into enumerables, resolving pattern variables from that same context.
 */
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;

class ByteSequenceBuilder
{
    public ByteSequenceBuilder(string csv)
    {
        int l = 0; // current string position
        while (l < csv.Length)
        {
            // Whitespace, ';' and ',' are all separators, so they are skipped one at a time until
            // an expression starts.
            if (char.IsWhiteSpace(csv[l]) || csv[l] == ';' || csv[l] == ',')
            {
                l++; // skip beginning whitespaces
                continue;
            }

            var currentPayload = new ExpressionEvaluator(null);
            currentPayload.SetAllowVariables(true);
            // TryParse moves l past the parsed expression, which ends the loop.
            currentPayload.TryParse(csv, ref l);

            this._fragments.Add(currentPayload);
        }

    }

    public byte[] ToBytes(IScriptRunner arguments)
    {
        // A new context is built on each call, so variables defined during one conversion do not
        // carry into the next.
        _context = new DebugLog();

        _context.Add(StringDecoder.GetString(1409878204), arguments, true);

        List<byte> result = new List<byte>();

        foreach (var currentPayload in this._fragments)
        {

            var o = currentPayload.Evaluate(_context);

            // Definitions produce no bytes, and because fragments run in order, a variable is
            // visible only to the fragments after its definition.
            if (o is KeyValue keyValue)
            {
                _context.Add(keyValue.GetKey(), keyValue.GetValue());
            }
            else
            {
                AppendBytes(result, o, _context);
            }
        }

        return result.ToArray();
    }

    public static void AppendBytes(List<byte> result, object o, IScriptRunner resolver)
    {
        if (o == null)
            return;

        switch (Type.GetTypeCode(o.GetType()))
        {
            case TypeCode.Boolean:
                result.Add((byte)(((bool)o) ? 1 : 0));
                break;

            case TypeCode.Char:
            case TypeCode.Byte:
            case TypeCode.Int16:
            case TypeCode.UInt16:
            case TypeCode.Int32:
            case TypeCode.UInt32:
            case TypeCode.Int64:
            case TypeCode.UInt64:
            case TypeCode.Single:
            case TypeCode.Double:
                // Convert rounds to the nearest integer and throws OverflowException outside 0 to
                // 255, so 2.6 gives 3 and 300 fails. Numbers still pass through the type checks
                // below but match none of them.
                result.Add((byte)Convert.ChangeType(o, typeof(byte)));
                break;
        }

        // Got IEnumerable<byte>
        if (o is IEnumerable<byte> bytes)
        {
            result.AddRange(bytes);
            return;
        }

        //string conversion..
        if (o is string str_o)
        {
            result.AddRange(Encoding.ASCII.GetBytes(str_o));
            return;
        }

        if (o is NamedValue binaryFile)
        {
            // Slots are numbered from 1 in the order the matcher reports unknown names, and a name
            // the resolver lacks gets no slot.
            byte index = 1;
            var evaluator = new BitPatternMatcher();
            evaluator.VariableValues = new uint[256];

            // Called for each variable encountered in the pattern
            void ResolveParameter(string _varName)
            {
                if (resolver != null && resolver.TryGetValue(_varName, out object value))
                {
                    evaluator.VariableValues[index] = (uint)Convert.ChangeType(value, typeof(uint));
                    evaluator.DefineVariable(_varName, index);

                    index++;
                }
            }

            evaluator.VariableNotFoundHandler = ResolveParameter;

            evaluator.SetPattern(binaryFile.GetName());

            //if there were any errors
            if (evaluator.GetError()!=null)
            {
                throw new InvalidOperationException($"Reading MIDIVarLen failed with error {evaluator.GetError()}");
            }

            result.AddRange(evaluator.Extract());
        }

        // If this is something enumerable, walkthrough it so that nested values are recorded too...
        if (o is IEnumerable enumerable)
        {
            foreach (var item in enumerable)
            {
                AppendBytes(result, item, resolver);
            }
        }

    }

	private List<ExpressionEvaluator> _fragments = new List<ExpressionEvaluator>();
	
	private DebugLog _context;

}
