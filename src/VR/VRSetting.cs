/*
 * Inspector-set colors for cameras and UI states, plus a wall-collider layer mask, held as data
 * for other VR components; it has no behavior.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    public class VRSetting : MonoBehaviour
    {
        public VRManager vrManager;

        public Color cameraMainBackgroundColor;

        public Color cameraRoomBackgroundColor;

        public Color uiNormalColor;

        public Color uiHoverColor;

        public Color uiActiveColor;

        public LayerMask layerMaskForWallCollider;
    }
}
