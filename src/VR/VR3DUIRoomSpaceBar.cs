/*
 * Shows a room-space name banner that swings in while fading up, holds, then swings on out while
 * fading away, and each Show restarts that animation from the start.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace VELNELIA.VALDEZO.VR
{
    public class VR3DUIRoomSpaceBar : MonoBehaviour
    {
        private Transform mTrans;

        public CanvasGroup canvasGroup;
        public Text spaceName;

        Coroutine mCoroutine = null;

        void Awake()
        {
            mTrans = transform;
            canvasGroup.alpha = 0.0f;
            // Starts edge-on at yaw 90 with zero alpha, so nothing is seen until Show runs.
            mTrans.localEulerAngles = new Vector3(0.0f, 90.0f, 0.0f);
        }

        public void Show(string name)
        {
            if (spaceName != null)
            {
                spaceName.text = name;
            }

            // Stopping the running animation first keeps two coroutines from writing rotation and
            // alpha at once.
            UCoroutine.Stop(mCoroutine);
            mCoroutine = UCoroutine.Start(CoroutineShow());
        }

        IEnumerator CoroutineShow()
        {
            // 先显示出来, 然后2s后再隐藏掉
            float factor = 0.0f;
            while (factor != 1.0f)
            {
                // Dividing by 1.0 makes each phase last about one second, and Clamp01 caps factor
                // at exactly 1 so the != test ends the loop.
                factor += Time.deltaTime / 1.0f;
                factor = Mathf.Clamp01(factor);

                float newRotY = Mathf.Lerp(-90f, 0.0f, factor);
                float newAlpha = Mathf.Lerp(0, 1f, factor);

                mTrans.localEulerAngles = new Vector3(0.0f, newRotY, 0.0f);
                canvasGroup.alpha = newAlpha;
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForSeconds(2.0f);

            factor = 0.0f;
            while (factor != 1.0f)
            {
                factor += Time.deltaTime / 1.0f;
                factor = Mathf.Clamp01(factor);

                // Ends at yaw 270, the same orientation as the -90 the next entrance starts from.
                float newRotY = Mathf.Lerp(0.0f, 270.0f, factor);
                float newAlpha = Mathf.Lerp(1f, 0.0f, factor);

                mTrans.localEulerAngles = new Vector3(0.0f, newRotY, 0.0f);
                canvasGroup.alpha = newAlpha;
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
