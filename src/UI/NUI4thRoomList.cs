/*
 * Builds and shows the fourth-layer room list. Show clears old buttons and, when opening, starts a
 * coroutine that clones one button for each active room of the current building's room type, while
 * a tween plays in. The canvas group accepts input only once the opening tween finishes, and stops
 * accepting it as soon as the list closes. When the unactive toggle is switched on, it clears the
 * active room, hides the position marker and puts the room camera back to walking in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using LitJson;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI4thRoomList : NUIBase
    {
        [SerializeField]
        private UIPlayTween m_PlayTween;
        [SerializeField]
        private NUIRoomButton m_ButtonPrefab;
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private ScrollRect m_ScrollRect;

        private Coroutine m_Cor;

        public Toggle unactive;
        public Callback onCreateButton;
        public List<NUIRoomButton> list = new List<NUIRoomButton>();

        private void Awake()
        {
            // Hides the template so only the cloned buttons appear.
            m_ButtonPrefab.gameObject.SetActive(false);
            //清空强制亮布局 
            unactive.onValueChanged.AddListener(state =>
            {
                if (state)
                {
                    Manager.activeRoomNumber = string.Empty;
                    Manager.nui.landscape.fourth.func.ShowPos(false);
                    Manager.activeRoom.SetCameraLayer(Room.CameraLayer.Walk_In);
                }
            });
        }


        public void Show(bool state)
        {
            // Stops an unfinished build from an earlier call, which would otherwise keep adding
            // buttons to the cleared list.
            UCoroutine.Stop(m_Cor);
            ClearButtons();
            if (state)
            {
                m_Cor = UCoroutine.Start(Internal_Init());
                m_PlayTween.onFinishedEvent = () =>
                {
                    m_CanvasGroup.blocksRaycasts = true;

                };
                m_PlayTween.Play(true);
            }
            else
            {
                m_CanvasGroup.blocksRaycasts = false;
                // Cleared so that the reverse tween's finish does not turn input back on.
                m_PlayTween.onFinishedEvent = null;
                m_PlayTween.Play(false);
            }
        }

        private IEnumerator Internal_Init()
        {
            // A value of 1 is the top of the scroll view.
            m_ScrollRect.verticalNormalizedPosition = 1;
            // Flattens every unit's rooms into one list; i below is the index in this list with
            // inactive rooms included, so button indices can skip numbers.
            var datas = (from u in Manager.activeBuildDataOfRoomType.units from b in u.rooms select b).ToList();
            for (int i = 0; i < datas.Count; i++)
            {
                RoomData data = datas[i];
                if (!data.active)
                    continue; 
                NUIRoomButton button = m_ButtonPrefab.Clone(data, i);
                list.Add(button);
                if (onCreateButton != null)
                    onCreateButton(button);
                // Adds one button per frame instead of all at once.
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForEndOfFrame();
            // Scrolls back to the top after the last button has been added.
            m_ScrollRect.verticalNormalizedPosition = 1;
        }

        private void ClearButtons()
        {
            if (list.Count <= 0)
            {
                return;
            }
            // DestroyImmediate removes the buttons before Show adds new ones in the same call.
            list.ForEach(b => { DestroyImmediate(b.gameObject); });
            list.Clear();
        }
        public delegate void Callback(NUIRoomButton button);
    }
}
