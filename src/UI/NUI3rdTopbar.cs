/*
 * Drives the third layer's top bar, made up of the active room type's title and a back button that
 * returns to the second layer. A click runs BackEvent through Loading.Load. BackEvent clears the
 * third-layer selection, shows every building again and restores the room-type button's dropdown
 * box. If a floor is set, it unloads that floor's room. It then swaps panels, labels and controls
 * back and resets activeFloor, undoing what NUI2ndFunc set up on entry.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using UnityEngine.Assertions;
using VELNELIA.VALDEZO;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI3rdTopbar : NUIBase
    {
        [SerializeField]
        private RectTransform m_TitleImage;
        [SerializeField]
        private Text m_TitleText;

        public Button back;
        
        #region ===================================== MONO函数 ======================================

        void Awake()
        {
            back.onClick.AddListener(() => Loading.Load(BackEvent));
        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        public void Show(bool state)
        {
            // The title is refreshed on both show and hide.
            SetTitle();

            back.gameObject.SetActive(state);
            m_TitleText.gameObject.SetActive(state);
            m_TitleImage.gameObject.SetActive(state);
        }

        #endregion

        #region ===================================== PRIVATE函数 ======================================

        IEnumerator BackEvent()
        {
            //前往选显卡
            Manager.nui.landscape.third.buttons.unactive.isOn = true;
            //回收建筑
            Manager.main.outMesh.build.ToList().ForEach((b) => b.value.gameObject.SetActive(true));
            //显示下拉按钮
            Manager.nui.landscape.second.buttons.list.First((b) => b.data.name == Manager.activeRoomTypeName).ShowBox(true);

            // 户型对应的楼层不为空
            if (Manager.activeFloor != RoomFloor.None)
            {
                // Reached only when a floor is set. It looks up the room of the active room type
                // at that floor, which may be null.
                var roomGroup = Manager.main.roomGroup[Manager.activeRoomTypeName];
                var roomLast = roomGroup[Manager.activeFloor];

                // 保证当前楼层先隐藏
                if (roomLast != null) roomLast.gameObject.SetActive(false);
                // 当前户型户型楼层不为null
                if (roomLast != null) yield return UCoroutine.Start(roomLast.Unload());
            }

            // The panels swap only after the unload above has finished, because the yield waits
            // for it.
            Manager.nui.landscape.third.Show(false);
            Manager.nui.landscape.second.Show(true);
            Manager.main.controls.gameObject.SetActive(true);
            Manager.nui.autoFit.labelManager.mainLabelScreen.gameObject.SetActive(true);
            Manager.nui.autoFit.labelManager.mainLabelWord.gameObject.SetActive(true);
            Manager.nui.autoFit.labelManager.roomLabelScreen.gameObject.SetActive(false);
            Manager.nui.autoFit.labelManager.roomLabelWord.gameObject.SetActive(false);
            // Resetting to None makes a later BackEvent skip the unload block.
            Manager.activeFloor = RoomFloor.None;
            Manager.nui.landscape.third.buttons.StopCheckPlanAndShare();
            Manager.nui.currentLayer = NUI.Layer.Second;
        }

        void SetTitle()
        {
            // Any exception, such as having no active room type data, is swallowed and leaves the
            // previous title and width in place.
            try
            {
                var info = Manager.activeRoomTypeData;

                m_TitleText.text = info.GetInfoString();
                m_TitleImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_TitleText.preferredWidth + 100);
            }
            catch { }
        }

        #endregion
    }
}
