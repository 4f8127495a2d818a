/*
 * Fifth-layer view with a title bar and a back button. Show plays both tweens and blocks input to
 * the first group. The back button flies the room camera back to its walk view. When that flight
 * ends it restores input, hides the outside building mesh and room box, and resets the camera
 * layer and near clip plane.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI5th : NUIBase
    {
        [SerializeField]
        private RectTransform m_TitleImage;
        [SerializeField]
        private UIPlayTween m_PlayTween_1_4;
        [SerializeField]
        private UIPlayTween m_PlayTween_5;
        [SerializeField]
        private CanvasGroup m_CanvasGroup_1_4;
        [SerializeField]
        private Text m_TitleText;

        public Button back;


        private void Awake()
        {
            back.onClick.AddListener(BackEvent);
            // The panel starts inactive.
            gameObject.SetActive(false);
        }

        public void Show(bool state)
        {
            m_CanvasGroup_1_4.blocksRaycasts = false;
            m_PlayTween_1_4.Play(state);
            m_PlayTween_5.Play(state);
            SetTitle();
        }

        private void BackEvent()
        {
            // Only the fifth layer goes back, once; a second press would divide the speed again.
            if (Manager.nui.currentLayer != NUI.Layer.Fifth) return;
            Show(false);

            Room room = Manager.activeRoom;

            UControlsData data = room.walkView.data.Copy();
            // Runs only when the flight ends, so input stays blocked until the camera has arrived.
            data.onFinished = () =>
            {
                room.SetCameraLayer(Room.CameraLayer.Walk_InOut);
                Manager.main.outMesh.build[Manager.activeBuildName].gameObject.SetActive(false);
                room.box.SetActive(false);
                m_CanvasGroup_1_4.blocksRaycasts = true;

                room.controls.dirCamera.nearClipPlane = 0.01f;
            };
            // Undoes the fourfold zoom speed that the position flight set.
            room.controls.speedDis = room.controls.speedDis / 4;
            room.controls.MoveTo(data);

            // Set at once, before the flight ends, so the guard at the top rejects further presses
            // during the flight.
            Manager.nui.currentLayer = NUI.Layer.Fourth; 

            Manager.nui.landscape.vr.show = true;
        }

        public void SetTitle()
        {
            try
            {
                RoomData data = Manager.activeRoomDataOfRoomType;
                RoomTypeData typeData = Manager.activeRoomTypeData;
                // With unitName "0" only the room number is shown; otherwise unit and number are
                // joined by a dash, so unit "2" and number "301" give "2-301".
                m_TitleText.text = string.Format("{0}号楼 / {1} / {2}", data.buildName, data.unitName == "0" ? data.number : data.unitName + "-" + data.number, typeData.GetInfoString());
                m_TitleImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_TitleText.preferredWidth + 100);
            }
            catch
            {

            }
        }
    }
}
