/*
 * Groups the VR UI parts carried with the head and gives the ray it looks along, from its position
 * along its forward axis.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
	public class VRHeadUI : MonoBehaviour
	{
		public VRManager vrManager;
		public VR3DUIRoot vr3DUIRoot;
		public VRCrosshairs vrCrosshairs;
		public VRLoading vrLoading;

        public Ray gaze
        {
            get
            {
                var trans = transform;
                return new Ray(trans.position, trans.rotation * Vector3.forward);
            }
        }

	}
}
