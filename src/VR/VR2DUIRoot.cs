using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Screen-space layer of VR mode: Enter shows the welcome tips, and the back button or the
    /// device's back key return to the normal view.
    /// </summary>
    public class VR2DUIRoot : MonoBehaviour
    {
        public VRManager vrManager;
        public VR3DUITipsBar vr3DUITipsBar;
        public Button back;

        void Awake()
        {
            back.onClick.AddListener(vrManager.ChangeToNormalMode);
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                vrManager.ChangeToNormalMode();
            }
        }

        /// <summary>
        /// 进入VR模式时显示欢迎提示栏，关闭提示栏后才显示主菜单按钮
        /// </summary>
        public void Enter()
        {
            vr3DUITipsBar.Show();
        }
    }
}
