// Stand-in for the Unity engine: inert rendering and audio assets (nothing is drawn or played).

namespace UnityEngine
{
    public partial class Shader : Object { }

    public partial class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
        public Material(Material source) { shader = source.shader; color = source.color; name = source.name; }
        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        /// <summary>
        /// Succeeds only for pass 0 of a set shader, since stub shaders hold no passes. Unity
        /// checks the index against the shader's real passes.
        /// </summary>
        public bool SetPass(int pass) { return shader != null && pass == 0; }
    }

    public partial class Font : Object
    {
        Material m_Material;
        public Font() { }
        public Font(string name) { this.name = name; }
        public Material material { get { return m_Material ?? (m_Material = new Material((Shader)null) { name = "Font Material" }); } set { m_Material = value; } }
        public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return CreateDynamicFontFromOSFont(new[] { fontname }, size); }
        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
        {
            // No OS font is looked up and the size is ignored. The font only takes the first name,
            // or an empty name for an empty array.
            return new Font(fontnames.Length > 0 ? fontnames[0] : "");
        }
    }

    public partial class Sprite : Object
    {
    }

    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public partial class AudioClip : Object
    {
        internal byte[] m_Data;
        internal static AudioClip FromData(string name, byte[] data) { return new AudioClip { name = name ?? "", m_Data = data }; }
    }

    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static partial class GL
    {
        public const int LINES = 1;
        public static void Begin(int mode) { Emit(); }
        public static void End() { Emit(); }
        public static void Color(Color c) { Emit(); }
        public static void Vertex3(float x, float y, float z) { Emit(); }
        static void Emit() { /* the stand-in has no render target: immediate-mode geometry is dropped */ }
    }

    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { Draw(); }
        public static void DrawWireCube(Vector3 center, Vector3 size) { Draw(); }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { Draw(); }
        static void Draw() { /* the stand-in has no scene view to draw gizmos into */ }
    }

    public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

    public static partial class RenderSettings
    {
        public static bool fog { get; set; }
        public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
        public static float fogStartDistance { get; set; } = 0f;
        public static float fogEndDistance { get; set; } = 300f;
    }

    public partial class LightmapData
    {
        public Texture2D lightmapFar { get; set; }
        public Texture2D lightmapNear { get; set; }
    }

    public static partial class LightmapSettings
    {
        static LightmapData[] s_Lightmaps = new LightmapData[0];
        public static LightmapData[] lightmaps { get { return (LightmapData[])s_Lightmaps.Clone(); } set { s_Lightmaps = value != null ? (LightmapData[])value.Clone() : new LightmapData[0]; } }
    }

    public static partial class StaticBatchingUtility
    {
        /// <summary>
        /// Empty body, so no meshes are combined, while Unity merges the static children under the
        /// root into batches.
        /// </summary>
        public static void Combine(GameObject staticBatchRoot) { }
    }
}
