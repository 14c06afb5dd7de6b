// Stand-in for UnityEngine's JsonUtility (Unity's serialization rules over System.Text.Json's reader).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly ConcurrentDictionary<Type, FieldInfo[]> fields = new ConcurrentDictionary<Type, FieldInfo[]>();
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        const int MaxDepth = 10;

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            Write(sb, obj, obj.GetType(), prettyPrint, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (IsPlain(type))
            {
                if (string.IsNullOrWhiteSpace(json)) return Default(type);
                using var d = Parse(json);
                return d.RootElement.ValueKind == JsonValueKind.Object ? Default(type) : ReadValue(d.RootElement, type, Default(type), 0);
            }
            if (ElementOf(type) != null) throw new ArgumentException("JSON must represent an object type.");
            if (IsUObj(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (string.IsNullOrWhiteSpace(json)) return Default(type);
            object o = New(type);
            FromJsonOverwrite(json, o);
            return o;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (objectToOverwrite == null) throw new ArgumentNullException(nameof(objectToOverwrite));
            if (string.IsNullOrWhiteSpace(json)) return;
            using var d = Parse(json);
            if (d.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            ReadObject(d.RootElement, objectToOverwrite, 0);
        }

        static JsonDocument Parse(string json)
        {
            try { return JsonDocument.Parse(json.TrimStart('\uFEFF'), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        // ---- type rules ----
        static bool IsPlain(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum;
        static bool IsUObj(Type t) => typeof(Object).IsAssignableFrom(t);
        internal static bool IsComposite(Type t) => !t.IsAbstract && !t.IsInterface && !typeof(Delegate).IsAssignableFrom(t) && !t.IsArray
            && !(t.Namespace ?? "").StartsWith("System") && (t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine"));
        static Type ElementOf(Type t) => t.IsArray ? (t.GetArrayRank() == 1 ? t.GetElementType() : null)
            : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
        static bool IsScalar(Type t) => IsPlain(t) || (IsComposite(t) && !IsUObj(t));
        static bool IsFieldType(Type t) { var e = ElementOf(t); return e != null ? ElementOf(e) == null && IsScalar(e) : IsScalar(t); }
        static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;
        static object New(Type t) => t.IsValueType ? Activator.CreateInstance(t)
            : t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(t, true)
            : RuntimeHelpers.GetUninitializedObject(t);

        static FieldInfo[] FieldsOf(Type type) => fields.GetOrAdd(type, t =>
        {
            var chain = new List<Type>();
            for (var c = t; c != null && c != typeof(object) && c != typeof(ValueType); c = c.BaseType)
                if (!(c.Assembly == typeof(JsonUtility).Assembly && IsUObj(c))) chain.Insert(0, c);
            bool unityStruct = t.IsValueType && t.Namespace == "UnityEngine";
            return chain.SelectMany(c => c.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).OrderBy(f => f.MetadataToken))
                .Where(f => (f.IsPublic || (!unityStruct && f.IsDefined(typeof(SerializeField), true))) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && !f.IsLiteral && IsFieldType(f.FieldType))
                .ToArray();
        });

        // ---- writing ----
        static void Write(StringBuilder sb, object v, Type t, bool pretty, int depth)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", Inv)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", Inv)); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v, Inv).ToString(Inv)); return; }
            if (t == typeof(char)) { sb.Append(((int)(char)v).ToString(Inv)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, Inv)); return; }
            var el = ElementOf(t);
            if (el != null)
            {
                var items = ((IEnumerable)v)?.Cast<object>().ToList() ?? new List<object>();
                if (items.Count == 0) { sb.Append("[]"); return; }
                sb.Append('[');
                for (int i = 0; i < items.Count; i++)
                {
                    if (i > 0) sb.Append(',');
                    Indent(sb, pretty, depth + 1);
                    Write(sb, items[i], el, pretty, depth + 1);
                }
                Indent(sb, pretty, depth);
                sb.Append(']');
                return;
            }
            if (v == null && depth >= MaxDepth) { sb.Append("{}"); return; }
            v ??= New(t);
            var ms = FieldsOf(t);
            if (ms.Length == 0) { sb.Append("{}"); return; }
            sb.Append('{');
            for (int i = 0; i < ms.Length; i++)
            {
                if (i > 0) sb.Append(',');
                Indent(sb, pretty, depth + 1);
                WriteString(sb, ms[i].Name);
                sb.Append(pretty ? ": " : ":");
                Write(sb, ms[i].GetValue(v), ms[i].FieldType, pretty, depth + 1);
            }
            Indent(sb, pretty, depth);
            sb.Append('}');
        }

        static void Indent(StringBuilder sb, bool pretty, int depth)
        {
            if (pretty) sb.Append('\n').Append(' ', 4 * depth);
        }

        internal static void WriteString(StringBuilder sb, string s)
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
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }

        // ---- reading ----
        static void ReadObject(JsonElement e, object target, int depth)
        {
            var ms = FieldsOf(target.GetType());
            foreach (var p in e.EnumerateObject())
            {
                var m = Array.Find(ms, x => x.Name == p.Name);
                if (m != null && p.Value.ValueKind != JsonValueKind.Null)
                    m.SetValue(target, ReadValue(p.Value, m.FieldType, m.GetValue(target), depth + 1));
            }
        }

        static object ReadValue(JsonElement e, Type t, object existing, int depth)
        {
            var k = e.ValueKind;
            if (t == typeof(string))
                return k == JsonValueKind.String ? e.GetString() : k == JsonValueKind.Object || k == JsonValueKind.Array ? existing : e.GetRawText();
            if (t == typeof(bool))
                return k == JsonValueKind.True || (k == JsonValueKind.Number && e.GetDouble() != 0) || (k == JsonValueKind.String && bool.TryParse(e.GetString(), out var b) && b);
            if (t.IsEnum)
                return k == JsonValueKind.String && Enum.TryParse(t, e.GetString(), true, out var en) ? en : Enum.ToObject(t, ToLong(e));
            if (t.IsPrimitive)
            {
                if (t == typeof(float)) return (float)ToDouble(e);
                if (t == typeof(double)) return ToDouble(e);
                if (t == typeof(char)) return (char)ToLong(e);
                long n = ToLong(e);
                return t == typeof(int) ? (int)n : t == typeof(uint) ? (uint)n : t == typeof(short) ? (short)n : t == typeof(ushort) ? (ushort)n
                    : t == typeof(byte) ? (byte)n : t == typeof(sbyte) ? (sbyte)n : t == typeof(ulong) ? (ulong)n : (object)n;
            }
            var el = ElementOf(t);
            if (el != null)
            {
                if (k != JsonValueKind.Array) return existing;
                var list = e.EnumerateArray().Select(x => x.ValueKind == JsonValueKind.Null ? Default(el) : ReadValue(x, el, null, depth + 1)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(el, list.Count); for (int i = 0; i < a.Length; i++) a.SetValue(list[i], i); return a; }
                var l = (IList)Activator.CreateInstance(t);
                foreach (var x in list) l.Add(x);
                return l;
            }
            if (k != JsonValueKind.Object || depth > MaxDepth * 2) return existing;
            var o = existing ?? New(t);
            ReadObject(e, o, depth);
            return o;
        }

        static long ToLong(JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Number) return e.TryGetInt64(out var l) ? l : (long)e.GetDouble();
            if (e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, Inv, out var d)) return (long)d;
            return e.ValueKind == JsonValueKind.True ? 1 : 0;
        }

        static double ToDouble(JsonElement e)
        {
            if (e.ValueKind == JsonValueKind.Number) return e.GetDouble();
            if (e.ValueKind == JsonValueKind.String && double.TryParse(e.GetString(), NumberStyles.Float, Inv, out var d)) return d;
            return e.ValueKind == JsonValueKind.True ? 1 : 0;
        }
    }
}
