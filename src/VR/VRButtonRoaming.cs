/*
 * Gaze button that fires the 2D walk button and switches the VR manager into the room walk view.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonRoaming : VRButtonBase
    {


        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            Manager.nui.landscape.third.buttons.walk.onClick.Invoke();
            vrManager.SwitchToRoomWalk(true);
        }



    }
}
