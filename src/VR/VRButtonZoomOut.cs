/*
 * Zooms out on every gazed frame after the first; the progress ring is held full, so no timed
 * countdown is shown.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonZoomOut : VRButtonBase
    {
        public override void OnGazing()
        {
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(true, 1f);
            vrManager.vrPlayer.vrControl.ZoomInOrOut(false);
        }
    }
}
