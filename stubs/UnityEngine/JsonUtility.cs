// Stand-in for UnityEngine: JsonUtility on System.Text.Json with the engine's serializer rules (fields only, [Serializable] nested types).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions compact = NewOptions(false);
        private static readonly JsonSerializerOptions pretty = NewOptions(true);
        private static readonly ConcurrentDictionary<Type, FieldInfo[]> fieldCache = new ConcurrentDictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) throw new ArgumentException("JSON parse error: The document is empty.");
            try { return JsonSerializer.Deserialize(json, type, compact); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        private static JsonSerializerOptions NewOptions(bool indented) => new JsonSerializerOptions
        {
            WriteIndented = indented,
            IndentSize = 4,
            NumberHandling = JsonNumberHandling.AllowNamedFloatingPointLiterals,
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseEngineFields } },
        };

        private static void UseEngineFields(JsonTypeInfo info)
        {
            // Only object-shaped types get the field-only rules; arrays, lists and primitives at
            // the top level pass to System.Text.Json unchanged, so a top-level JSON array parses
            // here, whereas Unity's JsonUtility rejects JSON that does not represent an object
            // type.
            if (info.Kind != JsonTypeInfoKind.Object) return;
            Type type = info.Type;
            info.Properties.Clear();
            foreach (FieldInfo field in Fields(type))
            {
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                p.Get = o => field.GetValue(o) ?? EmptyValue(field.FieldType);
                p.Set = field.SetValue;
                info.Properties.Add(p);
            }
            if (!type.IsValueType) info.CreateObject = () => NewInstance(type);
            info.OnDeserialized = o => FillNullClasses(o, 0);
        }

        private static FieldInfo[] Fields(Type type) => fieldCache.GetOrAdd(type, FieldsOf);

        // Public or [SerializeField] instance fields of serializable types, base class first.
        private static FieldInfo[] FieldsOf(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializable(f.FieldType, true)).ToArray();
        }

        private static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (allowCollection && t.IsArray && t.GetArrayRank() == 1) return IsSerializable(t.GetElementType(), false);
            if (allowCollection && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], false);
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
            return IsSerializableComposite(t);
        }

        private static bool IsSerializableComposite(Type t) =>
            (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsAbstract && !t.IsPrimitive && !t.IsEnum && !t.IsArray
            && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System");

        private static object EmptyValue(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            return null;
        }

        private static object NewInstance(Type t) =>
            t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        // A missing or null nested class field is read as a default instance, as the engine does.
        private static object FillNullClasses(object o, int depth)
        {
            if (depth >= 10) return o;
            foreach (FieldInfo f in Fields(o.GetType()))
            {
                Type t = f.FieldType;
                if (!t.IsValueType && t != typeof(string) && IsSerializableComposite(t) && f.GetValue(o) == null)
                    f.SetValue(o, FillNullClasses(NewInstance(t), depth + 1));
            }
            return o;
        }
    }
}
