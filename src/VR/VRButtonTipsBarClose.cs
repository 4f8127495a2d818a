/*
 * Gaze button that hides the tips bar and then calls the manager's WelcomeToVRMode.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonTipsBarClose : VRButtonBase
    {
        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            vrManager.vr2DUIRoot.vr3DUITipsBar.Hide();
            vrManager.WelcomeToVRMode();
        }
    }
}
