/*
 * Gaze button that leaves the current view for the whole-site overview: it fires the 2D UI's
 * second-level back button, switches the VR manager to the main total level, resets the crosshairs
 * and hides all four 3D label groups.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonBack : VRButtonBase
    {
        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            Manager.nui.landscape.second.topbar.back.onClick.Invoke();
            vrManager.SwitchToMainTotal();

            
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.SetDefault();

            vrManager.vr3DLabelRoot.transBuildingNumbers.gameObject.SetActive(false);
            vrManager.vr3DLabelRoot.transIntroductions.gameObject.SetActive(false);
            vrManager.vr3DLabelRoot.transRoads.gameObject.SetActive(false);
            vrManager.vr3DLabelRoot.transSupports.gameObject.SetActive(false);

        }
    }
}
