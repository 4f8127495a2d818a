// Stand-in for the Unity engine: CanvasScaler, LayoutElement, GridLayoutGroup as values; no layout is computed.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public partial class CanvasScaler : UIBehaviour
    {
        [SerializeField] float m_ScaleFactor = 1f;
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = Mathf.Max(0.01f, value); } }
    }

    public partial class LayoutElement : UIBehaviour
    {
        [SerializeField] float m_MinWidth = -1f;
        public virtual float minWidth { get { return m_MinWidth; } set { m_MinWidth = value; } }
    }

    public partial class GridLayoutGroup : UIBehaviour
    {
        [SerializeField] int m_ConstraintCount = 2;
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }
}
