using UnityEngine;
using UnityEngine.UI;
using VELNELIA.VALDEZO.UI;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Room-type toggle of the VR room-type menu, cloned once per landscape room-type button.
    /// Choosing it by gaze selects that button and moves the VR view to the room type.
    /// </summary>
    public class VRToggleRoomType : VRToggleBase
    {
        public Text text;

        public NUIRoomTypeButton button;

        public override void OnToggleTrue()
        {
            base.OnToggleTrue();
            // SwitchToMainRoomType turns on the toggle of the active type itself; for that type
            // only the look changes, so it is not switched to a second time.
            if (button.data.name != Manager.activeRoomTypeName)
            {
                button.isOn = true;
                vrManager.SwitchToMainRoomType();
            }
        }
    }
}
