/*
 * Gives a scene object a label on the UI canvas and keeps the label placed. The label is created
 * once by the label manager under Manager.nui and reused across disable and enable. Placement
 * depends on space. Screen places the label once, at screenPosition times the canvas size. World
 * projects the object through the chosen camera every frame, hides the label when the point leaves
 * the view or falls behind the camera, and scales Build and Icon styles with distance.
 */
using VELNELIA.VALDEZO.UI;
using UnityEngine;

namespace VELNELIA.VALDEZO {
    // 标签（组件）
    // 主要用于添加在主场景的3D模型物体上(不是NGUI控件)
    public class Label : MonoBehaviour {
        // 标签模式
        public enum Mode {
            Room,           // 户型
            Main            // 沙盘
        }

        // 标签空间
        public enum Space {
            World,          // 世界空间坐标
            Screen          // 屏幕空间坐标
        }

        // 标签样式
        public enum Style {
            Normal,         // 普通样式
            Build,          // 楼栋样式
            Icon            // 图标样式
        }

        // 标签方向
        public enum Direction {
            Up,
            Down,
            Left,
            Right,
            Horizontal
        }

        // 标签图标
        public enum Icon {
            Normal,
            Subway,
            School,
            Hospital,
            Business,
            Finance,
            Supermarkets,
            Park,
            Shopping,
            Road,
            Car,
            Bus,
            Exit
        }

        // 文本内容
        [SerializeField]
        private string m_Text = string.Empty;

        // 标签在世界坐标点展示信息
        [SerializeField]
        private Mode m_Mode = Mode.Main;

        // 标签的空间坐标
        [SerializeField]
        private Space m_Space = Space.Screen;

        // 标签的图标
        [SerializeField]
        private Icon m_Icon;

        // 标签位置
        [SerializeField]
        private Vector2 m_ScreenPosition = Vector2.zero;

        // 标签样式
        [SerializeField]
        private Style m_Style;

        // 标签方向
        [SerializeField]
        private Direction m_Direction;






        // 缓存标签对象位置
        private Transform m_Transform;
        // 此标签对应的UI摄像机
        private Camera m_Camera;
        // 是否初始化
        private bool m_Start = false;
        // 标签组件对象
        private NUILabel m_Label;
        // 标签3D位置
        private Vector3 m_LabelPos = Vector3.zero;
        // 视口
        private Rect m_View = new Rect(0, 0, 1, 1);
        // 当前是否显示标签
        private bool m_Show = true;

        /// <summary>
        /// Plain accessors. Label2D sets them right after AddComponent, which runs this component's
        /// Awake first but comes before Start, so those values are in place when the label is
        /// created.
        /// </summary>
        public string text
        {
            get
            {
                return this.m_Text;
            }
            set
            {
                this.m_Text = value;
            }
        }

        public Mode mode
        {
            get
            {
                return this.m_Mode;
            }
            set
            {
                this.m_Mode = value;
            }
        }

        public Icon icon
        {
            get
            {
                return this.m_Icon;
            }
            set
            {
                this.m_Icon = value;
            }
        }

        public Direction direction
        {
            get
            {
                return this.m_Direction;
            }
            set
            {
                this.m_Direction = value;
            }
        }

        public Vector2 screenPosition
        {
            get
            {
                return this.m_ScreenPosition;
            }
            set
            {
                this.m_ScreenPosition = value;
            }
        }

        public Style style
        {
            get
            {
                return this.m_Style;
            }
            set
            {
                this.m_Style = value;
            }
        }

        public Space space
        {
            get
            {
                return this.m_Space;
            }
            set
            {
                this.m_Space = value;
            }
        }


        void Awake()
        {
            m_Transform = transform;

            if (string.IsNullOrEmpty(this.m_Text)) {
                this.m_Text = name;
            }
        }

        void OnEnable()
        {
            // Unity calls OnEnable before Start, and until Start sets m_Start this returns early.
            // The first label is therefore built from Start, after every Awake has run, while
            // later re-enables run this method directly.
            if (!m_Start) {
                return;
            }

            if (this.m_Label == null) {
                this.m_Label = Manager.nui.autoFit.labelManager.Create(this);
            }

            this.m_Label.Show(true);
            // The cached state follows, so Update hides the label again if it is off view.
            m_Show = true;

            // Room-mode labels use the camera of Manager.activeRoom, so that room must exist
            // whenever a Room label is enabled.
            if (mode == Mode.Main) {
                m_Camera = Manager.main.controls.dirCamera;
            } else {
                m_Camera = Manager.activeRoom.controls.dirCamera;
            }

            if (space == Space.Screen) {
                Vector2 canvasSize = Manager.nui.autoFit.labelManager.canvasRect.sizeDelta;
                // screenPosition is a fraction of the canvas: on a 1920 by 1080 canvas, (0.5,
                // 0.25) places the label at (960, 270).
                Vector3 pos = new Vector3(canvasSize.x * screenPosition.x, canvasSize.y * screenPosition.y, 0);

                this.m_Label.rectTransform.anchoredPosition3D = pos;
                this.m_Label.Show(true);
            }
        }

        void Start()
        {
            if (!m_Start) {
                this.m_Start = true;
                OnEnable();
            }
        }

        void Update()
        {
            if (m_Label == null || Manager.nui == null) {
                return;
            }

            if (space == Space.World) {
                Vector2 canvasSize = Manager.nui.autoFit.labelManager.canvasRect.sizeDelta;
                // Viewport x and y run from 0 to 1 across the camera view, and z is the distance
                // in front of the camera. Multiplying x and y by the canvas size gives canvas
                // coordinates.
                Vector3 viewPos = m_Camera.WorldToViewportPoint(m_Transform.position);
                m_LabelPos = new Vector3(canvasSize.x * viewPos.x, canvasSize.y * viewPos.y, 0);
                bool show = (m_View.Contains(viewPos) && viewPos.z > 0);

                // Show is called only when visibility changes, not every frame.
                if (m_Show != show) {
                    m_Show = show;
                    m_Label.Show(m_Show);
                }

                this.m_Label.rectTransform.anchoredPosition3D = m_LabelPos;

                switch (style) {
                    case Style.Build:
                        if (Manager.startMode != StartMode.Remote) {
                            // Objects up to 400 units away keep full size. Beyond that the scale
                            // falls off as 400 over the distance, so at 800 it is 0.5. In Remote
                            // start mode the scale is left unchanged.
                            this.m_Label.rectTransform.localScale = Vector3.one * 400 / Mathf.Max(viewPos.z, 400);
                        }
                        break;
                    case Style.Icon:
                        if (Manager.startMode != StartMode.Remote) {
                            NUILabelIcon icon = (NUILabelIcon)m_Label;
                            // Icons keep scale 1 up to distance 300, then shrink slowly. At 1100
                            // the divisor is 500 + 800 / 3, about 767, giving about 0.65. The 0.3
                            // floor is reached near 3800, and beyond 1600 the small form is used.
                            icon.scale = Vector3.one * Mathf.Max(0.3f, 500 / Mathf.Max(500 + (viewPos.z - 300) / 3f, 500));
                            icon.small = viewPos.z > 1600;
                        }
                        break;
                }
            }
        }

        void OnDisable()
        {
            if (m_Label != null) {
                // Only hides the label; the label is kept for the next OnEnable.
                m_Label.Show(false);
            }
        }
    }
}
