/*
 * Tips panel that, while isAutoMoving is set, turns its yaw after the head UI with 0.5 s
 * smoothing. It starts inactive. Show makes it fully visible with the close button enabled, and
 * Hide disables that button and fades the panel out over about a second before deactivating it.
 */
using UnityEngine;
using System.Collections;

namespace VELNELIA.VALDEZO.VR
{
    public class VR3DUITipsBar : MonoBehaviour
    {
        public VRManager vrManager;
        public CanvasGroup canvasGroup;
        public VRButtonBase vrButtonClose;

        Coroutine mCoroutineShow;

        float velocityRot = 0f;
        Transform mTrans;

        [HideInInspector]
        public bool isAutoMoving = true;

        Vector3 rotTemp = new Vector3();
        void Awake()
        {
            mTrans = transform;
            gameObject.SetActive(false);
        }

        void Update()
        {
            if (isAutoMoving)
            {
                rotTemp = mTrans.localEulerAngles;
                rotTemp.y = Mathf.SmoothDampAngle(rotTemp.y, vrManager.vrPlayer.vrHeadUI.transform.localEulerAngles.y, ref velocityRot, 0.5f);
                mTrans.localEulerAngles = rotTemp;
            }
        }

        public void Show()
        {
            // Cancels any fade still running from an earlier Hide, which would otherwise
            // deactivate the panel just shown.
            UCoroutine.Stop(mCoroutineShow);
            canvasGroup.alpha = 1f;
            gameObject.SetActive(true);

            vrButtonClose.SetEnable();
        }

        public void Hide()
        {
            vrButtonClose.SetDisable();
            mCoroutineShow = UCoroutine.Start(CoroutineHideByFadeAlpha());
        }

        IEnumerator CoroutineHideByFadeAlpha()
        {
            float factor = 0.0f;
            while (factor != 1.0f)
            {
                factor += Time.deltaTime / 1.0f;
                factor = Mathf.Clamp01(factor);

                float newAlpha = Mathf.Lerp(1f, 0.0f, factor);
                canvasGroup.alpha = newAlpha;
                yield return new WaitForEndOfFrame();
            }

            // Waits one extra frame after alpha reaches 0 before deactivating.
            yield return new WaitForEndOfFrame();
            gameObject.SetActive(false);
        }

        void OnDisable()
        {
            // Ends the fade coroutine whenever the panel is deactivated, including mid-fade.
            UCoroutine.Stop(mCoroutineShow);
        }
    }
}
