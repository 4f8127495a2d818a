/*
 * Builds one room-type button for each entry of Data.roomTypeDatas when Manager raises
 * endLoadEvent, and selects a button by name when Manager raises roomTypeEvent. The creation
 * coroutine clones the hidden template button and passes each clone to onCreateButton before
 * adding it to list. It then waits a frame and resets the horizontal scroll to the left, and calls
 * onCreateDone after the last button. The unactive toggle stands for having no room type chosen.
 * Show switches raycast blocking and plays the show/hide tween.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Assertions;
using VELNELIA.VALDEZO;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI2ndButtons : NUIBase
    {
        /// <summary>
        /// Receives each clone right after it is made and before it goes into list, so subscribers
        /// can wire it up first.
        /// </summary>
        public delegate void CreateButtonCallback(NUIRoomTypeButton button);

        [SerializeField]
        private NUIRoomTypeButton m_RoomTypeButton;
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private UIPlayTween m_PlayTween;
        [SerializeField]
        private ScrollRect m_ScrollRect;

        /** 所有房屋户型 */
        public List<NUIRoomTypeButton> list = new List<NUIRoomTypeButton>();
        /** 默认不选中时的toggle */
        public Toggle unactive;

        public CreateButtonCallback onCreateButton;
        public Callback onCreateDone;

        #region ===================================== MONO函数 ======================================

        void Awake()
        {
            // 绑定创建户型的回调函数()
            Manager.endLoadEvent += CreateButtons;

            // 绑定未找到户型的回调事情(主要执行方向的函数)
            Manager.roomTypeEvent += (string roomName) =>
            {
                // A null or empty name selects nothing. First throws when no button's data.name
                // matches, and the catch turns that into an error log.
                if (!string.IsNullOrEmpty(roomName))
                {
                    try
                    {
                        list.First((b) => b.data.name == roomName).isOn = true;
                    }
                    catch
                    {
                        UDebug.LogError("没有找到对应的户型名");
                    }
                }
            };
        }

        void Start()
        {
            // The template itself stays hidden, and only its clones appear in the list.
            m_RoomTypeButton.gameObject.SetActive(false);
            // 给未选中添加逻辑
            unactive.onValueChanged.AddListener((bool state) =>
            {
                // Turning unactive on is how "no room type" is chosen. Turning it off does nothing
                // here.
                if (state) Manager.activeRoomTypeName = string.Empty;
            });

        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        /// <summary>
        /// 开关显示对象
        /// </summary>
        /// <param name="state"></param>
        public void Show(bool state)
        {
            // Raycast blocking follows state, so the panel takes no clicks while it is hidden.
            m_CanvasGroup.blocksRaycasts = state;
            m_PlayTween.Play(state);
        }

        #endregion

        #region ===================================== PRIVATE函数 ======================================

        IEnumerator CreateButtons()
        {
            m_ScrollRect.horizontalNormalizedPosition = 0;

            for (int i = 0, count = Data.roomTypeDatas.Count; i < count; i++)
            {
                // The second argument is true for every entry but the last. With 3 entries it is
                // true, true, false, and i is passed as the index.
                NUIRoomTypeButton button = m_RoomTypeButton.Clone(Data.roomTypeDatas[i], i != count - 1, i);
                if (onCreateButton != null) onCreateButton(button);
                list.Add(button);
                // The scroll is reset after each frame wait, once the new button is laid out, so
                // the view stays at the left end as content grows.
                yield return new WaitForEndOfFrame();
                m_ScrollRect.horizontalNormalizedPosition = 0;
            }

            yield return new WaitForEndOfFrame();
            m_ScrollRect.horizontalNormalizedPosition = 0;

            // Fires only after the final wait and reset, when every clone is already in list.
            if (onCreateDone != null) onCreateDone();
        }

        #endregion
    }
}
