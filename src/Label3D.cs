/*
 * Holds label settings edited in the inspector and, once it starts, turns them into a world-space
 * Label component on the same GameObject. It then removes itself, so its own properties matter
 * only until then. Start copies the text, falling back to the GameObject's name. It maps this
 * class's mode, style and direction enums one by one onto Label's nested enums, with a fallback
 * value for any unmatched case.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    [AddComponentMenu("My Flying/Label 3D")]
    public sealed class Label3D : MonoBehaviour, ILabel
    {
        [SerializeField]
        private LabelStyle m_Style;
        [SerializeField]
        private LabelMode m_Mode = LabelMode.Main;
        [SerializeField]
        private LabelDirection m_Dir = LabelDirection.Right;
        [SerializeField]
        private string m_Text = string.Empty;

        public LabelMode mode
        {
            get { return m_Mode; }
            set { m_Mode = value; }
        }

        public LabelStyle style
        {
            get { return m_Style; }
            set { m_Style = value; }
        }

        /// <summary>
        /// 说明类型
        /// </summary>
        public LabelType type
        {
            get
            {
                // Fixed value, not stored, so every instance reports ThreeD whatever its fields
                // hold.
                return LabelType.ThreeD;
            }
        }

        /// <summary>
        /// 指向
        /// </summary>
        public LabelDirection direction
        {
            get
            {
                return m_Dir;
            }
            set
            {
                m_Dir = value;
            }
        }

        /// <summary>
        /// 文字
        /// </summary>
        public string text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        /// <summary>
        /// The context menu entry runs the same conversion from the inspector, without waiting for
        /// Start.
        /// </summary>
        [ContextMenu("Change To Label")]
        void Start()
        {
            // A null or empty text falls back to the GameObject's name, so an object named "Gate"
            // gets a label reading "Gate".
            if (string.IsNullOrEmpty(m_Text))
            {
                m_Text = name;
            }

            // A new Label is added on each run; nothing checks for an existing one.
            Label com = gameObject.AddComponent<Label>();
            com.space = Label.Space.World;

            switch (m_Mode)
            {
                case LabelMode.Main:
                    com.mode = Label.Mode.Main;
                    break;
                case LabelMode.Room:
                    com.mode = Label.Mode.Room;
                    break;
                default:
                    com.mode = Label.Mode.Main;
                    break;
            }

            // Only BuildNumber gives the Build style; Normal and any other value give Normal.
            switch (m_Style)
            {
                case LabelStyle.BuildNumber:
                    com.style = Label.Style.Build;
                    break;
                case LabelStyle.Normal:
                    com.style = Label.Style.Normal;
                    break;
                default:
                    com.style = Label.Style.Normal;
                    break;
            }

            switch (m_Dir)
            {
                case LabelDirection.Up:
                    com.direction = Label.Direction.Up;
                    break;
                case LabelDirection.Down:
                    com.direction = Label.Direction.Down;
                    break;
                case LabelDirection.Left:
                    com.direction = Label.Direction.Left;
                    break;
                case LabelDirection.Right:
                    com.direction = Label.Direction.Right;
                    break;
                // AutoH maps to Horizontal, while AutoV maps to Up, the same value the default
                // branch gives.
                case LabelDirection.AutoH:
                    com.direction = Label.Direction.Horizontal;
                    break;
                case LabelDirection.AutoV:
                    com.direction = Label.Direction.Up;
                    break;
                default:
                    com.direction = Label.Direction.Up;
                    break;
            }

            com.text = m_Text;

            // Removing this component right away leaves the configured Label as the only result of
            // the conversion.
            DestroyImmediate(this);
        }
    }
}
