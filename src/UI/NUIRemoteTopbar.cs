/*
 * Keeps the remote topbar title in step with the room type, floor and room chosen on the landscape
 * screens. Init subscribes to those screens: selecting a room type slides the bar in with its
 * title, and deselecting slides it out. Any floor toggle change retitles with that floor, and the
 * third and fourth screens' back buttons restore the room type title. Each title method swallows
 * any exception and leaves the previous title; otherwise it sizes the title image to the text plus
 * 100.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUIRemoteTopbar : MonoBehaviour
    {
        [SerializeField]
        private RectTransform m_TitleImage;
        [SerializeField]
        private Text m_TitleText;
        [SerializeField]
        private UIPlayTween m_PlayTween;

        public void Init()
        {
            Manager.nui.landscape.second.topbar.back.onClick.AddListener(() =>
            {
                m_PlayTween.Play(false);
            });
            // Only room type buttons created after Init are hooked.
            Manager.nui.landscape.second.buttons.onCreateButton += delegate (NUIRoomTypeButton button)
            {
                button.onValueChanged.AddListener(delegate (bool state)
                {
                    if (state)
                    {
                        m_PlayTween.Play(true);
                        SetTitleOfRoomType();
                    }
                    else
                    {
                        m_PlayTween.Play(false);
                    }
                });
            };
            // Fires on both on and off changes, so a floor toggled off also retitles with that
            // floor.
            Manager.nui.landscape.third.floors.list.ForEach(floor => floor.onValueChanged.AddListener(state =>
            {
                SetTitleOfRoomFloor(floor.floor);
            }));
            Manager.nui.landscape.third.topbar.back.onClick.AddListener(() =>
            {
                SetTitleOfRoomType();
            });
            Manager.nui.landscape.fourth.topbar.back.onClick.AddListener(() =>
            {
                SetTitleOfRoomType();
            });
        }

        /// <summary>
        /// With no active floor, or with only one room in the active type's group, the title is the
        /// type's info string. Otherwise it joins name, active floor, format and area, with
        /// placeholder text for an empty format or area.
        /// </summary>
        public void SetTitleOfRoomType()
        {
            try
            {
                RoomTypeData data = Manager.activeRoomTypeData;

                if (Manager.activeFloor == RoomFloor.None || Manager.main.roomGroup[data.name].Count == 1)
                    m_TitleText.text = data.GetInfoString();
                else
                    m_TitleText.text = string.Format("{0}户型 {1} / {2} / {3}", data.name, Manager.activeFloor, string.IsNullOrEmpty(data.format) ? "规格待定" : data.format, string.IsNullOrEmpty(data.area) ? "面积待定" : "约" + data.area + "㎡");

                m_TitleImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_TitleText.preferredWidth + 100);
            }
            catch { return; }
        }

        /// <summary>
        /// Writes the given floor rather than Manager.activeFloor, which the floor button sets only
        /// after its download; the branch test still reads activeFloor, so while none is active the
        /// info string shows.
        /// </summary>
        public void SetTitleOfRoomFloor(RoomFloor floor)
        {
            try
            {
                RoomTypeData data = Manager.activeRoomTypeData;

                if (Manager.activeFloor == RoomFloor.None || Manager.main.roomGroup[data.name].Count == 1)
                    m_TitleText.text = data.GetInfoString();
                else
                    m_TitleText.text = string.Format("{0}户型 {1} / {2} / {3}", data.name, floor, string.IsNullOrEmpty(data.format) ? "规格待定" : data.format, string.IsNullOrEmpty(data.area) ? "面积待定" : "约" + data.area + "㎡");

                m_TitleImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_TitleText.preferredWidth + 100);
            }
            catch { return; }
        }

        public void SetTitleOfChoose()
        {
            try
            {
                RoomData r = Manager.activeRoomDataOfRoomType;
                RoomTypeData rt = Manager.activeRoomTypeData;

                // A unit name of "0" shows just the room number; any other unit is joined to it,
                // so unit "2" and number "301" give "2-301".
                m_TitleText.text = string.Format("{0}号楼 / {1} / {2}", r.buildName, r.unitName == "0" ? r.number : r.unitName + "-" + r.number, rt.GetInfoString());

                m_TitleImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_TitleText.preferredWidth + 100);
            }
            catch { return; }
        }
    }
}
