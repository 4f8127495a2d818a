/*
 * Gaze button that fires the 2D fourth-level back button and switches the VR manager to the room
 * overlook view.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonOverlook : VRButtonBase
    {

        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();

            Manager.nui.landscape.fourth.topbar.back.onClick.Invoke();
            vrManager.SwitchToRoomOverlook(true);
        }
    }
}
