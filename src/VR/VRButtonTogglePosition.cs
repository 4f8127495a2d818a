/*
 * Gaze button whose timeout calls the VR player's TogglePosition once per gaze.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonTogglePosition : VRButtonBase
    {

        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            vrManager.vrPlayer.TogglePosition();
        }
    }
}
