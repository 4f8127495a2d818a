using UnityEngine;
using VELNELIA.VALDEZO.UI;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Floor toggle of the VR overlook menu, paired with a landscape floor button: choosing it
    /// loads that floor there, and once loaded the VR view moves to the floor's overlook.
    /// </summary>
    public class VRToggleRoomFloor : VRToggleBase
    {
        public NUIRoomFloorButton button;
        public RoomFloor floor = RoomFloor.F1;

        public void RegistCallback()
        {
            floor = button.floor;
            // Init runs on every entry to VR, so the old registration is removed first.
            button.onLoadComplete -= OnLoadComplete;
            button.onLoadComplete += OnLoadComplete;
        }

        void OnLoadComplete(bool loadRight)
        {
            // Only a floor changed while VR shows the overlook moves the VR view.
            if (loadRight && vrManager.curMenuLevel == MenuLeve.RoomOverLook)
            {
                vrManager.SwitchToRoomOverlook(true);
            }
        }

        public override void OnToggleTrue()
        {
            base.OnToggleTrue();
            // Until Init pairs it with a button the toggle only changes its look.
            if (button != null)
            {
                button.isOn = true;
            }
        }

        public override void OnToggleFalse()
        {
            base.OnToggleFalse();

        }
    }
}
