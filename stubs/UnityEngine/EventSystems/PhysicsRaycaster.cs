// Stand-in for the Unity engine: PhysicsRaycaster keeps its layer mask; no pointer raycasts are made (taps go through ExecuteEvents).
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(Camera))]
    public partial class PhysicsRaycaster : UIBehaviour
    {
        [SerializeField] LayerMask m_EventMask = -1;
        public LayerMask eventMask { get { return m_EventMask; } set { m_EventMask = value; } }
    }
}
