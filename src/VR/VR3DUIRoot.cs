/*
 * Holds inspector references to the show and hide parent transforms and the room-space and
 * information bars.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    public class VR3DUIRoot : MonoBehaviour 
    {
        public Transform trans_Parent_Show;
        public Transform trans_Parent_Hide;
        public VR3DUIRoomSpaceBar vr3DUIRoomSpaceBar;
        public VR3DUIInformationBar vr3DUIInformationBar;
    }
}
