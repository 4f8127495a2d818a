/*
 * Plays a loading overlay while Loading runs: Awake subscribes LoadStart and LoadEnd to its start
 * and end events, and OnDestroy removes them. Play waits for the tween by checking, at each end of
 * frame, a flag that the tween's finish callback sets.
 */
using System.Collections;
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    [AddComponentMenu("")]
    public class NUILoading : MonoBehaviour
    {
        public UIPlayTween playTween;
        public UIAnimation animat;

        void Awake()
        {
            Loading.loadStartEvent += new CoroutineCallback(LoadStart);
            Loading.loadEndEvent += new CoroutineCallback(LoadEnd);
        }

        IEnumerator LoadStart()
        {
            yield return UCoroutine.Start(Play(true));
        }

        IEnumerator LoadEnd()
        {
            yield return UCoroutine.Start(Play(false));
        }

        /// <summary>
        /// Going forward, the animation starts before the tween; going back, animat.Play(false)
        /// runs only after the tween has finished.
        /// </summary>
        IEnumerator Play(bool forward)
        {
            if (forward)
                animat.Play(forward);

            bool finished = false;
            // Assigning rather than adding replaces any earlier finish callback, so only the
            // latest Play is notified.
            playTween.onFinishedEvent = () => finished = true;
            playTween.Play(forward);

            while (!finished)
                yield return new WaitForEndOfFrame();

            if (!forward)
                animat.Play(forward);
        }

        void OnDestroy()
        {
            // A new delegate over the same method and target equals the one added, so this removes
            // the subscription.
            Loading.loadStartEvent -= new CoroutineCallback(LoadStart);
            Loading.loadEndEvent -= new CoroutineCallback(LoadEnd);
        }
    }
}
