// Stand-in for the Unity engine: JsonUtility over the engine's serialization rules (fields, not properties).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static partial class JsonUtility
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static void Overwrite(JsonElement e, object obj)
        {
            var type = obj.GetType();
            Fill(e, obj, type);
            // For types of the stub's own assembly, names with no serialized field are tried as
            // public properties, and any still unmatched log a warning. Unity matches only
            // serialized names and ignores the rest without a message.
            if (type.Assembly != typeof(Object).Assembly) return;
            var names = new HashSet<string>();
            foreach (var f in SerializedFields(type)) names.Add(f.Name);
            foreach (var p in e.EnumerateObject())
            {
                if (names.Contains(p.Name)) continue;
                var prop = type.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
                if (prop != null && prop.CanWrite && prop.GetIndexParameters().Length == 0 && Read(p.Value, prop.PropertyType, prop.CanRead ? prop.GetValue(obj) : null, out var v)) prop.SetValue(obj, v);
                else Debug.LogWarning("JsonUtility: " + type.Name + " has no serialized field or property '" + p.Name + "'");
            }
        }

        static bool IsEngineBase(Type t)
        {
            return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject);
        }

        static bool IsBuiltinStruct(Type t) { return t.IsValueType && !t.IsPrimitive && !t.IsEnum && t.Namespace == "UnityEngine"; }

        internal static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && !IsEngineBase(t); t = t.BaseType) chain.Insert(0, t);
            var list = new List<FieldInfo>();
            bool builtin = IsBuiltinStruct(type);
            foreach (var t in chain)
                foreach (var f in t.GetFields(Fields))
                {
                    if (f.IsStatic || f.IsLiteral || f.IsInitOnly || f.IsNotSerialized || f.Name.Contains('<')) continue;
                    if (!f.IsPublic && (builtin || f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (IsSerializable(f.FieldType, true)) list.Add(f);
                }
            return list;
        }

        static bool IsSerializable(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            // Engine object references are skipped here; Unity's JsonUtility keeps them as
            // instance IDs when the target is a MonoBehaviour or ScriptableObject.
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsAbstract || t.IsInterface) return false;
            if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollection && IsSerializable(t.GetGenericArguments()[0], false);
            if (t.IsGenericType || t.Namespace != null && t.Namespace.StartsWith("System")) return false;
            return IsBuiltinStruct(t) || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

        static void Fill(JsonElement e, object obj, Type type)
        {
            if (e.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            if (type == typeof(Rect))
            {
                foreach (var p in new[] { "x", "y", "width", "height" })
                    if (e.TryGetProperty(p, out var v) && v.ValueKind == JsonValueKind.Number) type.GetProperty(p).SetValue(obj, v.GetSingle());
                return;
            }
            foreach (var f in SerializedFields(type))
            {
                if (!e.TryGetProperty(f.Name, out var v)) continue;
                if (Read(v, f.FieldType, f.GetValue(obj), out var value)) f.SetValue(obj, value);
            }
        }

        static bool Read(JsonElement v, Type t, object current, out object value)
        {
            value = null;
            switch (v.ValueKind)
            {
                case JsonValueKind.Null:
                    return !t.IsValueType;
                case JsonValueKind.String:
                    if (t == typeof(string)) { value = v.GetString(); return true; }
                    // Enum names are accepted here as well as numbers; Unity's JsonUtility reads
                    // enums as numbers only.
                    if (t.IsEnum && Enum.TryParse(t, v.GetString(), true, out value)) return true;
                    if (t == typeof(char) && v.GetString().Length == 1) { value = v.GetString()[0]; return true; }
                    return false;
                case JsonValueKind.True:
                case JsonValueKind.False:
                    if (t != typeof(bool)) return false;
                    value = v.GetBoolean();
                    return true;
                case JsonValueKind.Number:
                    if (t.IsEnum) { value = Enum.ToObject(t, v.TryGetInt64(out var l) ? l : (long)v.GetDouble()); return true; }
                    if (!t.IsPrimitive && t != typeof(decimal) || t == typeof(bool)) return false;
                    if (t == typeof(ulong) && v.TryGetUInt64(out var u)) { value = u; return true; }
                    if (t != typeof(float) && t != typeof(double) && t != typeof(decimal) && v.TryGetInt64(out var i)) { value = Convert.ChangeType(i, t); return true; }
                    value = Convert.ChangeType(v.GetDouble(), t, System.Globalization.CultureInfo.InvariantCulture);
                    return true;
                case JsonValueKind.Array:
                    if (!t.IsArray && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) return false;
                    var et = ElementType(t);
                    var items = new List<object>();
                    foreach (var item in v.EnumerateArray())
                        items.Add(Read(item, et, null, out var iv) && iv != null ? iv : et == typeof(string) ? "" : Activator.CreateInstance(et, true));
                    if (t.IsArray) { var arr = Array.CreateInstance(et, items.Count); for (int k = 0; k < items.Count; k++) arr.SetValue(items[k], k); value = arr; }
                    else { var list = (IList)Activator.CreateInstance(t); foreach (var it in items) list.Add(it); value = list; }
                    return true;
                case JsonValueKind.Object:
                    if (t.IsPrimitive || t == typeof(string) || t.IsArray || t.IsGenericType) return false;
                    value = current ?? Activator.CreateInstance(t, true);
                    Fill(v, value, t);
                    return true;
            }
            return false;
        }
    }
}
