/*
 * Runs the second layer's function panel and its detail button, which moves the UI from the
 * room-type layer to the floor layer. A click on detail, or an openRoomTypeEvent from Manager
 * carrying a numeric floor id, runs Internal_DetailEvent through Loading.Load. That coroutine
 * loads the first floor of the active room type. On failure it reports onLoadComplete(false). On
 * success it switches panels, labels and controls to the third layer and reports true.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using VELNELIA.VALDEZO;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI2ndFunc : NUIBase
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        public Button detail;

        public BoolCallback onLoadComplete;

        #region ===================================== MONO函数 ======================================

        void Awake()
        {
            detail.onClick.AddListener(DetailEvent);
            // Detail starts hidden until ShowDetail(true) is called.
            ShowDetail(false);

            Manager.openRoomTypeEvent += (string floorID) =>
            {
                // int.Parse throws on a non-numeric id. For example, "2" becomes (RoomFloor)2, and
                // the cast accepts any int.
                RoomFloor floor = (RoomFloor)int.Parse(floorID);
                Manager.activeFloor = floor;
                // Invoking onClick runs DetailEvent exactly as a press would, even while the
                // button is hidden.
                detail.onClick.Invoke();
            };
        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        public void Show(bool state)
        {
            if (state)
            {
                m_CanvasGroup.alpha = 1;
                m_CanvasGroup.blocksRaycasts = true;
            }
            else
            {
                m_CanvasGroup.alpha = 0;
                m_CanvasGroup.blocksRaycasts = false;
            }
        }

        public void ShowDetail(bool state)
        {
            detail.gameObject.SetActive(state);
        }

        #endregion

        #region ===================================== PRIVATE函数 ======================================

        void DetailEvent()
        {
            Loading.Load(Internal_DetailEvent);
        }

        IEnumerator Internal_DetailEvent()
        {
            // The floor to open is the key of element 0 in the active room type's group. The
            // active room type must be set and have at least one entry.
            var floor = Manager.main.roomGroup[Manager.activeRoomTypeName][0].key;

            // LoadEvent's callback sets error, and the flag is read only after the yield returns,
            // when loading has finished.
            bool error = false;
            yield return UCoroutine.Start(Manager.nui.landscape.third.floors.list.First((l) => l.floor == floor).LoadEvent(() => { error = true; }));

            if (error)
            {
                if (onLoadComplete != null) onLoadComplete(false);
                yield break;
            }

            // The layer switch happens only after a successful load, so a failed load leaves the
            // second layer on screen.
            Manager.nui.landscape.second.Show(false);
            Manager.nui.landscape.third.Show(true);
            Manager.main.controls.gameObject.SetActive(false);
            Manager.nui.autoFit.labelManager.mainLabelScreen.gameObject.SetActive(false);
            Manager.nui.autoFit.labelManager.mainLabelWord.gameObject.SetActive(false);
            Manager.nui.autoFit.labelManager.roomLabelScreen.gameObject.SetActive(true);
            Manager.nui.autoFit.labelManager.roomLabelWord.gameObject.SetActive(true);

            // 第1层
            Manager.nui.landscape.third.floors.list.First((l) => l.floor == floor).isOn = true;
            // Hides the dropdown box of the matching second-layer button. NUI3rdTopbar.BackEvent
            // shows it again.
            Manager.nui.landscape.second.buttons.list.First((b) => b.data.name == Manager.activeRoomTypeName).ShowBox(false);

            if (onLoadComplete != null) onLoadComplete(true);

            // currentLayer is set last, after onLoadComplete(true) has run.
            Manager.nui.currentLayer = NUI.Layer.Third;
        }

        #endregion
    }
}
