/*
 * Gaze button that sets the player moving. Like the stop button, it refreshes the walk and stop
 * buttons on timeout and again after leaving.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonRoamingWalk : VRButtonBase
    {

        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            vrManager.vrPlayer.isMoving = true;
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.UpdateWalkStopButtons();
        }

        public override void OnGazeExit()
        {
            base.OnGazeExit();
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.UpdateWalkStopButtons();
        }
    }
}
