using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Switching on shows the surrounding supports in both the landscape UI and VR, with their
    /// VR labels; switching off hides them.
    /// </summary>
    public class VRToggleSupports : VRToggleSection
    {
        protected override Toggle landscapeToggle { get { return Manager.nui.landscape.first.buttons.supports; } }
        protected override Transform labels { get { return vrManager.vr3DLabelRoot.transSupports; } }
    }
}
