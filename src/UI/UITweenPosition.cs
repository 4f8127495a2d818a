/*
 * Tweens the local position from from to to.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    public class UITweenPosition : UITweener
    {
        public Vector3 from;
        public Vector3 to;

        protected override void OnUpdate(float factor)
        {
            transform.localPosition = Vector3.Lerp(from, to, factor);
        }

        /// <summary>
        /// Tweens go from where it is now to pos over duration seconds.
        /// </summary>
        public static UITweenPosition Begin(GameObject go, float duration, Vector3 pos)
        {
            UITweenPosition tween = Begin<UITweenPosition>(go, duration);
            tween.from = go.transform.localPosition;
            tween.to = pos;
            return tween;
        }
    }
}
