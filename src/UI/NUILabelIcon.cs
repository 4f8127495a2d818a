/*
 * Icon label with a text callout on each side. Clone copies the prefab, parents it like the other
 * labels, writes the text into both callouts and picks the icon sprite named after the label's
 * icon. LateUpdate switches between the left and right callouts depending on which half of the
 * canvas the label is on. Setting small fades both callouts out or in. Clicking the button briefly
 * enlarges the label to full scale and, when small, flashes the text; while that animation runs,
 * scale changes are stored but not applied.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    [AddComponentMenu("")][ExecuteInEditMode]
    public sealed class NUILabelIcon : NUILabel
    {
        [SerializeField]
        private Image m_IconImage;
        [SerializeField]
        private UIPlayTween m_PlayTween;

        private float m_LastPos;

        [SerializeField]
        private UI m_LeftUI = new UI();
        [SerializeField]
        private UI m_RightUI = new UI();
        [SerializeField]
        private List<Sprite> m_Icons = new List<Sprite>();

        [SerializeField]
        private Button m_Button;

        private bool m_Small;

        /// <summary>
        /// The scale the label should rest at; the setter applies it to the transform only while no
        /// click animation is running.
        /// </summary>
        private Vector3 m_Scale = Vector3.one;
        public Vector3 scale
        {
            get { return m_Scale; }
            set
            {
                m_Scale = value;
                if (m_UpdateScale)
                {
                    rectTransform.localScale = m_Scale;
                }
            }
        }
        private bool m_UpdateScale = true;
        private Coroutine m_CorUS;
        /// <summary>
        /// Only a change of value starts a fade: false fades both callouts in and leaves them
        /// shown, true fades them out.
        /// </summary>
        public bool small
        {
            get
            {
                return m_Small;
            }
            set
            {
                if (m_Small != value)
                {
                    m_Small = value;
                    if (!m_Small)
                    {
                        m_LeftUI.Show();
                        m_RightUI.Show();
                    }
                    else
                    {
                        m_LeftUI.Hide();
                        m_RightUI.Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Grows from the current scale to one in 0.25 s, since factor rises by 4 per second. It
        /// holds for 3 s, then shrinks to the stored scale over another 0.25 s. Reading this.scale
        /// each frame picks up changes made in the meantime.
        /// </summary>
        private IEnumerator ActiveUpdateScale()
        {
            Vector3 curScale = rectTransform.localScale;
            float factor = 0;
            while (factor != 1.0f)
            {
                factor += Time.deltaTime * 4;
                factor = Mathf.Clamp01(factor);
                rectTransform.localScale = Vector3.Lerp(curScale, Vector3.one, factor);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(3.0f);
            factor = 0;
            while (factor != 1.0f)
            {
                factor += Time.deltaTime * 4;
                factor = Mathf.Clamp01(factor);
                rectTransform.localScale = Vector3.Lerp(Vector3.one, this.scale, factor);
                yield return new WaitForEndOfFrame();
            }
            // From here on, the scale setter applies values directly again.
            m_UpdateScale = true;
        }

        private void Awake()
        {
            if (rectTransform == null)
            {
                rectTransform = GetComponent<RectTransform>();
            }
            m_Button.onClick.AddListener(() =>
            {
                // Stops any running enlarge so that a new click restarts it from the current
                // scale.
                m_UpdateScale = false;
                UCoroutine.Stop(m_CorUS);
                m_CorUS = UCoroutine.Start(ActiveUpdateScale());
                // Small labels fade their text in over 1 s, hold it for 2 s, then fade it out
                // again.
                if (m_Small)
                {
                    m_LeftUI.Show(true);
                    m_RightUI.Show(true);
                }

            });
        }

        private void OnEnable()
        {
            // Records the position so that LateUpdate acts only after the label moves.
            m_LastPos = rectTransform.anchoredPosition.x;
        }

        private void LateUpdate()
        {
            if (Manager.nui == null)
            {
                return;
            }
            Vector2 reference = Manager.nui.autoFit.labelManager.canvasRect.sizeDelta;
            if (m_LastPos != rectTransform.anchoredPosition.x)
            {
                // Unlike the build label, this check runs for every direction: the right half of
                // the canvas picks the right callout, and the left half or the exact middle picks
                // the left.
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

            // Reset after SetParent, which keeps world scale by default.
            goRect.localScale = Vector3.one;

            NUILabelIcon nLabel = go.GetComponent<NUILabelIcon>();
            nLabel.m_LeftUI.Init(label.text);
            nLabel.m_RightUI.Init(label.text);

            try
            {
                // First throws when no sprite name matches the icon value, and the catch falls
                // back to the sprite named Normal; if that sprite is missing too, Clone throws.
                nLabel.m_IconImage.sprite = nLabel.m_Icons.First(ico => ico.name == label.icon.ToString());
            }
            catch
            {
                nLabel.m_IconImage.sprite = nLabel.m_Icons.First(ico => ico.name == "Normal");
            }

            return nLabel;
        }

        [System.Serializable]
        private class UI
        {
            public Text text;
            public Image background;
            public Image arrow;

            private Coroutine m_ShowCor;
            private Coroutine m_HideCor;

            private bool m_Enabled = true;

            

            
            /// <summary>
            /// Show and Hide each stop both coroutines first, so only one fade or pending auto hide
            /// runs at a time.
            /// </summary>
            public void Hide()
            {
                UCoroutine.Stop(m_HideCor);
                UCoroutine.Stop(m_ShowCor);
                m_HideCor = UCoroutine.Start(Internal_Hide());
            }

            public void Show()
            {
                Show(false);
            }
            public void Show(bool autoHide)
            {
                UCoroutine.Stop(m_ShowCor);
                UCoroutine.Stop(m_HideCor);
                m_ShowCor = UCoroutine.Start(Internal_Show(autoHide));
            }

            /// <summary>
            /// Fades background and text alpha from 0 to 1 over 1 s, whatever the current alpha is;
            /// the arrow's colour is left alone. After a further 2 s it starts the fade out when
            /// autoHide is set, storing it in m_HideCor so that a later Show or Hide can stop it.
            /// </summary>
            private IEnumerator Internal_Show(bool autoHide)
            {
                float factor = 0;
                Color colorBG = background.color;
                Color colorT = text.color;
                while (factor != 1.0f)
                {
                    factor += Time.deltaTime;
                    factor = Mathf.Clamp01(factor);
                    colorBG.a = factor;
                    colorT.a = factor;
                    background.color = colorBG;
                    text.color = colorT;
                    yield return new WaitForEndOfFrame();
                }
                yield return new WaitForSeconds(2);
                if (autoHide)
                {
                    m_HideCor = UCoroutine.Start(Internal_Hide());
                }
            }
            /// <summary>
            /// Fades alpha from 1 to 0 over 1 s, also starting from full alpha whatever the current
            /// value is.
            /// </summary>
            private IEnumerator Internal_Hide()
            {
                float factor = 1.0f;
                Color colorBG = background.color;
                Color colorT = text.color;
                while (factor != 0)
                {
                    factor -= Time.deltaTime;
                    factor = Mathf.Clamp01(factor);
                    colorBG.a = factor;
                    colorT.a = factor;
                    background.color = colorBG;
                    text.color = colorT;
                    yield return new WaitForEndOfFrame();
                }
            }

            public void Init(string text)
            {
                this.text.text = text;
                UpdateImageWidth();//背景框的大小随文字的大小改变
                // Turns the callout's graphics off; fades change only alpha, so the enabled switch
                // in LateUpdate decides which side is drawn.
                enabled = false;
            }

            /// <summary>
            /// The box width is the text width plus 20, so text 100 wide gives a box 120 wide.
            /// </summary>
            public void UpdateImageWidth()
            {
                background.rectTransform.SetSizeWithCurrentAnchors
                (
                     RectTransform.Axis.Horizontal,
                     text.preferredWidth + 20
                );
            }

            /// <summary>
            /// Switches the text, arrow and background together, and only when the value changes;
            /// m_Enabled starts true so that the first Init really hides them.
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
