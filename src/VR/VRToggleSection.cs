using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// A layer-1 section toggle (intro, supports, roads): switching on turns on the landscape UI's
    /// toggle of that section and shows its VR labels; switching off hides them.
    /// </summary>
    public abstract class VRToggleSection : VRToggleBase
    {
        protected abstract Toggle landscapeToggle { get; }
        protected abstract Transform labels { get; }

        public override void OnToggleTrue()
        {
            base.OnToggleTrue();
            landscapeToggle.isOn = true;
            labels.gameObject.SetActive(true);
        }

        public override void OnToggleFalse()
        {
            base.OnToggleFalse();
            // 横屏界面的开关仍打开时才关闭: 通过"未选中"开关关闭, 以免开关组不允许全部关闭
            Toggle toggle = landscapeToggle;
            if (toggle.isOn)
            {
                Manager.nui.landscape.first.buttons.unactive.isOn = true;
                toggle.isOn = false;
            }
            labels.gameObject.SetActive(false);
        }
    }
}
