// Stand-in for the maker's JSON library (Topten.JsonKit), which no registry serves. Written from
// the program's own calls: only the members it uses, doing the real work by reflection.
// This file: the public face (attributes, callbacks, options and the static Json class).
using System;
using System.Collections.Generic;
using System.IO;

namespace Topten.JsonKit
{
    /// <summary>
    /// Marks a field or property to be saved under the given key. On a class, ExplicitMembersOnly
    /// limits it to marked members. A class with no marked member saves its public members.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonAttribute : Attribute
    {
        public JsonAttribute() { }
        public JsonAttribute(string key) { Key = key; }

        public string Key { get; private set; }

        /// <summary>Load into the instance the member already holds instead of a new one; the setter is then not called.</summary>
        public bool KeepInstance { get; set; }

        /// <summary>Read when present, never written.</summary>
        public bool Deprecated { get; set; }

        /// <summary>Not written while the value is null.</summary>
        public bool ExcludeIfNull { get; set; }

        /// <summary>Not written while the value equals this one.</summary>
        public object ExcludeIfEquals { get; set; }

        /// <summary>On a class: only members marked [Json] are saved.</summary>
        public bool ExplicitMembersOnly { get; set; }
    }

    /// <summary>Keeps a public member of a class without marked members out of the JSON.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class JsonExcludeAttribute : Attribute
    {
    }

    /// <summary>On an enum: the value that a name the enum does not know is read as.</summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class JsonUnknownAttribute : Attribute
    {
        public JsonUnknownAttribute(object unknownValue) { UnknownValue = unknownValue; }

        public object UnknownValue { get; private set; }
    }

    /// <summary>Called before an object's members are read.</summary>
    public interface IJsonLoading
    {
        void OnJsonLoading(IJsonReader r);
    }

    /// <summary>Called after an object's members are read.</summary>
    public interface IJsonLoaded
    {
        void OnJsonLoaded(IJsonReader r);
    }

    /// <summary>Called after an object's opening brace, before its members are written: it may write keys of its own.</summary>
    public interface IJsonWriting
    {
        void OnJsonWriting(IJsonWriter w);
    }

    /// <summary>Called after an object's members are written.</summary>
    public interface IJsonWritten
    {
        void OnJsonWritten(IJsonWriter w);
    }

    public interface IJsonReader
    {
        /// <summary>Reads the current literal (string, long, double, bool or null) through a converter.</summary>
        object ReadLiteral(Func<object, object> converter);
    }

    public interface IJsonWriter
    {
        void WriteKey(string key);
        void WriteStringLiteral(string str);
        void WriteValue(object value);
    }

    [Flags]
    public enum JsonOptions
    {
        None = 0,
        /// <summary>On a file write, keep the file being replaced (while Json.SavePreviousVersions is on).</summary>
        AutoSavePreviousVersion = 1,
    }

    /// <summary>A fault in the JSON text or in its match to the target type, with where it was found.</summary>
    public class JsonParseException : Exception
    {
        public JsonParseException(string message, int line, int column, Exception inner = null)
            : base(string.Format("{0} (line {1}, column {2})", message, line, column), inner)
        {
            Line = line;
            Column = column;
        }

        public int Line { get; private set; }
        public int Column { get; private set; }
    }

    public static class Json
    {
        /// <summary>Whether writes made with JsonOptions.AutoSavePreviousVersion keep the replaced file.</summary>
        public static bool SavePreviousVersions { get; set; }

        /// <summary>The name the replaced file is kept under.</summary>
        internal static string PreviousVersionPath(string path)
        {
            return path + ".bak";
        }

        // Writing
        public static string Format(object o, JsonOptions options = JsonOptions.None)
        {
            var sw = new StringWriter(System.Globalization.CultureInfo.InvariantCulture);
            new Writer(sw).WriteValue(o);
            return sw.ToString();
        }

        public static void WriteFile(string filename, object o, JsonOptions options = JsonOptions.None)
        {
            File.WriteAllText(filename, Format(o, options));
        }

        /// <summary>
        /// Writes to a temporary file beside the target and then moves it into place, so a failed
        /// write leaves the old file whole. The replaced file is kept under backupFilename, or
        /// under PreviousVersionPath when asked for by the options and SavePreviousVersions.
        /// </summary>
        public static void WriteFileAtomic(string filename, object o, JsonOptions options = JsonOptions.None, string backupFilename = null)
        {
            var full = Path.GetFullPath(filename);
            var temp = full + ".tmp";
            File.WriteAllText(temp, Format(o, options));
            if (backupFilename == null && (options & JsonOptions.AutoSavePreviousVersion) != 0 && SavePreviousVersions)
                backupFilename = PreviousVersionPath(full);
            if (File.Exists(full))
                File.Replace(temp, full, backupFilename);
            else
                File.Move(temp, full);
        }

        // Reading
        public static T Parse<T>(string json, JsonOptions options = JsonOptions.None)
        {
            return (T)Parse(json, typeof(T), options);
        }

        public static T Parse<T>(TextReader r, JsonOptions options = JsonOptions.None)
        {
            return Parse<T>(r.ReadToEnd(), options);
        }

        public static object Parse(string json, Type type, JsonOptions options = JsonOptions.None)
        {
            return Reader.Read(Node.Parse(json), type, null);
        }

        public static void ParseInto(string json, object into, JsonOptions options = JsonOptions.None)
        {
            Reader.Read(Node.Parse(json), into.GetType(), into);
        }

        public static T ParseFile<T>(string filename, JsonOptions options = JsonOptions.None)
        {
            return Parse<T>(File.ReadAllText(filename), options);
        }

        public static void ParseFileInto(string filename, object into, JsonOptions options = JsonOptions.None)
        {
            ParseInto(File.ReadAllText(filename), into, options);
        }

        // Copies through JSON
        public static T Reparse<T>(object source)
        {
            return Parse<T>(Format(source));
        }

        public static void ReparseInto(object into, object source)
        {
            ParseInto(Format(source), into);
        }

        public static T Clone<T>(T source)
        {
            if (source == null)
                return default(T);
            return (T)Parse(Format(source), source.GetType());
        }

        public static void CloneInto(object into, object source)
        {
            ParseInto(Format(source), into);
        }

        // Custom types
        /// <summary>
        /// Registers what creates objects of a base type: for each key of the object being read
        /// (the reader at its value) it returns the new instance, or null to try the next key.
        /// </summary>
        public static void RegisterTypeFactory(Type type, Func<IJsonReader, string, object> factory)
        {
            lock (Reader.Factories)
                Reader.Factories[type] = factory;
        }

        /// <summary>Registers how a type is made from a literal.</summary>
        public static void RegisterParser<T>(Func<object, T> parser)
        {
            lock (Reader.Parsers)
                Reader.Parsers[typeof(T)] = o => parser(o);
        }

        /// <summary>Registers how a type is written.</summary>
        public static void RegisterFormatter<T>(Action<IJsonWriter, T> formatter)
        {
            lock (Writer.Formatters)
                Writer.Formatters[typeof(T)] = (w, o) => formatter(w, (T)o);
        }
    }
}
