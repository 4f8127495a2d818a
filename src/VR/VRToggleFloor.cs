using UnityEngine;
using VELNELIA.VALDEZO.VR;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Floor toggle with only the base visual and group behaviour.
    /// </summary>
    public class VRToggleFloor : VRToggleBase
    {
        public override void OnToggleTrue()
        {
            base.OnToggleTrue();

        }

        public override void OnToggleFalse()
        {
            base.OnToggleFalse();

        }
    }
}
