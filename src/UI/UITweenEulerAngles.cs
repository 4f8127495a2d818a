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
            tween.from = angles - new Vector3(Mathf.DeltaAngle(cur.x, angles.x), Mathf.DeltaAngle(cur.y, angles.y), Mathf.DeltaAngle(cur.z, angles.z));
            tween.to = angles;
            return tween;
        }
    }
}
