// Stand-in for the Unity engine: Renderer, MeshRenderer and TextMesh (state only; nothing is drawn).
using System;

namespace UnityEngine
{
    public partial class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        bool m_Instanced;

        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1f, 1f, 0f, 0f);
        public Material material { get { return materials[0]; } set { SetMaterials(new[] { value }, false); } }
        public Material[] materials
        {
            get
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                if (!m_Instanced)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        m_Materials[i] = m_Materials[i] != null ? new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" } : new Material((Shader)null) { name = "Default-Material (Instance)" };
                    m_Instanced = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set { SetMaterials(value, true); }
        }

        void SetMaterials(Material[] value, bool instanced)
        {
            m_Materials = value != null ? (Material[])value.Clone() : new Material[0];
            m_Instanced = instanced;
        }
    }

    public partial class MeshRenderer : Renderer
    {
    }

    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
    public enum TextAlignment { Left = 0, Center = 1, Right = 2 }

    [RequireComponent(typeof(MeshRenderer))]
    public partial class TextMesh : Component
    {
        public string text { get; set; } = "Hello World";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public Color color { get; set; } = Color.white;
    }
}
