/*
 * Label that shows its text in a callout pointing one of four ways. Clone copies this prefab for a
 * Label and parents it under one of four containers chosen by mode and space. It fills all four
 * callouts with the text and turns on the one matching the label's direction. For horizontal
 * labels, LateUpdate switches between the left and right callouts depending on which half of the
 * canvas the label is in.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    /// <summary>
    /// 显示文字，提示框跟随移动，提示框方向根据屏幕一半宽度区域来制定
    /// </summary>
    [AddComponentMenu("")][ExecuteInEditMode]
    public sealed class NUILabelBuild : NUILabel
    {
        [SerializeField]
        private UIPlayTween m_PlayTween;

        /// <summary>
        /// Last x position seen, so the side is rechecked only after the label has moved.
        /// </summary>
        private float m_LastPos;

        [SerializeField]
        private UI m_UpUI = new UI();
        [SerializeField]
        private UI m_DownUI = new UI();
        [SerializeField]
        private UI m_LeftUI = new UI();
        [SerializeField]
        private UI m_RightUI = new UI();

        /// <summary>
        /// 通过Label的 Direction 来获取的方向
        /// </summary>
        public Label.Direction direction = Label.Direction.Right;

        private void Awake()
        {
            // Falls back to the component on this object when the field is not set in the
            // inspector.
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
        }

        private void OnEnable()
        {
            // Horizontal labels use only the left and right callouts.
            if (direction == Label.Direction.Horizontal)
            {
                m_LastPos = rectTransform.anchoredPosition.x;
                m_UpUI.enabled = false;
                m_DownUI.enabled = false;
            }
        }

        private void LateUpdate()
        {
            if (Manager.nui == null)
            {
                return;
            }
            Vector2 reference = Manager.nui.autoFit.labelManager.canvasRect.sizeDelta;
            if (direction == Label.Direction.Horizontal)
            {
                if (m_LastPos != rectTransform.anchoredPosition.x)
                {
                    // Compares against half the canvas width: on a 1920-wide canvas, x = 1000
                    // picks the right callout and x = 900 the left.
                    if (rectTransform.anchoredPosition.x > reference.x * 0.5f)
                    {
                        m_RightUI.enabled = true;
                        m_LeftUI.enabled = false;
                    }
                    else
                    {
                        m_RightUI.enabled = false;
                        m_LeftUI.enabled = true;
                    }
                    m_LastPos = rectTransform.anchoredPosition.x;
                }
            }
        }

        public override void Show(bool active)
        {
            m_PlayTween.Play(active);
        }

        public NUILabel Clone(Label label)
        {
            GameObject go = Instantiate(gameObject);
            go.name = label.text;
            RectTransform goRect = go.GetComponent<RectTransform>();

            UTools.CopyFrom(goRect, gameObject.GetComponent<RectTransform>());

            // Main-mode labels go under the main containers and other modes under the room
            // containers; Screen space and every other space each have their own container.
            if (label.mode == Label.Mode.Main)
            {
                if (label.space == Label.Space.Screen)
                {
                    //直接在主场景中表达的文本
                    go.transform.SetParent(Manager.nui.autoFit.labelManager.mainLabelScreen);
                }
                else
                {
                    go.transform.SetParent(Manager.nui.autoFit.labelManager.mainLabelWord);
                }
            }
            else
            {
                if (label.space == Label.Space.Screen)
                {
                    go.transform.SetParent(Manager.nui.autoFit.labelManager.roomLabelScreen);
                }
                else
                {
                    go.transform.SetParent(Manager.nui.autoFit.labelManager.roomLabelWord);
                }
            }

            // SetParent keeps world scale by default, so the local scale is reset to one after
            // reparenting.
            goRect.localScale = Vector3.one;

            NUILabelBuild nLabel = go.GetComponent<NUILabelBuild>();//挂载的组件
            // Init turns each callout off, so afterwards only the one chosen below is visible.
            nLabel.m_UpUI.Init(label);
            nLabel.m_DownUI.Init(label);
            nLabel.m_LeftUI.Init(label);
            nLabel.m_RightUI.Init(label);
            nLabel.direction = label.direction;
            nLabel.rectTransform = nLabel.GetComponent<RectTransform>();

            switch (nLabel.direction)
            {
                case Label.Direction.Up:
                    nLabel.m_UpUI.enabled = true;
                    break;
                case Label.Direction.Down:
                    nLabel.m_DownUI.enabled = true;
                    break;
                case Label.Direction.Left:
                    nLabel.m_LeftUI.enabled = true;
                    break;
                case Label.Direction.Right:
                    nLabel.m_RightUI.enabled = true;
                    break;
                // Any other direction, Horizontal included, starts with the left callout;
                // LateUpdate may then switch sides.
                default:
                    nLabel.m_LeftUI.enabled = true;
                    break;
            }
            return nLabel;
        }

        [System.Serializable]
        private class UI
        {
            public Text text;
            public Image background;
            public Image arrow;
            [System.NonSerialized]
            public Label label;
            /// <summary>
            /// Starts true so that the first Init's enabled = false really turns the graphics off;
            /// the setter does nothing when the value is unchanged.
            /// </summary>
            private bool m_Enabled = true;

            public void Init(Label label)
            {
                this.label = label;
                text.text = label.text;
                UpdateImageWidth();//背景框的大小随文字的大小改变
                enabled = false;
            }

            public void UpdateImageWidth()
            {
                // The background width is the text's preferred width plus 30, so text 120 wide
                // gives a box 150 wide.
                background.rectTransform.SetSizeWithCurrentAnchors
                (
                     RectTransform.Axis.Horizontal,
                     text.preferredWidth + 30
                );
            }

            /// <summary>
            /// Shows or hides the text, arrow and background together.
            /// </summary>
            public bool enabled
            {
                get { return m_Enabled; }
                set
                {
                    if (m_Enabled != value)
                    {
                        m_Enabled = value;

                        text.enabled = value;
                        arrow.enabled = value;
                        background.enabled = value;
                    }
                }
            }
        }
    }
}
