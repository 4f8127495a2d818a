/*
 * Serves as an Inspector placeholder for a screen-space label. On Start it adds a Label component
 * to the same object, copies its text, mode, style, direction and view position into that Label,
 * then removes itself. Its own enums are translated to Label's, and unknown values fall back to
 * Main, Normal and Up. Screen space is always used, and the icon keeps Label's default.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO {
    // 2D标签  主要用于挂载在NUICamera摄像机下显示在UGUI上
    [AddComponentMenu("My Flying/Label 2D")]
    public sealed class Label2D : MonoBehaviour, ILabel {
        // 标签的样式（1.Build代表楼栋名称样式    2.Normal代表普通样式）
        [SerializeField]
        private LabelStyle m_Style;
        
        // 视口坐标（标签NUICamera的视口坐标，最终会影响标签位于canvas上的位置）
        [SerializeField]
        private Vector2 m_ViewPos = Vector2.zero;

        // 标签位置所处模块
        [SerializeField]
        private LabelMode m_Mode = LabelMode.Main;

        // 标签方向
        [SerializeField]
        private LabelDirection m_Dir = LabelDirection.Right;

        // 标签显示的文本
        [SerializeField]
        private string m_Text = string.Empty;

        #region 数据接入点
        // 设置和获取标签模式
        public LabelMode mode
        {
            set
            {
                m_Mode = value;
            }
            get
            {
                return m_Mode;
            }
        }

        // 标签样式
        public LabelStyle style
        {
            set
            {
                m_Style = value;
            }
            get
            {
                return m_Style;
            }
        }

        // 标签方向
        public LabelDirection direction
        {
            set
            {
                m_Dir = value;
            }
            get
            {
                return m_Dir;
            }
        }

        // 标签内容
        public string text
        {
            set
            {
                m_Text = value;
            }
            get
            {
                return m_Text;
            }
        }

        // 标签种类
        public LabelType type
        {
            // Always reports TwoD. This component is gone after Start, so the value can only be
            // read before then.
            get
            {
                return LabelType.TwoD;
            }
        }

       #endregion

        // 初始化方法
        void Start()
        {
            // Falls back to the object name, as Label's Awake would, so the copied text matches
            // what Label would have chosen on its own.
            if (string.IsNullOrEmpty(m_Text)) {
                m_Text = name;
            }

            // Label's Awake runs inside AddComponent, before the fields below are assigned. Its
            // Start runs later and builds the on-canvas label from those fields.
            Label autoLabel = gameObject.AddComponent<Label>();
            autoLabel.space = Label.Space.Screen;

            switch (m_Mode) {
                case LabelMode.Main:
                    autoLabel.mode = Label.Mode.Main;
                    break;
                case LabelMode.Room:
                    autoLabel.mode = Label.Mode.Room;
                    break;
                default:
                    autoLabel.mode = Label.Mode.Main;
                    break;
            }
            switch (m_Style) {
                case LabelStyle.BuildNumber:
                    autoLabel.style = Label.Style.Build;
                    break;
                case LabelStyle.Normal:
                    autoLabel.style = Label.Style.Normal;
                    break;
                default:
                    autoLabel.style = Label.Style.Normal;
                    break;
            }
            switch (m_Dir) {
                case LabelDirection.Up:
                    autoLabel.direction = Label.Direction.Up;
                    break;
                case LabelDirection.Down:
                    autoLabel.direction = Label.Direction.Down;
                    break;
                case LabelDirection.Left:
                    autoLabel.direction = Label.Direction.Left;
                    break;
                case LabelDirection.Right:
                    autoLabel.direction = Label.Direction.Right;
                    break;
                case LabelDirection.AutoH:
                    autoLabel.direction = Label.Direction.Horizontal;
                    break;
                // Label.Direction has no vertical automatic value, so AutoV maps to Up, while
                // AutoH maps to Horizontal.
                case LabelDirection.AutoV:
                    autoLabel.direction = Label.Direction.Up;
                    break;
                default:
                    autoLabel.direction = Label.Direction.Up;
                    break;
            }

            autoLabel.text = m_Text;
            // The view position is copied as a fraction of the canvas, which Label multiplies by
            // the canvas size when it places the label.
            autoLabel.screenPosition = m_ViewPos;

            // DestroyImmediate removes this component at once, leaving only the Label on the
            // object within the same frame.
            DestroyImmediate(this); 
        }
    }
}
