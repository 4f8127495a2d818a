/*
 * Holds the overlook and position-toggle buttons for the room walk VR panel.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
	public class VR3DUI_RoomWalk : MonoBehaviour
	{
		public VRButtonOverlook overlook;
		public VRButtonTogglePosition togglePosition;
	}
}
