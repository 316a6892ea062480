// Stand-in for the maker's JSON library (Topten.JsonKit): see Json.cs. This file: the parser, the
// reader and writer that map JSON onto objects by reflection, and each type's list of members.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Topten.JsonKit
{
    /// <summary>One parsed JSON value, with the line and column where it starts.</summary>
    sealed class Node
    {
        public char Kind;           // '{' object, '[' array, '"' string, '0' number, 'b' bool, 'n' null
        public string Text;         // a string's value or a number's digits
        public bool Bool;
        public List<KeyValuePair<string, Node>> Members;
        public List<Node> Items;
        public int Line, Column;

        public JsonParseException Error(string message, Exception inner = null)
        {
            return new JsonParseException(message, Line, Column, inner);
        }

        /// <summary>A literal as a plain value: string, long (or double), bool or null.</summary>
        public object Literal
        {
            get
            {
                switch (Kind)
                {
                    case '"': return Text;
                    case 'b': return Bool;
                    case 'n': return null;
                    case '0':
                        long l;
                        if (long.TryParse(Text, NumberStyles.Integer, CultureInfo.InvariantCulture, out l))
                            return l;
                        return double.Parse(Text, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                throw Error("Expected a literal value");
            }
        }

        /// <summary>Any value as plain objects: objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;.</summary>
        public object Untyped()
        {
            if (Kind == '{')
            {
                var d = new Dictionary<string, object>();
                foreach (var m in Members)
                    d[m.Key] = m.Value.Untyped();
                return d;
            }
            if (Kind == '[')
                return Items.Select(x => x.Untyped()).ToList();
            return Literal;
        }

        public static Node Parse(string json)
        {
            var p = new Parser { _s = json };
            var n = p.Value();
            p.SkipWhite();
            if (p._pos < json.Length)
                throw p.Error("Unexpected text after the value");
            return n;
        }

        sealed class Parser
        {
            public string _s;
            public int _pos, _line = 1, _lineStart;

            public JsonParseException Error(string message)
            {
                return new JsonParseException(message, _line, _pos - _lineStart + 1);
            }

            char Peek => _pos < _s.Length ? _s[_pos] : '\0';

            public void SkipWhite()
            {
                while (_pos < _s.Length && char.IsWhiteSpace(_s[_pos]))
                {
                    if (_s[_pos++] == '\n')
                    {
                        _line++;
                        _lineStart = _pos;
                    }
                }
            }

            void Expect(char c)
            {
                SkipWhite();
                if (Peek != c)
                    throw Error(_pos < _s.Length ? string.Format("Expected '{0}' but found '{1}'", c, Peek) : string.Format("Expected '{0}' but the text ended", c));
                _pos++;
            }

            public Node Value()
            {
                SkipWhite();
                var n = new Node { Line = _line, Column = _pos - _lineStart + 1 };
                char c = Peek;
                if (c == '{')
                {
                    _pos++;
                    n.Kind = '{';
                    n.Members = new List<KeyValuePair<string, Node>>();
                    SkipWhite();
                    if (Peek == '}')
                    {
                        _pos++;
                        return n;
                    }
                    do
                    {
                        SkipWhite();
                        // Keys must be quoted here. JsonKit's non-strict parser also takes
                        // unquoted keys.
                        if (Peek != '"')
                            throw Error("Expected a key string");
                        var key = String();
                        Expect(':');
                        n.Members.Add(new KeyValuePair<string, Node>(key, Value()));
                        SkipWhite();
                    } while (Peek == ',' && ++_pos > 0);
                    Expect('}');
                }
                else if (c == '[')
                {
                    _pos++;
                    n.Kind = '[';
                    n.Items = new List<Node>();
                    SkipWhite();
                    if (Peek == ']')
                    {
                        _pos++;
                        return n;
                    }
                    do
                    {
                        n.Items.Add(Value());
                        SkipWhite();
                    } while (Peek == ',' && ++_pos > 0);
                    Expect(']');
                }
                else if (c == '"')
                {
                    n.Kind = '"';
                    n.Text = String();
                }
                else if (Word("NaN") || Word("Infinity") || Word("-Infinity"))
                {
                    // Doubles that aren't finite are written as these words
                    n.Kind = '0';
                    n.Text = _s[_pos - 1] == 'N' ? "NaN" : c == '-' ? "-Infinity" : "Infinity";
                }
                else if (c == '-' || char.IsDigit(c))
                {
                    int start = _pos;
                    while (_pos < _s.Length && "+-.eE0123456789".IndexOf(_s[_pos]) >= 0)
                        _pos++;
                    n.Kind = '0';
                    n.Text = _s.Substring(start, _pos - start);
                    double d;
                    if (!double.TryParse(n.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                        throw n.Error("Invalid number '" + n.Text + "'");
                }
                else if (Word("true"))
                {
                    n.Kind = 'b';
                    n.Bool = true;
                }
                else if (Word("false"))
                    n.Kind = 'b';
                else if (Word("null"))
                    n.Kind = 'n';
                else
                    throw Error(_pos < _s.Length ? "Unexpected character '" + c + "'" : "Unexpected end of text");
                return n;
            }

            bool Word(string w)
            {
                if (string.CompareOrdinal(_s, _pos, w, 0, w.Length) != 0)
                    return false;
                _pos += w.Length;
                return true;
            }

            string String()
            {
                _pos++;
                var sb = new StringBuilder();
                while (true)
                {
                    if (_pos >= _s.Length)
                        throw Error("Unterminated string");
                    char c = _s[_pos++];
                    if (c == '"')
                        return sb.ToString();
                    if (c != '\\')
                    {
                        sb.Append(c);
                        continue;
                    }
                    c = _pos < _s.Length ? _s[_pos++] : '\0';
                    switch (c)
                    {
                        case '"': case '\\': case '/': sb.Append(c); break;
                        case 'b': sb.Append('\b'); break;
                        case 'f': sb.Append('\f'); break;
                        case 'n': sb.Append('\n'); break;
                        case 'r': sb.Append('\r'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u':
                            int code;
                            if (_pos + 4 > _s.Length || !int.TryParse(_s.Substring(_pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
                                throw Error("Invalid \\u escape");
                            sb.Append((char)code);
                            _pos += 4;
                            break;
                        default:
                            throw Error("Invalid escape '\\" + c + "'");
                    }
                }
            }
        }
    }

    /// <summary>A field or property that is saved, with its key and options.</summary>
    sealed class Member
    {
        public string Key;
        public Type Type;
        public FieldInfo Field;
        public PropertyInfo Property;
        public bool KeepInstance, Deprecated, ExcludeIfNull, HasExcludeValue;
        public object ExcludeValue;

        public bool CanRead => Field != null || Property.GetMethod != null;
        public bool CanWrite => Field != null ? !Field.IsInitOnly : Property.SetMethod != null;

        public object GetValue(object o)
        {
            return Field != null ? Field.GetValue(o) : Property.GetValue(o);
        }

        public void SetValue(object o, object value)
        {
            if (Field != null)
                Field.SetValue(o, value);
            else
                Property.SetValue(o, value);
        }

        static readonly Dictionary<Type, List<Member>> _cache = new Dictionary<Type, List<Member>>();

        /// <summary>
        /// A type's saved members, base classes first. Where the type or a base has members marked
        /// [Json], or is marked ExplicitMembersOnly, only marked members; else its public fields
        /// and readable properties under their own names. [JsonExclude] keeps a member out.
        /// </summary>
        public static List<Member> Of(Type type)
        {
            lock (_cache)
            {
                List<Member> list;
                if (_cache.TryGetValue(type, out list))
                    return list;

                var levels = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                    levels.Insert(0, t);
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                var all = levels.SelectMany(t => t.GetFields(flags).Cast<MemberInfo>().Concat(t.GetProperties(flags).Where(p => p.GetIndexParameters().Length == 0))).ToList();
                bool explicitOnly = levels.Any(t => t.GetCustomAttribute<JsonAttribute>(false)?.ExplicitMembersOnly == true)
                    || all.Any(m => Attribute.IsDefined(m, typeof(JsonAttribute), true));

                var byKey = new Dictionary<string, Member>();
                list = new List<Member>();
                foreach (var mi in all)
                {
                    if (Attribute.IsDefined(mi, typeof(JsonExcludeAttribute), true))
                        continue;
                    var attr = (JsonAttribute)Attribute.GetCustomAttribute(mi, typeof(JsonAttribute), true);
                    var m = new Member { Field = mi as FieldInfo, Property = mi as PropertyInfo };
                    if (explicitOnly)
                    {
                        if (attr == null)
                            continue;
                    }
                    else if (m.Field != null ? !m.Field.IsPublic : m.Property.GetMethod?.IsPublic != true)
                        continue;
                    m.Key = attr?.Key ?? mi.Name;
                    m.Type = m.Field != null ? m.Field.FieldType : m.Property.PropertyType;
                    if (attr != null)
                    {
                        m.KeepInstance = attr.KeepInstance;
                        m.Deprecated = attr.Deprecated;
                        m.ExcludeIfNull = attr.ExcludeIfNull;
                        if (attr.ExcludeIfEquals != null)
                        {
                            m.HasExcludeValue = true;
                            var t = Nullable.GetUnderlyingType(m.Type) ?? m.Type;
                            m.ExcludeValue = t.IsEnum ? Enum.ToObject(t, attr.ExcludeIfEquals)
                                : t.IsPrimitive ? Convert.ChangeType(attr.ExcludeIfEquals, t, CultureInfo.InvariantCulture)
                                : attr.ExcludeIfEquals;
                        }
                    }
                    // An override declared again in a derived class takes the base's place
                    Member prev;
                    if (byKey.TryGetValue(m.Key, out prev))
                        list.Remove(prev);
                    byKey[m.Key] = m;
                    list.Add(m);
                }
                _cache[type] = list;
                return list;
            }
        }
    }

    /// <summary>Builds objects from parsed JSON; handed to the load callbacks and type factories.</summary>
    sealed class Reader : IJsonReader
    {
        internal static readonly Dictionary<Type, Func<IJsonReader, string, object>> Factories = new Dictionary<Type, Func<IJsonReader, string, object>>();
        internal static readonly Dictionary<Type, Func<object, object>> Parsers = new Dictionary<Type, Func<object, object>>();

        readonly Node _current;

        Reader(Node current)
        {
            _current = current;
        }

        public object ReadLiteral(Func<object, object> converter)
        {
            return converter(_current.Literal);
        }

        /// <summary>Reads a value of the given type; an object or collection given as into is loaded in place.</summary>
        public static object Read(Node n, Type type, object into)
        {
            try
            {
                return ReadValue(n, type, into);
            }
            catch (JsonParseException)
            {
                throw;
            }
            catch (Exception x)
            {
                throw n.Error(x.Message, x);
            }
        }

        static object ReadValue(Node n, Type type, object into)
        {
            if (n.Kind == 'n')
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Types register their parsers and factories in their static constructors
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);

            Func<object, object> parser;
            lock (Parsers)
                Parsers.TryGetValue(type, out parser);
            if (parser != null)
                return parser(n.Kind == '{' || n.Kind == '[' ? n.Untyped() : n.Literal);
            if (type == typeof(object))
                return n.Untyped();
            if (n.Kind != '{' && n.Kind != '[')
                return ReadLiteralAs(n, type);

            if (type.IsArray)
            {
                var list = (IList)ReadValue(n, typeof(List<>).MakeGenericType(type.GetElementType()), null);
                var array = Array.CreateInstance(type.GetElementType(), list.Count);
                list.CopyTo(array, 0);
                return array;
            }

            var kv = GenericArgs(type, typeof(IDictionary<,>));
            if (kv != null)
            {
                Expect(n, '{');
                var dict = into ?? Create(type, typeof(Dictionary<,>).MakeGenericType(kv));
                typeof(ICollection<>).MakeGenericType(typeof(KeyValuePair<,>).MakeGenericType(kv)).GetMethod("Clear").Invoke(dict, null);
                var item = typeof(IDictionary<,>).MakeGenericType(kv).GetProperty("Item");
                foreach (var m in n.Members)
                    item.SetValue(dict, Read(m.Value, kv[1], null), new[] { KeyFromString(m.Key, kv[0]) });
                return dict;
            }

            var itemType = GenericArgs(type, typeof(IEnumerable<>));
            if (itemType != null)
            {
                Expect(n, '[');
                var coll = into ?? Create(type, typeof(List<>).MakeGenericType(itemType));
                var icoll = typeof(ICollection<>).MakeGenericType(itemType);
                icoll.GetMethod("Clear").Invoke(coll, null);
                var add = icoll.GetMethod("Add");
                foreach (var i in n.Items)
                    add.Invoke(coll, new[] { Read(i, itemType[0], null) });
                return coll;
            }

            Expect(n, '{');
            object obj = into;
            string consumed = null;
            if (obj == null)
            {
                var factory = FactoryFor(type);
                if (factory != null)
                {
                    foreach (var m in n.Members)
                    {
                        obj = factory(new Reader(m.Value), m.Key);
                        if (obj != null)
                        {
                            consumed = m.Key;
                            break;
                        }
                    }
                }
                if (obj == null)
                    obj = Activator.CreateInstance(type, true);
            }

            var reader = new Reader(n);
            (obj as IJsonLoading)?.OnJsonLoading(reader);
            var members = Member.Of(obj.GetType());
            foreach (var kvp in n.Members)
            {
                if (kvp.Key == consumed)
                    continue;
                var m = members.FirstOrDefault(x => x.Key == kvp.Key);
                if (m == null)
                    continue;
                var current = m.KeepInstance && m.CanRead ? m.GetValue(obj) : null;
                if (!m.CanWrite && current == null)
                    continue;
                // A kept instance filled in place is not set again
                var value = Read(kvp.Value, m.Type, current);
                if (m.CanWrite && (value == null || !ReferenceEquals(value, current) || value.GetType().IsValueType))
                    m.SetValue(obj, value);
            }
            (obj as IJsonLoaded)?.OnJsonLoaded(reader);
            return obj;
        }

        static void Expect(Node n, char kind)
        {
            if (n.Kind != kind)
                throw n.Error(kind == '{' ? "Expected an object" : "Expected an array");
        }

        // A concrete type to create for an interface or abstract declared type
        static object Create(Type declared, Type fallback)
        {
            return Activator.CreateInstance(declared.IsInterface || declared.IsAbstract ? fallback : declared, true);
        }

        static Type[] GenericArgs(Type type, Type generic)
        {
            foreach (var t in new[] { type }.Concat(type.GetInterfaces()))
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == generic)
                    return t.GetGenericArguments();
            }
            return null;
        }

        static Func<IJsonReader, string, object> FactoryFor(Type type)
        {
            lock (Factories)
            {
                for (var t = type; t != null; t = t.BaseType)
                {
                    Func<IJsonReader, string, object> f;
                    if (Factories.TryGetValue(t, out f))
                        return f;
                }
            }
            return null;
        }

        static object KeyFromString(string key, Type type)
        {
            if (type == typeof(string) || type == typeof(object))
                return key;
            if (type.IsEnum)
                return Enum.Parse(type, key);
            return Convert.ChangeType(key, type, CultureInfo.InvariantCulture);
        }

        static object ReadLiteralAs(Node n, Type type)
        {
            if (type == typeof(string))
                return n.Kind == '"' || n.Kind == '0' ? n.Text : n.Literal.ToString();
            if (type.IsEnum)
            {
                // A name or number the enum does not define reads as its [JsonUnknown] value, if any
                object value;
                var unknown = type.GetCustomAttribute<JsonUnknownAttribute>();
                if (n.Kind == '0')
                    value = Enum.ToObject(type, n.Literal);
                else if (!Enum.TryParse(type, n.Text, false, out value) && unknown == null)
                    throw n.Error(string.Format("Unknown value '{0}' for {1}", n.Text, type.Name));
                if (unknown != null && (value == null || !Enum.IsDefined(type, value)))
                    return Enum.ToObject(type, unknown.UnknownValue);
                return value;
            }
            if (type == typeof(DateTime))
                return DateTime.Parse(n.Text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            if (type == typeof(char))
                return n.Text[0];
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(n.Literal, type, CultureInfo.InvariantCulture);
            throw n.Error(string.Format("Cannot read {0} as {1}", n.Kind == '"' ? "a string" : n.Kind == 'b' ? "a bool" : "a number", type.Name));
        }
    }

    /// <summary>Writes values as indented JSON; handed to the write callbacks and formatters.</summary>
    sealed class Writer : IJsonWriter
    {
        internal static readonly Dictionary<Type, Action<IJsonWriter, object>> Formatters = new Dictionary<Type, Action<IJsonWriter, object>>();

        readonly TextWriter _w;
        int _indent;
        bool _itemWritten;

        public Writer(TextWriter w)
        {
            _w = w;
        }

        // Comma, new line and indent before a key or an array item
        void NextItem()
        {
            if (_itemWritten)
                _w.Write(',');
            _w.Write('\n');
            _w.Write(new string('\t', _indent));
            _itemWritten = true;
        }

        void Open(char c)
        {
            _w.Write(c);
            _indent++;
            _itemWritten = false;
        }

        void Close(char c)
        {
            _indent--;
            if (_itemWritten)
            {
                _w.Write('\n');
                _w.Write(new string('\t', _indent));
            }
            _w.Write(c);
            _itemWritten = true;
        }

        public void WriteKey(string key)
        {
            NextItem();
            WriteStringLiteral(key);
            _w.Write(": ");
        }

        public void WriteStringLiteral(string str)
        {
            if (str == null)
            {
                _w.Write("null");
                return;
            }
            _w.Write('"');
            foreach (var c in str)
            {
                switch (c)
                {
                    case '"': _w.Write("\\\""); break;
                    case '\\': _w.Write("\\\\"); break;
                    case '\n': _w.Write("\\n"); break;
                    case '\r': _w.Write("\\r"); break;
                    case '\t': _w.Write("\\t"); break;
                    default:
                        if (c < ' ')
                            _w.Write("\\u{0:x4}", (int)c);
                        else
                            _w.Write(c);
                        break;
                }
            }
            _w.Write('"');
        }

        public void WriteValue(object value)
        {
            if (value == null)
            {
                _w.Write("null");
                return;
            }
            var type = value.GetType();
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            Action<IJsonWriter, object> formatter;
            lock (Formatters)
                Formatters.TryGetValue(type, out formatter);

            if (formatter != null)
                formatter(this, value);
            else if (value is string || value is char || value is Enum)
                WriteStringLiteral(value.ToString());
            else if (value is bool)
                _w.Write((bool)value ? "true" : "false");
            else if (value is DateTime)
                WriteStringLiteral(((DateTime)value).ToString("o", CultureInfo.InvariantCulture));
            else if (value is double || value is float)
                _w.Write(((IFormattable)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type.IsPrimitive || value is decimal)
                _w.Write(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (value is IDictionary)
            {
                Open('{');
                foreach (DictionaryEntry e in (IDictionary)value)
                {
                    WriteKey(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    WriteValue(e.Value);
                }
                Close('}');
            }
            else if (value is IEnumerable)
            {
                Open('[');
                foreach (var item in (IEnumerable)value)
                {
                    NextItem();
                    WriteValue(item);
                }
                Close(']');
            }
            else
            {
                Open('{');
                (value as IJsonWriting)?.OnJsonWriting(this);
                foreach (var m in Member.Of(type))
                {
                    if (m.Deprecated || !m.CanRead)
                        continue;
                    var v = m.GetValue(value);
                    if ((m.ExcludeIfNull && v == null) || (m.HasExcludeValue && Equals(v, m.ExcludeValue)))
                        continue;
                    WriteKey(m.Key);
                    WriteValue(v);
                }
                (value as IJsonWritten)?.OnJsonWritten(this);
                Close('}');
            }
        }
    }
}
