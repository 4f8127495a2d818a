/*
 * Holds inspector references to the main-total toggle group and its introduction, support, road
 * and building-number toggles.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    public class VR3DUI_MainTotal : MonoBehaviour
    {
        public VRToggleGroup toggleGroupMainTotal;

        public VRToggleIntroductions toggleIntroduction;

        public VRToggleSupports toggleSupports;

        public VRToggleRoads toggleRoads;

        public VRToggleBuildNumbers toggleBuildingNumber;
    }
}
