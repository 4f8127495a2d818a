/*
 * Fades a full-view loading cover in and out, over 0.6 s each way. Each coroutine ends when its
 * fade does, so a caller can yield on it to wait.
 */
using System.Collections;
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
	public class VRLoading : MonoBehaviour
	{
		public CanvasGroup canvasGroup;

        private void OnEnable()
        {
            canvasGroup.alpha = 0f;
        }

		public IEnumerator CoroutineShow()
		{
			canvasGroup.gameObject.SetActive(true);
			float factor = 0f;
			while (factor != 1f)
			{
				// The clamp lets factor reach exactly 1 so the loop can end; at 60 frames per
				// second this takes about 36 frames.
				factor += Time.deltaTime / 0.6f;
				factor = Mathf.Clamp01(factor);
				float newAlpha = Mathf.Lerp(0f, 1f, factor);
				canvasGroup.alpha = newAlpha;
				yield return new WaitForEndOfFrame();
			}
			yield return new WaitForEndOfFrame();
		}

		public IEnumerator CoroutineHide()
		{
			float factor = 0f;
			while (factor != 1f)
			{
				factor += Time.deltaTime / 0.6f;
				factor = Mathf.Clamp01(factor);
				float newAlpha = Mathf.Lerp(1f, 0f, factor);
				canvasGroup.alpha = newAlpha;
				yield return new WaitForEndOfFrame();
			}
			// The cover is hidden only after the fade reaches zero.
			canvasGroup.gameObject.SetActive(false);
			yield return new WaitForEndOfFrame();
		}
	}
}
