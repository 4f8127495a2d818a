/*
 * Collider around the menu trigger that pauses the trigger's automatic movement while gazed and
 * resumes it on exit. It skips the base image and crosshair handling.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonTriggerBG : VRButtonBase
    {
        public override void OnGazeEnter()
        {
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.isAutoMoving = false;
        }

        public override void OnGazeExit()
        {
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.isAutoMoving = true;
        }

        public override void OnGazeTimeout()
        {
            
        }

        public override void OnGazing()
        {
            
        }
    }
}
