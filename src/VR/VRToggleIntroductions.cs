using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Switching on shows the project introduction in both the landscape UI and VR, with its VR
    /// labels; switching off hides them.
    /// </summary>
    public class VRToggleIntroductions : VRToggleSection
    {
        protected override Toggle landscapeToggle { get { return Manager.nui.landscape.first.buttons.intro; } }
        protected override Transform labels { get { return vrManager.vr3DLabelRoot.transIntroductions; } }
    }
}
