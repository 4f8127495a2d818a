// Stand-in for the Unity engine: scenes are registered lists of root component types that loading builds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        sealed class SceneDef { public int index; public string name; public Type[] roots; }
        sealed class Pending { public AsyncOperation op; public SceneDef def; public bool additive; public int frame; }

        static readonly Dictionary<int, SceneDef> s_ByIndex = new Dictionary<int, SceneDef>();
        static readonly Dictionary<string, SceneDef> s_ByName = new Dictionary<string, SceneDef>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();

        public static void RegisterScene(int buildIndex, string name, params Type[] roots)
        {
            var def = new SceneDef { index = buildIndex, name = name, roots = roots ?? new Type[0] };
            if (buildIndex >= 0) s_ByIndex[buildIndex] = def;
            if (!string.IsNullOrEmpty(name)) s_ByName[name] = def;
        }

        /// <summary>
        /// Loading here happens at once inside the call, whereas Unity's LoadScene finishes loading
        /// in the next frame, so the old scene's objects still exist until then.
        /// </summary>
        public static void LoadScene(int buildIndex) { Load(Lookup(buildIndex, null), false); }
        public static void LoadScene(string sceneName) { Load(Lookup(-1, sceneName), false); }

        public static Type FindType(string fullName)
        {
            if (string.IsNullOrEmpty(fullName)) return null;
            lock (s_Types)
            {
                if (s_Types.TryGetValue(fullName, out var t) && t != null) return t;
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                {
                    t = asm.GetType(fullName, false);
                    if (t != null) break;
                }
                s_Types[fullName] = t;
                return t;
            }
        }

        static SceneDef Lookup(int index, string name)
        {
            SceneDef def = null;
            if (name != null) s_ByName.TryGetValue(name, out def);
            else s_ByIndex.TryGetValue(index, out def);
            if (def == null) Debug.LogError("Scene '" + (name ?? index.ToString()) + "' couldn't be loaded because it has not been registered");
            return def;
        }

        internal static AsyncOperation LoadAsync(int index, string name, bool additive)
        {
            var op = new AsyncOperation();
            var def = Lookup(index, name);
            if (def == null) { op.Finish(); return op; }
            s_Pending.Add(new Pending { op = op, def = def, additive = additive, frame = Time.frameCount });
            return op;
        }

        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.ToArray())
            {
                if (p.frame >= Time.frameCount) continue;
                s_Pending.Remove(p);
                Load(p.def, p.additive);
                p.op.Finish();
            }
        }

        internal static void ResetLoaded() { s_Pending.Clear(); }

        static void Load(SceneDef def, bool additive)
        {
            if (def == null) return;
            if (!additive)
            {
                foreach (var go in EngineLoop.s_GameObjects.ToArray())
                    if (go.m_Transform.m_Parent == null && !go.m_IsAsset && !go.m_DontDestroy && (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave)
                        EngineLoop.DestroyNow(go);
                Time.s_SinceLevelLoad = 0;
            }
            var roots = new List<GameObject>();
            foreach (var type in def.roots)
            {
                if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
                {
                    Debug.LogError("Scene '" + def.name + "': root type '" + type + "' is not a concrete Component");
                    continue;
                }
                var go = new GameObject(type.Name);
                go.m_ActiveSelf = false;
                go.AddComponent(type);
                roots.Add(go);
            }
            // A root's field of another root's type refers to that root, as the scene's one object.
            foreach (var go in roots) { var chain = roots.FindAll(r => r != go); chain.Add(go); Fill(go, chain); }
            foreach (var go in roots) go.SetActive(true);
        }

        static void Fill(GameObject go, List<GameObject> chain)
        {
            if (chain.Count > 32) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (c is Transform) continue;
                for (var t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!Cloner.IsSerialized(f)) continue;
                        var ft = f.FieldType;
                        f.SetValue(c, typeof(Object).IsAssignableFrom(ft) ? Reference(f, f.GetValue(c), go, chain) : Blank(f.GetValue(c), ft, 0, go, chain));
                    }
            }
        }

        // A null reference field (of a component, or of a serializable class inside one) gets a placeholder.
        static object Reference(FieldInfo f, object value, GameObject go, List<GameObject> chain)
        {
            var ft = f.FieldType;
            if (value != null) return value;
            if (ft == typeof(GameObject)) return NewChild(go, f.Name);
            if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters) return Placeholder(go, ft, chain);
            return value;
        }

        static GameObject NewChild(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.m_Transform.SetParent(parent.m_Transform, false);
            return child;
        }

        static Component Placeholder(GameObject go, Type type, List<GameObject> chain)
        {
            if (!typeof(Transform).IsAssignableFrom(type))
                for (int i = chain.Count - 1; i >= 0; i--)
                {
                    var found = chain[i].GetComponent(type);
                    if (found != null) return found;
                }
            var child = NewChild(go, type.Name);
            var comp = child.AddComponent(type);
            Fill(child, new List<GameObject>(chain) { child });
            return comp;
        }

        static object Blank(object value, Type type, int depth, GameObject go, List<GameObject> chain)
        {
            if (depth > 7) return value;
            if (type == typeof(string)) return value ?? "";
            if (value != null && !(type.IsClass && type.IsDefined(typeof(SerializableAttribute), false))) return value;
            if (type.IsArray)
                return type.GetArrayRank() == 1 && Cloner.IsSerializableType(type.GetElementType()) ? Array.CreateInstance(type.GetElementType(), 0) : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return Cloner.IsSerializableType(type.GetGenericArguments()[0]) ? Activator.CreateInstance(type) : null;
            if (!type.IsClass || type.IsAbstract || typeof(Delegate).IsAssignableFrom(type) || type == typeof(object)) return value;
            bool engine = type.Assembly == typeof(Object).Assembly;
            if (!engine && !type.IsDefined(typeof(SerializableAttribute), false)) return value;
            if (value == null)
            {
                if (type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null) return null;
                value = Activator.CreateInstance(type, true);
            }
            if (engine) return value;
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Cloner.IsSerialized(f) && !f.FieldType.IsValueType)
                        f.SetValue(value, typeof(Object).IsAssignableFrom(f.FieldType) ? Reference(f, f.GetValue(value), go, chain) : Blank(f.GetValue(value), f.FieldType, depth + 1, go, chain));
            return value;
        }
    }
}
