/*
 * Gaze button that returns to the room-type menu behind a loading screen. Its timeout starts
 * CoroutineBack. That coroutine hides the menu trigger and waits for the loading overlay to show.
 * It then fires the 2D third-level back button and waits one frame end, switches the manager to
 * the room-type level, and waits for the overlay to hide. Only then does it show the room-type
 * panel and the trigger again.
 */
using UnityEngine;
using System.Collections;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonBackToMainRoomType : VRButtonBase
    {

        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            UCoroutine.Start(CoroutineBack());
        }

        IEnumerator CoroutineBack()
        {
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.gameObject.SetActive(false);
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.SetDefault();

            yield return UCoroutine.Start(vrManager.vrPlayer.vrHeadUI.vrLoading.CoroutineShow());
            yield return UCoroutine.Start(BackLoadEvent());
            vrManager.vrPlayer.vr3DUIMain.Hide();
            vrManager.SwitchToMainRoomType();
            yield return UCoroutine.Start(vrManager.vrPlayer.vrHeadUI.vrLoading.CoroutineHide());

            this.vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.gameObject.SetActive(true);
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.Show();
        }

        IEnumerator BackLoadEvent()
        {
            Manager.nui.landscape.third.topbar.back.onClick.Invoke();
            yield return new WaitForEndOfFrame();
        }
    }
}
