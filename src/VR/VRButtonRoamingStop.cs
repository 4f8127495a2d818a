/*
 * Gaze button that stops the player's movement. The timeout refreshes the walk and stop buttons,
 * and the exit refreshes them again after base has restored this button's images.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonRoamingStop : VRButtonBase
    {

        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            vrManager.vrPlayer.isMoving = false;
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.UpdateWalkStopButtons();
        }

        public override void OnGazeExit()
        {
            base.OnGazeExit();
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.UpdateWalkStopButtons();
        }
    }
}
