// Stand-in for the Unity engine: CanvasGroup (alpha, interactable, blocksRaycasts for the UI under it).
namespace UnityEngine
{
    public sealed partial class CanvasGroup : Behaviour
    {
        float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
        public bool ignoreParentGroups { get; set; }
    }
}
