/*
 * Gaze button that opens the detail view of the selected room type. Its timeout clicks the 2D
 * detail button and waits for the 2D layer's onLoadComplete event. That event reaches this object
 * only after RegistCallback has subscribed it. The flags isLoadDone and ifLoadRight carry the
 * result back to CoroutineDetail.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonDetail : VRButtonBase
    {
        bool isLoadDone = false;
        bool ifLoadRight = false;

        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            UCoroutine.Start(CoroutineDetail());
        }

        IEnumerator CoroutineDetail()
        {
            isLoadDone = false;
            ifLoadRight = false;
            yield return UCoroutine.Start( vrManager.vrPlayer.vrHeadUI.vrLoading.CoroutineShow());
            yield return UCoroutine.Start(CoroutineLoadEvent());
            // Not yielded, so the overlay starts hiding while the menus below are rearranged.
            UCoroutine.Start(vrManager.vrPlayer.vrHeadUI.vrLoading.CoroutineHide());

            // The view switches only when the load reported success; either way the room-type
            // panel is hidden and the trigger reset.
            if (ifLoadRight)
            {
                vrManager.vrPlayer.vr3DUIMain.Hide();
                vrManager.SwitchToRoomOverlook(false);
            }

            vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.gameObject.SetActive(false);
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.gameObject.SetActive(false);
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.SetDefault();
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.Show();
        }

        public void RegistCallback()
        {
            Manager.nui.landscape.second.func.onLoadComplete += OnLoadCompleteEvent;
        }

        void OnLoadCompleteEvent(bool loadRight)
        {
            ifLoadRight = loadRight;
            isLoadDone = true;
        }

        IEnumerator CoroutineLoadEvent()
        {
            Manager.nui.landscape.second.func.detail.onClick.Invoke();

            // Only OnLoadCompleteEvent sets isLoadDone, so this loop ends only once RegistCallback
            // has subscribed it and the event has fired.
            while (!isLoadDone)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(1);
        }
    }
}
