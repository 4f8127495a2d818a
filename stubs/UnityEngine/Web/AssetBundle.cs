// Stand-in for the Unity engine: AssetBundle in a plain JSON format (named assets with their type and serialized fields, named scenes with their root types).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        readonly Dictionary<string, JsonElement> m_Assets = new Dictionary<string, JsonElement>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, Object> m_Loaded = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

        AssetBundle() { }

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            var bundle = new AssetBundle();
            try
            {
                using (var doc = JsonDocument.Parse(binary, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    var root = doc.RootElement;
                    if (root.TryGetProperty("assets", out var assets))
                        foreach (var a in assets.EnumerateObject()) bundle.m_Assets[a.Name] = a.Value.Clone();
                    if (root.TryGetProperty("scenes", out var scenes))
                        foreach (var s in scenes.EnumerateObject())
                        {
                            var types = new List<Type>();
                            foreach (var t in s.Value.EnumerateArray())
                            {
                                var type = SceneManager.FindType(t.GetString());
                                if (type != null) types.Add(type);
                                else Debug.LogError("AssetBundle: scene '" + s.Name + "' names an unknown type " + t.GetString());
                            }
                            // Scenes are registered while the bundle parses and stay registered
                            // after Unload, whereas Unity can load a bundle's scenes only while
                            // the bundle is loaded.
                            SceneManager.RegisterScene(-1, s.Name, types.ToArray());
                        }
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is ArgumentException)
            {
                Debug.LogError("AssetBundle: the data is not an asset bundle (" + e.Message + ")");
                return null;
            }
            return bundle;
        }

        bool Check()
        {
            if (!m_Destroyed) return true;
            Debug.LogError("AssetBundle: the bundle has been unloaded");
            return false;
        }

        public Object LoadAsset(string name) { return LoadAsset(name, typeof(Object)); }
        public T LoadAsset<T>(string name) where T : Object { return (T)LoadAsset(name, typeof(T)); }
        public Object LoadAsset(string name, Type type)
        {
            // A null name gives null here; Unity throws for a null or empty name.
            if (!Check() || name == null) return null;
            string key = Find(name);
            if (key == null) return null;
            if (!m_Loaded.TryGetValue(key, out var obj) || obj == null) m_Loaded[key] = obj = Create(key, m_Assets[key]);
            if (obj is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(obj) ? obj : null;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest(() => LoadAsset(name, typeof(T)));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Destroyed) return;
            if (unloadAllLoadedObjects)
                foreach (var obj in m_Loaded.Values) if (obj != null) DestroyImmediate(obj);
            m_Loaded.Clear();
            DestroyImmediate(this);
        }

        string Find(string name)
        {
            if (m_Assets.ContainsKey(name)) return name;
            foreach (var key in m_Assets.Keys)
                if (string.Equals(Path.GetFileNameWithoutExtension(key), name, StringComparison.OrdinalIgnoreCase)) return key;
            return null;
        }

        static Object Create(string key, JsonElement entry)
        {
            string typeName = entry.TryGetProperty("type", out var tn) ? tn.GetString() : null;
            var type = typeName == null ? null : SceneManager.FindType(typeName);
            if (type == null || !typeof(Object).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type))
            {
                Debug.LogError("AssetBundle: asset '" + key + "' has an unsupported type " + typeName);
                return null;
            }
            bool hasFields = entry.TryGetProperty("fields", out var fields) && fields.ValueKind == JsonValueKind.Object;
            if (type == typeof(GameObject))
            {
                var go = new GameObject(Path.GetFileNameWithoutExtension(key));
                GameObject.MarkAsPrefabAsset(go);
                if (hasFields) Build(go, fields);
                return go;
            }
            var obj = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
            obj.name = Path.GetFileNameWithoutExtension(key);
            if (hasFields) JsonUtility.Overwrite(fields, obj);
            return obj;
        }

        static void Build(GameObject go, JsonElement e)
        {
            if (e.TryGetProperty("name", out var n) && n.ValueKind == JsonValueKind.String) go.name = n.GetString();
            if (e.TryGetProperty("components", out var comps))
                foreach (var c in comps.EnumerateArray())
                {
                    string typeName = c.TryGetProperty("type", out var tn) ? tn.GetString() : null;
                    var type = typeName == null ? null : SceneManager.FindType(typeName);
                    if (type == null || !typeof(Component).IsAssignableFrom(type))
                    {
                        Debug.LogError("AssetBundle: GameObject '" + go.name + "' names an unknown component type " + typeName);
                        continue;
                    }
                    var comp = type.IsInstanceOfType(go.transform) ? go.transform : go.GetComponent(type) ?? go.AddComponent(type);
                    if (c.TryGetProperty("fields", out var f) && f.ValueKind == JsonValueKind.Object) JsonUtility.Overwrite(f, comp);
                }
            if (e.TryGetProperty("children", out var children))
                foreach (var ch in children.EnumerateArray())
                {
                    var child = new GameObject("GameObject");
                    child.transform.SetParent(go.transform, false);
                    Build(child, ch);
                }
        }
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        Func<Object> m_Load;
        Object m_Asset;

        internal AssetBundleRequest(Func<Object> load) { m_Load = load; EngineLoop.onFrameEnd += Complete; }

        void Complete()
        {
            EngineLoop.onFrameEnd -= Complete;
            if (m_Load == null) return;
            var load = m_Load;
            m_Load = null;
            m_Asset = load();
            Finish();
        }

        public Object asset { get { Complete(); return m_Asset; } }
    }

    public partial class AssetBundleManifest : Object
    {
        [SerializeField] string[] bundles = new string[0];

        AssetBundleManifest() { }
    }
}
