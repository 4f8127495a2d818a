/*
 * Base of the tweens: moves a factor from 0 to 1 (forward) or back to 0 in Update with
 * Time.deltaTime, after an optional delay, and samples the value at the eased factor. A tween
 * only moves after Play or Begin. onFinishedEvent fires once when the tween reaches its end and is
 * then cleared, so a handler added for one run never fires again for a later one.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    public abstract class UITweener : MonoBehaviour
    {
        public enum Method
        {
            Linear,
            EaseInOut,
        }

        public Method method = Method.Linear;
        public float duration = 1f;
        public float delay;

        public Callback onFinishedEvent;

        private float m_Factor;
        private float m_Delay;
        private bool m_Forward = true;
        private bool m_Playing;

        /// <summary>
        /// True while the tween still has to move and can: it is enabled and its object is active.
        /// </summary>
        public bool isPlaying
        {
            get { return m_Playing && enabled && gameObject.activeInHierarchy; }
        }

        #region ===================================== MONO函数 ======================================

        void Update()
        {
            if (!m_Playing)
                return;

            if (m_Delay > 0)
            {
                m_Delay -= Time.deltaTime;
                return;
            }

            // 时长为0时直接到达终点
            float step = duration > 0 ? Time.deltaTime / duration : 1f;
            m_Factor = Mathf.Clamp01(m_Factor + (m_Forward ? step : -step));
            Sample(m_Factor);

            if (m_Factor == (m_Forward ? 1f : 0f))
            {
                m_Playing = false;
                // 先清空再回调，回调中可以再次开始补间
                Callback finished = onFinishedEvent;
                onFinishedEvent = null;
                if (finished != null)
                    finished();
            }
        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        /// <summary>
        /// Plays from the current factor towards to (forward) or from (back).
        /// </summary>
        public void Play(bool forward)
        {
            m_Forward = forward;
            m_Delay = delay;
            m_Playing = true;
            enabled = true;
        }

        #endregion

        #region ===================================== PRIVATE函数 ======================================

        void Sample(float factor)
        {
            if (method == Method.EaseInOut)
                factor = factor * factor * (3f - 2f * factor);
            OnUpdate(factor);
        }

        protected abstract void OnUpdate(float factor);

        /// <summary>
        /// Gets or adds the tween on go and restarts it forward from its start.
        /// </summary>
        protected static T Begin<T>(GameObject go, float duration) where T : UITweener
        {
            T tween = go.GetComponent<T>();
            if (tween == null)
                tween = go.AddComponent<T>();
            tween.duration = duration;
            tween.m_Factor = 0f;
            tween.Play(true);
            return tween;
        }

        #endregion
    }
}
