/*
 * Toggle for building numbers: switching on fires the 2D room-type button and moves the VR manager
 * to the room-type level, and switching off hides the building-number labels.
 */
using UnityEngine;
using VELNELIA.VALDEZO.VR;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.VR
{
    public class VRToggleBuildNumbers : VRToggleBase
    {

        public override void OnToggleTrue()
        {
            base.OnToggleTrue();
            Manager.nui.landscape.first.buttons.roomType.onClick.Invoke();
            vrManager.SwitchToMainRoomType();
        }

        public override void OnToggleFalse()
        {
            base.OnToggleFalse();
            vrManager.vr3DLabelRoot.transBuildingNumbers.gameObject.SetActive(false);
        }
    }
}
