/*
 * Animates the gaze crosshair between two looks. The idle look is a small centre cross inside two
 * rings; the focused look is a large cross with no rings. A separate radial ring shows gaze
 * progress. Each animation stops the other before it runs, so repeated calls don't fight over the
 * same transforms.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
	public class VRCrosshairs : MonoBehaviour
	{
		public RectTransform transCenterCross;
		public RectTransform transGazeOutRing;
		public RectTransform transNormalOutRing;
		public RectTransform transNormalInnerRing;
		public Image imageGazeOutRing;
		private Coroutine cIn;
		private Coroutine cOut;

		private void Awake()
		{
			// Starts with the progress ring hidden and empty.
			UpdateProcessGaze(false, 0f);
		}

		public void UpdateProcessGaze(bool active, float fillAmount)
		{
			if (transGazeOutRing != null)
			{
				// fillAmount is the share of the ring shown, from 0 to 1.
				imageGazeOutRing.fillAmount = fillAmount;
				transGazeOutRing.gameObject.SetActive(active);
			}
		}

		public void SetDefault()
		{
			UpdateProcessGaze(false, 0f);
			UpdateCenterCross(true);
		}

		public void UpdateCenterCross(bool active)
		{
			// true restores the idle look and false gives the focused look.
			if (active)
			{
				cOut = UCoroutine.Start(CoroutineZoomOutCenterCross());
			}
			else
			{
				cIn = UCoroutine.Start(CoroutineZoomInCenterCross());
			}
		}

		private IEnumerator CoroutineZoomOutCenterCross()
		{
			UCoroutine.Stop(cIn);
			yield return new WaitForEndOfFrame();
			// Shrinks 11 per frame until the width is at most 25, e.g. 50, 39, 28, 17, so the
			// cross ends at 17.
			while (transCenterCross.sizeDelta.x > 25f)
			{
				float fTarget = transCenterCross.sizeDelta.x - 11f;
				Vector2 v2Target = new Vector2(fTarget, fTarget);
				transCenterCross.sizeDelta = v2Target;
				yield return new WaitForEndOfFrame();
			}
			transNormalOutRing.gameObject.SetActive(true);
			transNormalInnerRing.gameObject.SetActive(true);
			// The rings grow 0.5 per frame until they reach 1, which takes two frames from 0.
			while (transNormalOutRing.transform.localScale.x < 1f)
			{
				float newScale = transNormalOutRing.transform.localScale.x + 0.5f;
				transNormalOutRing.transform.localScale = new Vector3(newScale, newScale, newScale);
				transNormalInnerRing.transform.localScale = new Vector3(newScale, newScale, newScale);
				yield return new WaitForEndOfFrame();
			}
		}

		private IEnumerator CoroutineZoomInCenterCross()
		{
			UCoroutine.Stop(cOut);
			yield return new WaitForEndOfFrame();
			// The rings shrink 0.5 per frame until they reach 0, then they are hidden.
			while (transNormalOutRing.transform.localScale.x > 0f)
			{
				float newScale = transNormalOutRing.transform.localScale.x - 0.5f;
				transNormalOutRing.transform.localScale = new Vector3(newScale, newScale, newScale);
				transNormalInnerRing.transform.localScale = new Vector3(newScale, newScale, newScale);
				yield return new WaitForEndOfFrame();
			}
			transNormalOutRing.gameObject.SetActive(false);
			transNormalInnerRing.gameObject.SetActive(false);
			// Grows 11 per frame until the width is at least 50, e.g. 17, 28, 39, 50.
			while (transCenterCross.sizeDelta.x < 50f)
			{
				float fTarget = transCenterCross.sizeDelta.x + 11f;
				Vector2 v2Target = new Vector2(fTarget, fTarget);
				transCenterCross.sizeDelta = v2Target;
				yield return new WaitForEndOfFrame();
			}
		}
	}
}
