/*
 * Tweens the local euler angles from from to to. Begin takes from as the current angles moved by
 * whole turns to within 180 degrees of to, so the object turns the short way round.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    public class UITweenEulerAngles : UITweener
    {
        public Vector3 from;
        public Vector3 to;

        protected override void OnUpdate(float factor)
        {
            transform.localEulerAngles = Vector3.Lerp(from, to, factor);
        }

        public static UITweenEulerAngles Begin(GameObject go, float duration, Vector3 angles)
        {
            UITweenEulerAngles tween = Begin<UITweenEulerAngles>(go, duration);
            Vector3 cur = go.transform.localEulerAngles;
            tween.from = new Vector3(Near(cur.x, angles.x), Near(cur.y, angles.y), Near(cur.z, angles.z));
            tween.to = angles;
            return tween;
        }

        static float Near(float angle, float target)
        {
            float d = (angle - target) % 360f;
            if (d > 180f)
                d -= 360f;
            else if (d < -180f)
                d += 360f;
            return target + d;
        }
    }
}
