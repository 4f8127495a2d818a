/*
 * Gaze button that opens the main menu: it hides the small trigger and shows the full 3D main UI.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonTriggerMenu : VRButtonBase
    {
        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.Hide();
            vrManager.vrPlayer.vr3DUIMain.Show();
        }
    }
}
