/*
 * Fills the fourth layer's vertical list with one button for each building of the active room type
 * that is active and marked showChoose. Show plays the tween, stops any running fill and destroys
 * the existing buttons. When showing, it also starts Internal_Init, so the list is rebuilt on each
 * show. The unactive toggle stands for having no building chosen. Turning it on hides the current
 * building mesh, clears activeBuildName, and resets and hides the room list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI4thBuildList : NUIBase
    {
        /// <summary>
        /// This nested Callback shadows the parameterless Callback used elsewhere, so
        /// onCreateButton here receives the new button.
        /// </summary>
        public delegate void Callback(NUIBuildButton button);

        [SerializeField]
        private UIPlayTween m_PlayTween;
        [SerializeField]
        private NUIBuildButton m_ButtonPrefab;
        [SerializeField]
        private ScrollRect m_ScrollRect;

        /// <summary>
        /// Handle of the running Internal_Init, kept so that a later Show can stop it before
        /// clearing the list.
        /// </summary>
        private Coroutine m_Cor;

        public Callback onCreateButton;
        public List<NUIBuildButton> list = new List<NUIBuildButton>();
        public Toggle unactive;

        #region ===================================== MONO函数 ======================================

        void Awake()
        {
            // The prefab stays hidden, and only its clones are shown.
            m_ButtonPrefab.gameObject.SetActive(false);

            unactive.onValueChanged.AddListener((bool state) =>
            {
                if (state)
                {
                    // The shown building is hidden before activeBuildName is cleared; the catch
                    // absorbs a missing key, as when no building was chosen.
                    try { Manager.main.outMesh.build[Manager.activeBuildName].gameObject.SetActive(false); }
                    catch { }
                    Manager.activeBuildName = string.Empty;
                    Manager.nui.landscape.fourth.roomList.Show(false);
                    // Turning the room list's own unactive toggle on resets its selection as well
                    // as hiding it.
                    Manager.nui.landscape.fourth.roomList.unactive.isOn = true;
                }
            });
        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        public void Show(bool state)
        {
            try
            {
                // A hide always runs; a show only when some building is active and selectable
                // with at least one active room, otherwise it does nothing. If the check throws,
                // such as with no active room type, the refresh still runs in the catch.
                if (!state || Manager.activeRoomTypeData.buildList.Any(
                    (b) => b.showChoose && b.active &&
                        b.units.Any(
                            (u) => u.rooms.Any(
                                (r) => r.active
                                )
                            )
                    )
                )
                {
                    m_PlayTween.Play(state);
                    // Stopping first keeps an earlier fill from adding buttons after ClearButtons
                    // has emptied the list.
                    UCoroutine.Stop(m_Cor);
                    ClearButtons();
                    if (state)
                    {
                        m_Cor = UCoroutine.Start(Internal_Init());
                    }
                }
            }
            catch
            {
                m_PlayTween.Play(state);
                UCoroutine.Stop(m_Cor);
                ClearButtons();
                if (state)
                {
                    m_Cor = UCoroutine.Start(Internal_Init());
                }
            }
        }

        #endregion

        #region ===================================== PRIVATE函数 ======================================

        IEnumerator Internal_Init()
        {
            m_ScrollRect.verticalNormalizedPosition = 1;

            var datas = Manager.activeRoomTypeData.buildList;
            for (int i = 0, count = datas.Count; i < count; i++)
            {
                var data = datas[i];
                if (!data.active || !data.showChoose) continue;
                // The index is i within the full buildList, not the count of buttons made. If only
                // buildings 0 and 2 qualify, they get 0 and 2.
                NUIBuildButton button = m_ButtonPrefab.Clone(data, i);
                if (onCreateButton != null) onCreateButton(button);
                list.Add(button);
                // One button is created per frame.
                yield return new WaitForEndOfFrame();
            }

            yield return new WaitForEndOfFrame();
            // Scrolls back to the top after the last frame, once the layout includes every button.
            m_ScrollRect.verticalNormalizedPosition = 1;
        }

        void ClearButtons()
        {
            if (list.Count > 0)
            {
                // DestroyImmediate removes the objects within this call rather than at the end of
                // the frame, before any new clones are added.
                list.ForEach((b) => DestroyImmediate(b.gameObject));
                list.Clear();
            }
        }

        #endregion
    }
}
