/*
 * Top bar of the fourth layer. It shows or hides the back button and title. The back button
 * returns to the third layer, switches the room camera to the overlook view and resets the fourth
 * layer's toggles.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI4thTopbar : NUIBase
    {
        [SerializeField]
        private RectTransform m_TitleImage;
        [SerializeField]
        private Text m_TitleText;

        public Button back;

        private void Awake()
        {
            back.onClick.AddListener(BackEvent);
        }


        public void Show(bool state)
        {
            SetTitle();
            back.gameObject.SetActive(state);
            m_TitleText.gameObject.SetActive(state);
            m_TitleImage.gameObject.SetActive(state);
        }

        private void BackEvent()
        {
            Manager.nui.landscape.fourth.Show(false);
            Manager.nui.landscape.third.Show(true);
            Manager.activeRoom.overLookView.Play();

            //重置按钮组
            Manager.nui.landscape.fourth.buttons.unactive.isOn = true;
            // As with the line above, setting isOn to true runs the toggle's value-changed
            // listeners when it was off.
            Manager.nui.landscape.fourth.buildList.unactive.isOn = true;
            Manager.nui.landscape.fourth.Show(false);

            Manager.nui.landscape.fourth.func.ShowPos(false);
            Manager.activeRoom.SetCameraLayer(Room.CameraLayer.OverLook);
            Manager.nui.currentLayer = NUI.Layer.Third;
        }

        public void SetTitle()
        {
            try
            {
                RoomTypeData typeData = Manager.activeRoomTypeData;
                m_TitleText.text = typeData.GetInfoString();
                // Stretches the title image to the text's width plus 100 units of padding; any
                // exception, such as missing room type data, leaves the old title in place.
                m_TitleImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_TitleText.preferredWidth + 100);
            }
            catch
            {

            }
        }
    }
}
