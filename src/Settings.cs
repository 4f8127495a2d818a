/*
 * Holds the shared configuration that the rooms read through Manager.settings: the theme color,
 * shaders, layer masks and a view. The first instance to wake registers itself, and any other
 * instance removes its own component on its first LateUpdate. Callers must wait until registration
 * has happened, which is why Room defers its camera setup to Manager.loadDoneEvent.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    /// <summary>
    /// 设置类,只能有1个
    /// </summary>
    [AddComponentMenu("")]
    public sealed class Settings : MonoBehaviour
    {
        enum SystemType { MFB, VALDEZO }
        [SerializeField] SystemType m_SystemType = SystemType.MFB;
        /// <summary>
        /// Chosen by m_SystemType. White is returned for any value outside the two listed.
        /// </summary>
        public Color mainColor
        {
            get
            {
                switch (m_SystemType)
                {
                    case SystemType.MFB: return m_MFBColor;
                    case SystemType.VALDEZO: return m_VALDEZOColor;
                    default: return new Color(1, 1, 1, 1);
                }
            }
        }
        [SerializeField] Color m_MFBColor = new Color(0, 0.38f, 1, 1);
        [SerializeField] Color m_VALDEZOColor = new Color(0, 1, 1, 1);

        [SerializeField] Shader m_PlanShader = null;
        public Shader planShader { get { return m_PlanShader; } }
        [SerializeField] Shader m_BoxShader = null;
        public Shader boxShader { get { return m_BoxShader; } }
        [SerializeField] Shader m_SizeShader = null;
        public Shader sizeShader { get { return m_SizeShader; } }

        Material m_BoxMaterial = null;
        /// <summary>
        /// Built once, on the first read, with mainColor at 50% alpha. Later changes to the color
        /// or the system type do not reach the cached material.
        /// </summary>
        public Material boxMaterial
        {
            get
            {
                if (m_BoxMaterial == null)
                {
                    m_BoxMaterial = new Material(boxShader);
                    m_BoxMaterial.color = new Color(mainColor.r, mainColor.g, mainColor.b, 0.5f);
                }
                return m_BoxMaterial;
            }
        }

        [SerializeField] LayerMask m_MainCameraLayer;
        /// <summary>
        /// The number is wrapped as a LayerMask by roomBoxLayer. Room casts it back to int and uses
        /// it as a layer index, so the stored value round-trips unchanged.
        /// </summary>
        [SerializeField, HideInInspector] int m_RoomBoxLayer = 13;
        public LayerMask roomBoxLayer { get { return m_RoomBoxLayer; } }
        [SerializeField] LayerMask m_RoomBoxLayerMask;
        [SerializeField] LayerMask m_RoomTypeBoxLayerMask;

        [SerializeField] UControlsSet m_RoomView = null;
        public UControlsSet roomView { get { return m_RoomView; } }

        [SerializeField] LayerMask m_RoomOverlookCameraLayer;
        [SerializeField] LayerMask m_RoomWalkCameraLayerIn;
        [SerializeField] LayerMask m_RoomWalkCameraLayerOut;
        [SerializeField] LayerMask m_RoomWalkCameraLayerInOut;

        public LayerMask roomOverlookCameraLayer { get { return m_RoomOverlookCameraLayer; } }
        public LayerMask roomWalkCameraLayerIn { get { return m_RoomWalkCameraLayerIn; } }
        public LayerMask roomWalkCameraLayerOut { get { return m_RoomWalkCameraLayerOut; } }
        public LayerMask roomWalkCameraLayerInOut { get { return m_RoomWalkCameraLayerInOut; } }

        public LayerMask mainCameraLayer
        {
            get
            {
                return m_MainCameraLayer;
            }
            set
            {
                m_MainCameraLayer = value;
            }
        }

        /// <summary>
        /// 户型点击射线检测层
        /// </summary>
        public LayerMask roomTypeBoxLayerMask { get { return m_RoomTypeBoxLayerMask; } }

        /// <summary>
        /// 家具点击射线检测层
        /// </summary>
        public LayerMask roomBoxLayerMask { get { return m_RoomBoxLayerMask; } }

        /// <summary>
        /// The first Settings to wake becomes the shared instance. Later ones leave the
        /// registration as it is.
        /// </summary>
        private void Awake()
        {
            if (Manager.settings == null)
            {
                Manager.settings = this;
            }
        }

        /// <summary>
        /// Checked every frame, so a second instance removes itself on its first LateUpdate.
        /// Destroy(this) removes only this component, not its GameObject.
        /// </summary>
        private void LateUpdate()
        {
            if (Manager.settings != this)
            {
                UDebug.LogWarning(string.Format("{0}.Settings be destroyed,because Settings has been added on {1}(GameObject).", name, Manager.settings.name));
                Destroy(this);
            }
        }

    }

}
