/*
 * Wires the third-layer menu to the active room, which every handler looks up through Manager by
 * the active room type name and active floor. Walk hides this layer and shows the fourth, size
 * switches the room's size display, plan opens or closes a plan picture viewer, and share plays
 * the overlook view before sharing the room ID. CheckPlanAndShare runs one polling coroutine that
 * keeps plan and share disabled until the plan file name and Web3D data exist; calling it again
 * stops the previous poll first.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI3rdButtons : NUIBase
    {
        [SerializeField] UIPlayTween m_PlayTween;
        public Toggle plan;
        public Toggle size;
        public Button walk;
        public Button share;
        public Toggle unactive;
        Coroutine m_Cor;

        public void Show(bool state)
        {
            m_PlayTween.Play(state);
        }

        void Awake()
        {
            plan.onValueChanged.AddListener(PlanEvent);
            size.onValueChanged.AddListener(SizeEvent);
            walk.onClick.AddListener(WalkEvent);
            share.onClick.AddListener(ShareEvent);
        }

        void WalkEvent()
        {
            unactive.isOn = true;
            Manager.nui.landscape.third.Show(false);
            Manager.nui.landscape.fourth.Show(true);
            // The layer record is updated to match the panels just switched, so other code reading
            // currentLayer sees the fourth layer.
            Manager.nui.currentLayer = NUI.Layer.Fourth;
        }

        void SizeEvent(bool state)
        {
            RoomGroup roomGroup = Manager.main.roomGroup[Manager.activeRoomTypeData.name];
            Room room = roomGroup[Manager.activeFloor];
            room.ShowSize(state);
        }

        void ShareEvent()
        {
            RoomGroup roomGroup = Manager.main.roomGroup[Manager.activeRoomTypeData.name];
            Room room = roomGroup[Manager.activeFloor];
            unactive.isOn = true;
            room.overLookView.Play();
            Manager.ShareRoom(Manager.activeRoomTypeData.GetID(Manager.activeFloor));
        }

        void PlanEvent(bool state)
        {
            if (state)
            {
                var data = new DLTexture(Manager.activeRoomTypeData.GetID(Manager.activeFloor), DLTextureType.Plan, Manager.activeRoomTypeData.GetPlanFileName(Manager.activeFloor));
                PictureViewer pictureViewer = PictureViewer.Open(data);
                // In a remote session a general user's viewer takes no raycasts and cannot be
                // cancelled, and it gets no close callback, so only the toggle can turn plan off.
                if (Manager.startMode == StartMode.Remote && Manager.userType == UserType.GeneralUser)
                {
                    pictureViewer.canvasGroup.blocksRaycasts = false;
                    pictureViewer.canBeCancel = false;
                }
                // The close callback is added only outside remote sessions or for a consultant, so
                // closing the viewer turns the toggle off as well.
                if (Manager.startMode != StartMode.Remote || Manager.userType == UserType.PropertyConsultant)
                    pictureViewer.closeEvent += () => plan.isOn = false;
            }
            else if (Manager.startMode == StartMode.Remote && PictureViewer.current != null && Manager.userType != UserType.PropertyConsultant)
                PictureViewer.current.Close();

        }

        public override void Active(bool state)
        {
            gameObject.SetActive(state);
        }

        public void CheckPlanAndShare()
        {
            // Stopping the earlier poll first means only one poll ever writes the button states.
            UCoroutine.Stop(m_Cor);

            m_Cor = UCoroutine.Start(Internal_CheckPlanAndShare());
        }
        public void StopCheckPlanAndShare()
        {
            UCoroutine.Stop(m_Cor);
        }
        IEnumerator Internal_CheckPlanAndShare()
        {
            // In remote mode share is hidden, not just disabled, and nothing later in this routine
            // shows it again.
            if (Manager.startMode == StartMode.Remote)
                Manager.nui.landscape.third.buttons.share.gameObject.SetActive(false);
            else
                Manager.nui.landscape.third.buttons.share.interactable = false;

            Manager.nui.landscape.third.buttons.plan.interactable = false;

            // Floor and room data are read again on every one-second check, so a change of floor
            // is picked up; an empty name keeps plan disabled for as long as it stays empty.
            while (string.IsNullOrEmpty(Manager.activeRoomTypeData.GetPlanFileName(Manager.activeFloor)))
                yield return new WaitForSeconds(1f);

            Manager.nui.landscape.third.buttons.plan.interactable = true;

            // Remote sessions end here, since share stays hidden.
            if (Manager.startMode == StartMode.Remote)
                yield break;

            while (!Manager.activeRoomTypeData.HaveWeb3D(Manager.activeFloor))
                yield return new WaitForSeconds(1f);

            Manager.nui.landscape.third.buttons.share.interactable = true;
        }
    }
}
