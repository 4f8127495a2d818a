// Stand-in for the Unity engine: Object with the engine's null (a destroyed object equals null), Instantiate, Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Object
    {
        internal bool m_Destroyed, m_Dying;
        string m_Name;
        static int s_NextId;
        int m_Id;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }
        public HideFlags hideFlags { get; set; }
        /// <summary>
        /// The ID comes from a counter that starts at one and is taken on first request, so the
        /// numbers follow the order of asking; in Unity each object has its ID from creation,
        /// negative for objects made at runtime.
        /// </summary>
        public int GetInstanceID() { if (m_Id == 0) m_Id = System.Threading.Interlocked.Increment(ref s_NextId); return m_Id; }
        public override int GetHashCode() { return GetInstanceID(); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && !IsAlive(this); }
        public override string ToString() { return IsAlive(this) ? (name ?? "") + " (" + GetType().FullName + ")" : "null"; }

        internal static bool IsAlive(Object o) { return (object)o != null && !o.m_Destroyed; }
        public static implicit operator bool(Object o) { return IsAlive(o); }
        public static bool operator ==(Object a, Object b)
        {
            bool la = IsAlive(a), lb = IsAlive(b);
            if (!la || !lb) return !la && !lb;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        /// <summary>
        /// With a position and rotation, this stub ignores the pose for an object outside any
        /// GameObject and clones it anyway, whereas Unity throws an ArgumentException when given a
        /// ScriptableObject together with a position and rotation.
        /// </summary>
        public static Object Instantiate(Object original) { return Cloner.Clone(original, null); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, ((Vector3, Quaternion)?)(position, rotation)); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, ((Vector3, Quaternion)?)(position, rotation)); }

        public static void Destroy(Object obj)
        {
            if (!IsAlive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            EngineLoop.s_PendingDestroy.Add(obj);
        }
        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            if (obj is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
            EngineLoop.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (!IsAlive(go)) return;
            // A child object here silently marks its whole root as kept, whereas Unity only
            // honours this for root GameObjects (or their components) and logs a warning
            // otherwise.
            go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static Object FindObjectOfType(Type type) { var all = FindObjectsOfType(type); return all.Length > 0 ? all[0] : null; }
        public static T[] FindObjectsOfType<T>() where T : Object { return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o); }
        public static Object[] FindObjectsOfType(Type type)
        {
            var list = new List<Object>();
            foreach (var go in EngineLoop.s_GameObjects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) list.Add(go);
                foreach (var c in go.m_Components)
                    if (type.IsInstanceOfType(c)) list.Add(c);
            }
            return list.ToArray();
        }
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

}
