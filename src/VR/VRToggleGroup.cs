using System.Collections.Generic;
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Keeps at most one of its toggles on. Toggles add themselves in their Awake.
    /// </summary>
    public class VRToggleGroup : MonoBehaviour
    {
        public List<VRToggleBase> listVRToggles = new List<VRToggleBase>();

        /// <summary>
        /// Whether gazing at the toggle that is on may switch it off.
        /// </summary>
        public bool allowSwitchOff;

        /// <summary>
        /// Called by a toggle turning on: every other toggle of the group is switched off.
        /// </summary>
        public void UpdateVRToggleGroup(VRToggleBase toggle)
        {
            foreach (VRToggleBase t in listVRToggles.ToArray())
            {
                if (t != null && t != toggle && t.Value)
                {
                    t.Value = false;
                }
            }
        }

        /// <summary>
        /// 恢复默认: 所有开关关闭
        /// </summary>
        public void SetDefalut()
        {
            foreach (VRToggleBase t in listVRToggles.ToArray())
            {
                if (t != null)
                {
                    t.Value = false;
                }
            }
        }
    }
}
