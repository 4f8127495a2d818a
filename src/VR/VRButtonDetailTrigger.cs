/*
 * Forwards its timeout to the room-type panel's detail button, so both gaze targets run one
 * detail-loading sequence.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.VR
{
    public class VRButtonDetailTrigger : VRButtonBase
    {

        public override void OnGazeTimeout()
        {
            base.OnGazeTimeout();
            vrManager.vrPlayer.vr3DUIMain.vr3DUI_MainRoomType.vrButtonDetail.OnGazeTimeout();
        }
    }
}
