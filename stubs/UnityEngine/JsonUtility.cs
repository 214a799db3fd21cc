// Stand-in for the engine's JsonUtility: writes and reads the public and [SerializeField] fields of [Serializable] classes.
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
    public static class JsonUtility
    {
        const int MaxDepth = 10;

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            using var stream = new MemoryStream();
            using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = prettyPrint, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                WriteObject(w, obj, 0);
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            // For a ScriptableObject type this builds a new instance, unlike Unity, whose FromJson
            // rejects types derived from UnityEngine.Object and leaves them to FromJsonOverwrite.
            object obj = Create(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonDocument doc;
            try { doc = JsonDocument.Parse(json); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            using (doc)
            {
                if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                ReadObject(doc.RootElement, objectToOverwrite, 0);
            }
        }

        internal static object Create(Type type)
        {
            if (typeof(ScriptableObject).IsAssignableFrom(type)) return ScriptableObject.CreateInstance(type);
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && CanSerialize(f.FieldType))
                        yield return f;
        }

        static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsElement(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsElement(t.GetGenericArguments()[0]);
            return IsElement(t);
        }

        static bool IsElement(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray || t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.IsValueType && t.Namespace == "UnityEngine";
        }

        static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (depth >= MaxDepth && !IsLeaf(f.FieldType)) continue;
                w.WritePropertyName(f.Name);
                WriteValue(w, f.FieldType, f.GetValue(obj), depth);
            }
            w.WriteEndObject();
        }

        static bool IsLeaf(Type t) { return t.IsPrimitive || t.IsEnum || t == typeof(string); }

        static void WriteValue(Utf8JsonWriter w, Type type, object value, int depth)
        {
            if (type == typeof(string)) w.WriteStringValue((string)value ?? "");
            else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
            else if (type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value));
            else if (type == typeof(float)) w.WriteRawValue(((float)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(double)) w.WriteRawValue(((double)value).ToString("R", CultureInfo.InvariantCulture));
            else if (type == typeof(char)) w.WriteNumberValue((char)value);
            else if (type.IsPrimitive) w.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", value is Object o && o ? o.GetInstanceID() : 0);
                w.WriteEndObject();
            }
            else if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                w.WriteStartArray();
                if (value != null) foreach (object item in (IEnumerable)value) WriteValue(w, element, item, depth + 1);
                w.WriteEndArray();
            }
            else WriteObject(w, value ?? Create(type), depth + 1);
        }

        static void ReadObject(JsonElement e, object obj, int depth)
        {
            foreach (FieldInfo f in SerializedFields(obj.GetType()))
            {
                if (!e.TryGetProperty(f.Name, out JsonElement v)) continue;
                f.SetValue(obj, ReadValue(v, f.FieldType, f.GetValue(obj), depth));
            }
        }

        static object ReadValue(JsonElement v, Type type, object current, int depth)
        {
            if (type == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : current;
            if (type == typeof(bool)) return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False ? v.GetBoolean() : current;
            if (type.IsEnum) return v.ValueKind == JsonValueKind.Number ? Enum.ToObject(type, v.GetInt64()) : current;
            if (type.IsPrimitive) return v.ValueKind == JsonValueKind.Number ? Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture) : current;
            if (typeof(Object).IsAssignableFrom(type)) return current;
            if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                if (v.ValueKind != JsonValueKind.Array) return current;
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = v.EnumerateArray().Select(i => ReadValue(i, element, IsLeaf(element) || typeof(Object).IsAssignableFrom(element) ? null : Create(element), depth + 1)).ToList();
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    return a;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (object item in items) list.Add(item);
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object) return current;
            object obj = current ?? Create(type);
            ReadObject(v, obj, depth + 1);
            return obj;
        }
    }
}
