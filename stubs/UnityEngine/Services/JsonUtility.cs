// Stands in for UnityEngine.JsonUtility: Unity's serializer rules, written to and read from JSON text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// As Unity: the public and [SerializeField] instance fields (not static, readonly, const or [NonSerialized];
    /// base class fields first) of the object, then recursively of [Serializable] classes and structs. Field types:
    /// primitives, enums (as numbers), string, T[] and List&lt;T&gt; of those (not nested), [Serializable] classes and
    /// structs of the program (depth limit 10), and UnityEngine.Object references (written as {"instanceID":id},
    /// left as they are when read). Other types (Dictionary, properties, delegates, ...) are skipped. Reading leaves
    /// fields whose key is missing as they are.
    /// </summary>
    public static class JsonUtility
    {
        const int MaxDepth = 10;
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();
        static readonly JsonDocumentOptions s_options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };

        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            var sb = new StringBuilder();
            WriteObject(sb, obj, prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = Create(type);
            Read(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            if (!string.IsNullOrEmpty(json)) Read(json, objectToOverwrite);
        }

        static void Read(string json, object obj)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, s_options))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                    ReadFields(doc.RootElement, obj, 0);
                }
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                return Activator.CreateInstance(type, true);
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        static FieldInfo[] Fields(Type type)
        {
            lock (s_fields)
            {
                FieldInfo[] result;
                if (s_fields.TryGetValue(type, out result)) return result;
                var chain = new List<Type>();
                // The base classes of the engine (Object, Component, MonoBehaviour, ...) hold nothing serialized.
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !(typeof(Object).IsAssignableFrom(t) && t.Assembly == typeof(Object).Assembly); t = t.BaseType)
                    chain.Insert(0, t);
                var list = new List<FieldInfo>();
                foreach (Type t in chain)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSupported(f.FieldType, true))
                            list.Add(f);
                return s_fields[type] = list.ToArray();
            }
        }

        static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        static bool IsSupported(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return type != typeof(IntPtr) && type != typeof(UIntPtr);
            Type element = ElementType(type);
            if (element != null) return allowCollection && IsSupported(element, false);
            // System types (Dictionary, DateTime, decimal, Nullable, delegates, ...) are not serialized by Unity.
            return !type.IsAbstract && !type.IsInterface && !type.ContainsGenericParameters && !type.IsArray && !type.IsPointer
                && type.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(type)
                && type.IsDefined(typeof(SerializableAttribute), false);
        }

        // ---- writing ----

        static void NewLine(StringBuilder sb, bool pretty, int indent)
        {
            if (pretty) sb.Append('\n').Append(' ', indent * 4);
        }

        static void WriteObject(StringBuilder sb, object obj, bool pretty, int depth)
        {
            FieldInfo[] fields = Fields(obj.GetType());
            sb.Append('{');
            for (int i = 0; i < fields.Length; i++)
            {
                if (i > 0) sb.Append(',');
                NewLine(sb, pretty, depth + 1);
                WriteString(sb, fields[i].Name);
                sb.Append(pretty ? ": " : ":");
                WriteValue(sb, fields[i].GetValue(obj), fields[i].FieldType, pretty, depth + 1);
            }
            if (fields.Length > 0) NewLine(sb, pretty, depth);
            sb.Append('}');
        }

        static void WriteValue(StringBuilder sb, object value, Type type, bool pretty, int depth)
        {
            if (type == typeof(string)) WriteString(sb, (string)value ?? string.Empty);
            else if (type == typeof(bool)) sb.Append((bool)value ? "true" : "false");
            else if (type == typeof(float) || type == typeof(double))
            {
                // Unity writes floats widened to double, with ".0" on whole numbers (1.0, 0.10000000149011612).
                string s = Convert.ToDouble(value).ToString("R", CultureInfo.InvariantCulture);
                sb.Append(s);
                if (s.IndexOfAny(new[] { '.', 'E', 'N', 'I' }) < 0) sb.Append(".0");
            }
            else if (type.IsEnum) sb.Append(Convert.ToInt64(value).ToString(CultureInfo.InvariantCulture));
            else if (type == typeof(char)) sb.Append(((int)(char)value).ToString(CultureInfo.InvariantCulture));
            else if (type.IsPrimitive) sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            else if (typeof(Object).IsAssignableFrom(type))
            {
                Object o = value as Object;
                sb.Append("{\"instanceID\":").Append(o != null ? o.GetInstanceID() : 0).Append('}');
            }
            else if (ElementType(type) != null)
            {
                Type element = ElementType(type);
                var items = value as IList;
                sb.Append('[');
                int count = items == null ? 0 : items.Count;
                for (int i = 0; i < count; i++)
                {
                    if (i > 0) sb.Append(',');
                    NewLine(sb, pretty, depth + 1);
                    WriteValue(sb, items[i], element, pretty, depth + 1);
                }
                if (count > 0) NewLine(sb, pretty, depth);
                sb.Append(']');
            }
            // Beyond the depth limit (reference cycles) Unity writes nothing more.
            else if (depth > MaxDepth) sb.Append("{}");
            // A null [Serializable] class is written as a default instance, as Unity's serializer does.
            else WriteObject(sb, value ?? Create(type), pretty, depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading ----

        static void ReadFields(JsonElement element, object obj, int depth)
        {
            FieldInfo[] fields = Fields(obj.GetType());
            foreach (JsonProperty property in element.EnumerateObject())
                foreach (FieldInfo field in fields)
                    if (field.Name == property.Name)
                    {
                        object existing = field.GetValue(obj);
                        object value;
                        if (TryReadValue(property.Value, field.FieldType, existing, depth + 1, out value))
                            field.SetValue(obj, value);
                        break;
                    }
        }

        static bool TryReadValue(JsonElement el, Type type, object existing, int depth, out object value)
        {
            value = existing;
            JsonValueKind kind = el.ValueKind;
            try
            {
                if (type == typeof(string))
                {
                    if (kind == JsonValueKind.String) value = el.GetString();
                    else if (kind == JsonValueKind.Null) value = null;
                    else if (kind == JsonValueKind.Object || kind == JsonValueKind.Array) return false;
                    else value = el.GetRawText();
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (kind == JsonValueKind.True || kind == JsonValueKind.False) value = kind == JsonValueKind.True;
                    else if (kind == JsonValueKind.Number) value = el.GetDouble() != 0;
                    else return false;
                    return true;
                }
                if (type.IsPrimitive || type.IsEnum)
                {
                    string text = kind == JsonValueKind.Number ? el.GetRawText() : kind == JsonValueKind.String ? el.GetString() : null;
                    if (text == null) return false;
                    Type target = type.IsEnum ? Enum.GetUnderlyingType(type) : type == typeof(char) ? typeof(ushort) : type;
                    object number;
                    if (target == typeof(float) || target == typeof(double))
                        number = Convert.ChangeType(double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture), target, CultureInfo.InvariantCulture);
                    else
                    {
                        decimal d;
                        if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                            return type.IsEnum && kind == JsonValueKind.String && TryParseEnum(type, text, out value);
                        number = Convert.ChangeType(decimal.Truncate(d), target, CultureInfo.InvariantCulture);
                    }
                    value = type.IsEnum ? Enum.ToObject(type, number) : type == typeof(char) ? (object)(char)(ushort)number : number;
                    return true;
                }
                // Object references hold instance ids that mean nothing outside the writing process: left as they are.
                if (typeof(Object).IsAssignableFrom(type)) return false;
                Type element = ElementType(type);
                if (element != null)
                {
                    if (kind == JsonValueKind.Null) { value = type.IsArray ? (object)Array.CreateInstance(element, 0) : Activator.CreateInstance(type); return true; }
                    if (kind != JsonValueKind.Array) return false;
                    // As Unity's serializer, an existing list and its elements are read into in place.
                    IList old = existing as IList;
                    var items = new List<object>();
                    foreach (JsonElement item in el.EnumerateArray())
                    {
                        object v;
                        object previous = old != null && items.Count < old.Count ? old[items.Count] : null;
                        items.Add(TryReadValue(item, element, previous, depth, out v) ? v : DefaultOf(element));
                    }
                    IList list = type.IsArray ? (IList)Array.CreateInstance(element, items.Count) : (old ?? (IList)Activator.CreateInstance(type));
                    if (!type.IsArray) list.Clear();
                    for (int i = 0; i < items.Count; i++)
                        if (type.IsArray) list[i] = items[i]; else list.Add(items[i]);
                    value = list;
                    return true;
                }
                if (kind != JsonValueKind.Object || depth > MaxDepth) return false;
                object target2 = existing ?? Create(type);
                ReadFields(el, target2, depth);
                value = target2;
                return true;
            }
            catch (FormatException) { return false; }
            catch (OverflowException) { return false; }
        }

        static bool TryParseEnum(Type type, string text, out object value)
        {
            value = null;
            try { value = Enum.Parse(type, text); return true; }
            catch (ArgumentException) { return false; }
        }

        static object DefaultOf(Type type) { return type.IsValueType ? Activator.CreateInstance(type) : null; }
    }
}
