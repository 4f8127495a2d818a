/*
 * Plays every UITweener on tweenTarget (this object when unset), and with includeChildren those
 * under it too, forward or back. A disabled target is activated first. onFinishedEvent fires once
 * the tweens of the latest Play have stopped, right away when none has anything to move; a newer
 * Play replaces the wait of an older one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VELNELIA.VALDEZO
{
    [AddComponentMenu("My Flying/UI/Play Tween")]
    public class UIPlayTween : MonoBehaviour
    {
        public GameObject tweenTarget;
        public bool includeChildren = true;

        public Callback onFinishedEvent;

        private Coroutine m_Cor;

        #region ===================================== PUBLIC函数 ======================================

        public void Play(bool forward)
        {
            GameObject go = tweenTarget == null ? gameObject : tweenTarget;
            if (!go.activeSelf)
                go.SetActive(true);

            List<UITweener> tweens = new List<UITweener>();
            foreach (UITweener tween in go.GetComponentsInChildren<UITweener>(true))
            {
                if (includeChildren || tween.gameObject == go)
                {
                    tween.Play(forward);
                    tweens.Add(tween);
                }
            }

            UCoroutine.Stop(m_Cor);
            m_Cor = UCoroutine.Start(WaitFinished(tweens));
        }

        #endregion

        #region ===================================== PRIVATE函数 ======================================

        IEnumerator WaitFinished(List<UITweener> tweens)
        {
            // 未激活或已销毁的补间不再等待
            for (int i = 0; i < tweens.Count; i++)
            {
                while (tweens[i] != null && tweens[i].isPlaying)
                    yield return null;
            }

            m_Cor = null;
            if (onFinishedEvent != null)
                onFinishedEvent();
        }

        #endregion
    }
}
