/*
 * Gaze button that flips the 2D size toggle; a Unity Toggle raises its value-changed event when
 * isOn changes.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonSize : VRButtonBase
    {


        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            Toggle show_size = Manager.nui.landscape.third.buttons.size;
            show_size.isOn = !show_size.isOn;
        }

    }
}
