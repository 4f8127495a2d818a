/*
 * Tweens the alpha of the object's CanvasGroup, or of its Graphic when it has no CanvasGroup; an
 * object with neither gets a CanvasGroup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO
{
    public class UITweenAlpha : UITweener
    {
        public float from = 1f;
        public float to = 1f;

        /// <summary>
        /// Only one of these two is used once Cache has run; the CanvasGroup wins when both
        /// components exist.
        /// </summary>
        private CanvasGroup m_CanvasGroup;
        private Graphic m_Graphic;

        float alpha
        {
            get
            {
                // The target component is resolved on first access rather than up front.
                Cache();
                return m_CanvasGroup != null ? m_CanvasGroup.alpha : m_Graphic.color.a;
            }
            set
            {
                Cache();
                if (m_CanvasGroup != null)
                {
                    m_CanvasGroup.alpha = value;
                }
                else
                {
                    Color c = m_Graphic.color;
                    c.a = value;
                    m_Graphic.color = c;
                }
            }
        }

        void Cache()
        {
            // The lookup runs once; afterwards one of the two fields is set.
            if (m_CanvasGroup != null || m_Graphic != null)
                return;
            m_CanvasGroup = GetComponent<CanvasGroup>();
            if (m_CanvasGroup == null)
                m_Graphic = GetComponent<Graphic>();
            if (m_CanvasGroup == null && m_Graphic == null)
                m_CanvasGroup = gameObject.AddComponent<CanvasGroup>();
        }

        protected override void OnUpdate(float factor)
        {
            // Example: from 1, to 0 and factor 0.25 give an alpha of 0.75.
            alpha = Mathf.Lerp(from, to, factor);
        }

        public static UITweenAlpha Begin(GameObject go, float duration, float alpha)
        {
            UITweenAlpha tween = Begin<UITweenAlpha>(go, duration);
            // from is the current alpha, so the fade starts where the object is: fading a
            // half-visible object to 0 goes from 0.5 to 0.
            tween.from = tween.alpha;
            tween.to = alpha;
            return tween;
        }
    }
}
