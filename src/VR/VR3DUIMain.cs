using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
    /// <summary>
    /// Main VR menu holding one panel per menu level. Show turns it to face the head's yaw, so it
    /// opens in front of the user and stays there while the gaze moves over it.
    /// </summary>
    public class VR3DUIMain : MonoBehaviour
    {
        public VRManager vrManager;
        public CanvasGroup canvasGroup;

        public VR3DUI_MainTotal vr3DUI_MainTotal;
        public VR3DUI_MainRoomType vr3DUI_MainRoomType;
        public VR3DUI_RoomOverlook vr3DUI_RoomOverlook;
        public VR3DUI_RoomWalk vr3DUI_RoomWalk;

        [HideInInspector] public bool isShowing = false;

        public void Show()
        {
            isShowing = true;
            // 只转到头部的水平朝向, 保留各层级设置的俯仰
            Vector3 rot = transform.localEulerAngles;
            rot.y = vrManager.vrPlayer.vrHeadUI.transform.localEulerAngles.y;
            transform.localEulerAngles = rot;
            canvasGroup.alpha = 1.0f;
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            isShowing = false;

            gameObject.SetActive(false);

            // 隐藏后菜单按钮无法再收到凝视, 重置准星
            vrManager.vrPlayer.vrHeadUI.vrCrosshairs.SetDefault();
        }
    }
}
