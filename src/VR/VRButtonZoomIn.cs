/*
 * Zooms in on every gazed frame after the first, showing a full progress ring instead of a timed
 * one.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonZoomIn : VRButtonBase
    {
        public override void OnGazing()
        {
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.UpdateProcessGaze(true, 1f);
            vrManager.vrPlayer.vrControl.ZoomInOrOut(true);
        }
    }
}
