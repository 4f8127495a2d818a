/*
 * Shows a label as one of four arrow variants (up, down, left, right), each made of a text, a
 * background image and an arrow image. Clone is called on a template instance. It copies the
 * GameObject and parents the copy under one of four label containers, picked by the label's mode
 * and space. It then fills and hides every variant and turns on the one that matches the label's
 * direction. For the Horizontal direction, LateUpdate later swaps between the left and right
 * variants by which half of the canvas the label sits in. Show only forwards to the tween.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    [AddComponentMenu("")]
    [ExecuteInEditMode]
    public sealed class NUILabelNormal : NUILabel
    {
        /// <summary>
        /// One arrow variant; its three graphics are shown or hidden together through enabled.
        /// </summary>
        [Serializable]
        private class UI
        {
            public Text text;
            public Image background;
            public Image arrow;
            [NonSerialized]
            public Label label;
            /// <summary>
            /// Starts true so the enabled = false at the end of Init really turns the graphics off;
            /// the setter does nothing when the value is unchanged.
            /// </summary>
            private bool m_Enabled = true;

            /// <summary>
            /// Must run before UpdateImageWidth or enabled are used, since both read the graphics
            /// and the label set here; it leaves the variant hidden.
            /// </summary>
            public void Init(Label label)
            {
                this.label = label;
                text.text = label.text;
                UpdateImageWidth();
                enabled = false;
            }

            /// <summary>
            /// Pads the background 20 units past the text for Normal style and 30 for any other
            /// style; a text 80 wide gives 100 or 110.
            /// </summary>
            public void UpdateImageWidth()
            {
                if (label.style == Label.Style.Normal)
                    background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text.preferredWidth + 20);
                else
                    background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, text.preferredWidth + 30);
            }

            public bool enabled
            {
                get
                {
                    return m_Enabled;
                }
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

        [SerializeField]
        private UIPlayTween m_PlayTween;
        [SerializeField]
        private UI m_UpUI = new UI();
        [SerializeField]
        private UI m_DownUI = new UI();
        [SerializeField]
        private UI m_LeftUI = new UI();
        [SerializeField]
        private UI m_RightUI = new UI();
        private float m_LastPos;

        public Label.Direction direction = Label.Direction.Right;

        void Awake()
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
        }

        /// <summary>
        /// For Horizontal labels, records the current x so LateUpdate reacts only to later moves,
        /// and hides the up and down variants, which that direction never shows.
        /// </summary>
        void OnEnable()
        {
            if (direction == Label.Direction.Horizontal)
            {
                m_LastPos = rectTransform.anchoredPosition.x;
                m_UpUI.enabled = false;
                m_DownUI.enabled = false;
            }
        }

        void LateUpdate()
        {
            if (Manager.nui == null)
            {
                return;
            }

            Vector2 canvasSizeDelta = Manager.nui.autoFit.labelManager.canvasRect.sizeDelta;

            if (direction == Label.Direction.Horizontal)
            {
                // Runs only when x has moved since the last check, so the variants are not reset
                // every frame; until the first move, the variant chosen by Clone stays.
                if (m_LastPos != rectTransform.anchoredPosition.x)
                {
                    // With a canvas 1920 wide, x 1000 is past 960 and shows the right variant; x
                    // 960 or less shows the left one.
                    if (rectTransform.anchoredPosition.x > canvasSizeDelta.x * 0.5f)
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
            // The copy starts as this template's GameObject, so each variant in the copy refers to
            // the copy's own graphics.
            GameObject go = Instantiate(gameObject);
            go.name = label.text;
            RectTransform rt = go.GetComponent<RectTransform>();

            rt.CopyFrom(gameObject.GetComponent<RectTransform>());

            // Main labels go under the main containers and every other mode under the room
            // containers; within each, Screen space picks the screen container and any other space
            // picks mainLabelWord or roomLabelWord.
            if (label.mode == Label.Mode.Main)
            {
                if (label.space == Label.Space.Screen)
                {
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

            // SetParent keeps the world transform by default, which can change the local scale, so
            // the scale is set back to one.
            rt.localScale = Vector3.one;

            NUILabelNormal nml = go.GetComponent<NUILabelNormal>();

            // Every variant is filled and hidden before the switch below turns one on, so exactly
            // one shows when Clone returns.
            nml.m_UpUI.Init(label);
            nml.m_DownUI.Init(label);
            nml.m_LeftUI.Init(label);
            nml.m_RightUI.Init(label);
            nml.direction = label.direction;
            nml.rectTransform = nml.GetComponent<RectTransform>();

            switch (nml.direction)
            {
                case Label.Direction.Up:
                    nml.m_UpUI.enabled = true;
                    break;
                case Label.Direction.Down:
                    nml.m_DownUI.enabled = true;
                    break;
                case Label.Direction.Left:
                    nml.m_LeftUI.enabled = true;
                    break;
                case Label.Direction.Right:
                    nml.m_RightUI.enabled = true;
                    break;
                // Any other direction, including Horizontal, starts with the left variant until
                // LateUpdate sees the label move.
                default:
                    nml.m_LeftUI.enabled = true;
                    break;
            }

            return nml;
        }
    }
}
