/*
 * Runs the fourth layer's function panel and its position button, which enters the fifth layer
 * focused on the active room. PositionEvent makes the room's box clickable, shows the fifth layer
 * and moves the room's camera using the room type's view values. It then shows the building and
 * box, clears the fourth-layer selection and hides the VR panel. ShowPos fades the position button
 * with an alpha tween in Remote start mode and uses the play tween otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Assertions;
using VELNELIA.VALDEZO;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI4thFunc : NUIBase
    {
        [SerializeField]
        private CanvasGroup m_CanvasGroup;
        [SerializeField]
        private UIPlayTween m_PlayTweenPos;

        public Button position;

        #region ===================================== MONO函数 ======================================

        void Awake()
        {
            position.onClick.AddListener(PositionEvent);
        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        // 定位按钮的事件函数
        void PositionEvent()
        {
            var room = Manager.activeRoom;

            // The collider and listener are added only when missing, so repeated clicks do not
            // stack double-click handlers on the same box.
            if (room.box.GetComponent<MeshCollider>() == null)
            {
                room.box.AddComponent<MeshCollider>();
            }

            // The listener acts only when clickCount is 2, and then presses the fifth layer's back
            // button.
            if (room.box.GetComponent<UIEventListener>() == null)
            {
                room.box.AddComponent<UIEventListener>().onPointerClick += (GameObject go, PointerEventData ed) => { if (ed.clickCount == 2) Manager.nui.landscape.fifth.back.onClick.Invoke(); };
            }

            var info = Manager.activeRoomDataOfRoomType;

            Manager.nui.landscape.fifth.Show(true);

            // The view stores the vertical angle in x, the horizontal angle in y and the distance
            // in z. The move takes 1 second, with distance held between 10 and 300.
            UControlsData data = new UControlsData();
            data.time = 1f;
            data.limitDis = new Vector2(10, 300);
            data.angleHA = info.view.y;
            data.angleVA = info.view.x;
            data.distance = info.view.z;
            data.tgtPos = room.transform.position;

            room.SetCameraLayer(Room.CameraLayer.Walk_Out);
            room.controls.dirCamera.nearClipPlane = 1f;
            room.controls.MoveTo(data);
            room.controls.speedDis *= 4;

            // activeBuildName must be a key in build, because the indexer is used without a check.
            Manager.main.outMesh.build[Manager.activeBuildName].gameObject.SetActive(true);
            room.box.SetActive(true);

            Manager.nui.landscape.fourth.buttons.unactive.isOn = true;
            Manager.nui.currentLayer = NUI.Layer.Fifth;

            Manager.nui.landscape.vr.show = false;
        }

        public void Show(bool state)
        {
            if (state)
            {
                m_CanvasGroup.alpha = 1;
                m_CanvasGroup.blocksRaycasts = true;
            }
            else
            {
               m_CanvasGroup.alpha = 0;
               m_CanvasGroup.blocksRaycasts = false;
            }
        }


        public void ShowPos(bool state)
        {
            if (Manager.startMode == StartMode.Remote)
            {
                if (state)
                {
                    position.gameObject.SetActive(true);
                    var tween = UITweenAlpha.Begin(position.gameObject, 0.3f, 1);
                    // Clears a deactivate callback left by an earlier hide, so it cannot switch
                    // the button off after this fade-in.
                    tween.onFinishedEvent = null;
                }
                else
                {
                    var tween = UITweenAlpha.Begin(position.gameObject, 0.3f, 0);
                    // Deactivates the button only once the fade to 0 has finished.
                    tween.onFinishedEvent = () => position.gameObject.SetActive(false);
                }

                // Raycast blocking follows state only in Remote mode.
                m_CanvasGroup.blocksRaycasts = state;
            }
            else
            {
                m_PlayTweenPos.Play(state);
            }
        }

        #endregion
    }
}
