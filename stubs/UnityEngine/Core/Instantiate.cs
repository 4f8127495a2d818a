// Stand-in for the Unity engine: Instantiate copies a hierarchy by reflection, pointing references inside the copy at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Assembly s_Engine = typeof(Object).Assembly;
        static readonly HashSet<FieldInfo> s_Skip = new HashSet<FieldInfo>();

        static Cloner()
        {
            foreach (var t in new[] { typeof(Object), typeof(Component), typeof(MonoBehaviour), typeof(GameObject) })
                foreach (var f in t.GetFields(Declared)) s_Skip.Add(f);
            s_Skip.Add(typeof(Transform).GetField("m_Parent", Declared));
            s_Skip.Add(typeof(Transform).GetField("m_Children", Declared));
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
            if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) return false;
            return IsSerializableType(f.FieldType);
        }

        internal static bool IsSerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsPointer || t.IsInterface || t == typeof(object)) return false;
            // An array of arrays passes this check, and so does a list of lists at the next line;
            // Unity's serializer skips such nested arrays and lists, so fields of those types are
            // copied here though Unity leaves them out.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.Assembly == s_Engine) return true;
            return !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Namespace?.StartsWith("System") != true;
        }

        internal static Object Clone(Object original, (Vector3, Quaternion)? pose)
        {
            if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null)
            {
                var copy = (Object)New(original.GetType());
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                copy.hideFlags = original.hideFlags;
                return copy;
            }
            var root = Structure(src, null, map);
            root.name = src.name + "(Clone)";
            foreach (var kv in new List<KeyValuePair<object, object>>(map))
                if (kv.Key is Component c) CopyFields(c, kv.Value, map);
            var t = root.m_Transform;
            if (pose.HasValue) { t.position = pose.Value.Item1; t.rotation = pose.Value.Item2; }
            else { t.m_LocalPosition = src.m_Transform.position; t.m_LocalRotation = src.m_Transform.rotation; }
            root.m_IsAsset = false;
            EngineLoop.RefreshHierarchy(root);
            return (Object)map[original];
        }

        static GameObject Structure(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { m_ActiveSelf = src.m_ActiveSelf, layer = src.layer, tag = src.tag, hideFlags = src.hideFlags };
            if (parent == null) go.m_IsAsset = true;
            else { go.m_Transform.m_Parent = parent; parent.m_Children.Add(go.m_Transform); }
            if (src.m_Transform is RectTransform) go.m_Transform.ReplaceWithRect();
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            foreach (var c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)New(c.GetType());
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                if (copy is MonoBehaviour mb) EngineLoop.s_Behaviours.Add(mb);
                map[c] = copy;
            }
            foreach (var ch in src.m_Transform.m_Children) if (!ch.m_Destroyed) Structure(ch.gameObject, go.m_Transform, map);
            return go;
        }

        static object New(Type t)
        {
            if (t.IsValueType || t.GetConstructor(Declared & ~BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null) return Activator.CreateInstance(t, true);
            return RuntimeHelpers.GetUninitializedObject(t);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (var t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Engine;
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsStatic || f.IsLiteral || s_Skip.Contains(f) || (f.Attributes & FieldAttributes.NotSerialized) != 0) continue;
                    if (engine ? IsDelegateLike(f.FieldType) : !IsSerialized(f)) continue;
                    if (engine && !IsSerializableType(f.FieldType) && !f.FieldType.IsValueType && !typeof(IList).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map));
                }
            }
        }

        static bool IsDelegateLike(Type t)
        {
            if (typeof(Delegate).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsDelegateLike(t.GetElementType());
            if (t.IsGenericType) foreach (var a in t.GetGenericArguments()) if (IsDelegateLike(a)) return true;
            return false;
        }

        static object Copy(object v, Dictionary<object, object> map)
        {
            // A null field stays null in the copy, whereas Unity's serializer gives a null field
            // of a serializable plain class, array or list a new instance or an empty collection.
            if (v == null) return null;
            var t = v.GetType();
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal || v is Delegate) return v;
            if (t.IsValueType)
            {
                if (t.Assembly != s_Engine) CopyFields(v, v, map);
                return v;
            }
            // A plain object reached twice maps to its one copy through the map, which also ends
            // cycles; Unity serializes plain classes by value, so there each field gets its own
            // copy.
            if (map.TryGetValue(v, out var done)) return done;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[v] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[v] = nl;
                foreach (var e in (IList)v) nl.Add(Copy(e, map));
                return nl;
            }
            var copy = New(t);
            map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }
    }
}
