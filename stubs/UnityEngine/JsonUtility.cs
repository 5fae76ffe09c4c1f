// Stand-in for the engine's JsonUtility: writes and reads the serialised fields of an object
// (public or [SerializeField], not [NonSerialized]), nested serialisable classes, arrays and lists;
// enums as numbers, engine objects as their instance id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// ToJson walks Fields of the object's type, with base classes first and stopping at engine
    /// classes, and WriteValue chooses a JSON form for each value. FromJson parses with
    /// JsonDocument, and ReadValue makes the same choice in reverse. ReadObject sets each field
    /// that has a matching property on a new or uninitialised instance, so fields missing from the
    /// JSON keep what the constructor gave them.
    /// </summary>
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                if (t != type && t.Assembly == typeof(Object).Assembly) break;
                chain.Insert(0, t);
            }
            // Backing fields of auto-properties are skipped here even when they carry [field:
            // SerializeField], which Unity does serialise.
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !f.IsNotSerialized && !f.IsDefined(typeof(CompilerGeneratedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField))))
                        yield return f;
        }

        public static string ToJson(object obj) => ToJson(obj, false);
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint }))
                WriteObject(w, obj);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        static void WriteObject(Utf8JsonWriter w, object obj)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                if (!Writable(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType);
            }
            w.WriteEndObject();
        }

        static bool Writable(Type t) => !typeof(Delegate).IsAssignableFrom(t) && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>));

        static void WriteValue(Utf8JsonWriter w, object v, Type type)
        {
            switch (v)
            {
                case null when type == typeof(string): w.WriteStringValue(""); return;
                case null when typeof(Object).IsAssignableFrom(type): w.WriteStartObject(); w.WriteNumber("instanceID", 0); w.WriteEndObject(); return;
                case null when typeof(IList).IsAssignableFrom(type): w.WriteStartArray(); w.WriteEndArray(); return;
                case null: w.WriteStartObject(); w.WriteEndObject(); return;
                case string s: w.WriteStringValue(s); return;
                case bool b: w.WriteBooleanValue(b); return;
                case Enum e: w.WriteNumberValue(Convert.ToInt64(e)); return;
                case float f: w.WriteNumberValue(f); return;
                case double d: w.WriteNumberValue(d); return;
                case Object o: w.WriteStartObject(); w.WriteNumber("instanceID", o.GetInstanceID()); w.WriteEndObject(); return;
                case IList list:
                    w.WriteStartArray();
                    Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
                    foreach (object item in list) WriteValue(w, item, element);
                    w.WriteEndArray();
                    return;
            }
            if (v.GetType().IsPrimitive) w.WriteNumberValue(Convert.ToDecimal(v, CultureInfo.InvariantCulture));
            else WriteObject(w, v);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        public static object FromJson(string json, Type type)
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
                return ReadValue(doc.RootElement, type);
        }

        static object ReadObject(JsonElement e, Type type)
        {
            object obj = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
            foreach (FieldInfo f in Fields(type))
                if (Writable(f.FieldType) && e.TryGetProperty(f.Name, out JsonElement value))
                    f.SetValue(obj, ReadValue(value, f.FieldType));
            return obj;
        }

        static object ReadValue(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ToString();
            if (type == typeof(bool)) return e.GetBoolean();
            if (type.IsEnum) return Enum.ToObject(type, e.GetInt64());
            if (type.IsPrimitive) return Convert.ChangeType(e.GetDouble(), type, CultureInfo.InvariantCulture);
            // An engine object type always gives null here, and so does asking FromJson for such a
            // type at the top level, where Unity throws an ArgumentException instead.
            if (typeof(Object).IsAssignableFrom(type)) return null;
            if (type.IsArray)
            {
                var items = e.EnumerateArray().Select(i => ReadValue(i, type.GetElementType())).ToArray();
                Array array = Array.CreateInstance(type.GetElementType(), items.Length);
                for (int i = 0; i < items.Length; i++) array.SetValue(items[i], i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (JsonElement i in e.EnumerateArray()) list.Add(ReadValue(i, type.GetGenericArguments()[0]));
                return list;
            }
            return ReadObject(e, type);
        }
    }
}
