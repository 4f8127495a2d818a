// Stand-in for the Unity engine: Resources hands out blank assets; ScriptableObject.
using System;

namespace UnityEngine
{
    public static partial class Resources
    {
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        /// <summary>
        /// Any path yields a new blank asset on each call, whereas Unity returns null when no asset
        /// exists at that path.
        /// </summary>
        public static Object Load(string path, Type type)
        {
            Object asset;
            if (type == typeof(GameObject)) { var go = new GameObject(path); GameObject.MarkAsPrefabAsset(go); asset = go; }
            else if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstance(type);
            else if (typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
            else asset = (Object)Activator.CreateInstance(type, true);
            asset.name = System.IO.Path.GetFileName(path);
            return asset;
        }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Finish(); return op; }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            return so;
        }
    }
}
