/*
 * Background collider around the open main menu. Looking away from it hides the menu and shows the
 * trigger again; entering, gazing and timeout do nothing.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonMainBG : VRButtonBase
    {

        public override void OnGazeEnter()
        {

        }

        public override void OnGazeExit()
        {
            vrManager.vrPlayer.vr3DUIMain.Hide();
            vrManager.vrPlayer.vr3DUIMainMenuTrigger.Show();
        }

        public override void OnGazeTimeout()
        {

        }

        public override void OnGazing()
        {

        }
    }
}
