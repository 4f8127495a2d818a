using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Switching on shows the surrounding supports in both the landscape UI and VR, with their
    /// VR labels; switching off hides them.
    /// </summary>
    public class VRToggleSupports : VRToggleBase
    {
        public override void OnToggleTrue()
        {
            base.OnToggleTrue();
            Manager.nui.landscape.first.buttons.supports.isOn = true;
            vrManager.vr3DLabelRoot.transSupports.gameObject.SetActive(true);
        }

        public override void OnToggleFalse()
        {
            base.OnToggleFalse();
            // 横屏界面的开关仍打开时才关闭: 通过"未选中"开关关闭, 以免开关组不允许全部关闭
            Toggle toggle = Manager.nui.landscape.first.buttons.supports;
            if (toggle.isOn)
            {
                Manager.nui.landscape.first.buttons.unactive.isOn = true;
                toggle.isOn = false;
            }
            vrManager.vr3DLabelRoot.transSupports.gameObject.SetActive(false);
        }
    }
}
