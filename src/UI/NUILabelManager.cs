/*
 * Holds the containers that labels are parented to and creates each label from the prefab matching
 * its style. It also fades the canvas group of the whole label layer in and out, using a single
 * coroutine that each new Show call replaces.
 */
using System.Collections;
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    /// <summary>
    /// Creates labels by style and fades the label layer: in portrait a short tap shows it for 5 s;
    /// in landscape it stays shown.
    /// </summary>
    public class NUILabelManager : MonoBehaviour
    {
        [SerializeField]
        private NUILabelNormal m_NormalPrefab;
        [SerializeField]
        private NUILabelIcon m_IconPrefab;
        [SerializeField]
        private NUILabelBuild m_BuildPrefab;

        public RectTransform canvasRect;
        /// <summary>
        /// 主场景文字
        /// </summary>
        public RectTransform mainLabelWord;
        /// <summary>
        /// 室内场景文字
        /// </summary>
        public RectTransform roomLabelWord;
        public RectTransform mainLabelScreen;
        public RectTransform roomLabelScreen;

        private Coroutine m_ShowCor;

        /// <summary>
        /// Set by the orientation events; OnGUI ignores taps while it is true.
        /// </summary>
        private bool m_IsLandscape;
        private Vector2 m_LastMousePos = Vector2.zero;
        public CanvasGroup canvasGroup;
        private void Awake()
        {
            Manager.landscapeEvent += () =>
            {
                m_IsLandscape = true;
                // Show(false) means no auto hide rather than hide: the labels fade in and stay.
                Show(false);
            };
            Manager.portraitEvent += () =>
            {
                m_IsLandscape = false;
                Show(true);
            };
        }

        private void OnGUI()
        {
            if (m_IsLandscape)
            {
                return;
            }
            Event current = Event.current;
            if (current.type == EventType.MouseDown)
            {
                m_LastMousePos = current.mousePosition;
            }
            if (current.type == EventType.MouseUp)
            {
                // A tap is a release within 10 pixels of the press; a longer drag shows nothing.
                if (Vector2.Distance(current.mousePosition, m_LastMousePos) < 10.0f)
                {
                    Show(true);
                }
            }
        }

        public void Show(bool autoHide)
        {
            // Stopping the old run first means each tap restarts the 5 s wait from the beginning.
            UCoroutine.Stop(m_ShowCor);
            m_ShowCor = UCoroutine.Start(Internal_Show(autoHide));
        }

        private IEnumerator Internal_Show(bool autoHide)
        {
            float factor = 0;
            float curAlpha = canvasGroup.alpha;
            // A fully visible layer skips the fade in; otherwise alpha moves from its current
            // value to 1 over 0.35 s, about 21 frames at 60 fps.
            if (curAlpha != 1.0f)
            {
                while (factor != 1.0f)
                {
                    factor += Time.deltaTime / 0.35f;
                    factor = Mathf.Clamp01(factor);
                    canvasGroup.alpha = Mathf.Lerp(curAlpha, 1.0f, factor);
                    yield return new WaitForEndOfFrame();
                }
            }
            // Input reaches the labels only while they are shown, and is turned off before the
            // fade out starts.
            canvasGroup.blocksRaycasts = true;
            if (!autoHide)
            {
                yield break;
            }
            factor = 0;
            // Counts 5 s of frame time while the labels stay shown.
            while (factor < 5)
            {
                factor += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            canvasGroup.blocksRaycasts = false;
            factor = 0;
            while (factor != 1.0f)
            {
                factor += Time.deltaTime / 0.35f;
                factor = Mathf.Clamp01(factor);
                canvasGroup.alpha = Mathf.Lerp(1.0f, 0, factor);
                yield return new WaitForEndOfFrame();
            }
            
        }

        public NUILabel Create(Label label)
        {
            switch (label.style)
            {
                case Label.Style.Normal:
                    return m_NormalPrefab.Clone(label);
                case Label.Style.Build:
                    return m_BuildPrefab.Clone(label);
                case Label.Style.Icon:
                    return m_IconPrefab.Clone(label);
                // Unknown styles get the normal label.
                default:
                    return m_NormalPrefab.Clone(label);
            }
        }
    }
}
