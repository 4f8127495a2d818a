/*
 * Room list button: each clone made by Clone carries one RoomData. When its toggle changes, it
 * records the chosen unit and room on Manager, switches the active room's camera layer, shows or
 * hides building shells and tweens the room object to the stored pose. The static Active repeats
 * the same steps from a flat room index rather than from a button, and also refreshes the remote
 * title bar.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace VELNELIA.VALDEZO.UI
{
    public class NUIRoomButton : NUIBase
    {
        [SerializeField] private Toggle m_Toggle = default;
        [SerializeField] private Text m_Text = default;
        [SerializeField] private RectTransform m_RectTransform = default;

        /// <summary>
        /// Set by Clone; -1 is the same value the static Active reads as no selection.
        /// </summary>
        public int index = -1;
        /// <summary>
        /// NonSerialized, so it is not saved with the template; it is filled only by Clone.
        /// </summary>
        [NonSerialized] public RoomData data;

        public bool isOn
        {
            get { return m_Toggle.isOn; }
            set { m_Toggle.isOn = value; }
        }

        public Toggle.ToggleEvent onValueChanged
        {
            get { return m_Toggle.onValueChanged; }
        }

        void Awake()
        {
            m_Toggle.onValueChanged.AddListener(ToggleValueChanged);
        }

        /// <summary>
        /// Runs on every toggle change, on and off. Turning off restores Walk_In and shows this
        /// room's building shell again, but leaves activeUnitName and activeRoomNumber as they
        /// were.
        /// </summary>
        void ToggleValueChanged(bool state)
        {
            Room room = Manager.activeRoom;
            room.controls.StopMoveTo();

            if (state)
            {
                Manager.activeUnitName = data.unitName;
                Manager.activeRoomNumber = data.number;

                room.SetCameraLayer(Room.CameraLayer.Walk_InOut);
            }
            else
            {
                room.SetCameraLayer(Room.CameraLayer.Walk_In);
            }

            // All shells are shown first and this building's shell is hidden after, so only one
            // stays hidden; reversing the order would show it again.
            if (state)
            {
                Manager.main.outMesh.build.ToList().ForEach(
                    kvp => kvp.value.gameObject.SetActive(true));
            }
            Manager.main.outMesh.build[data.buildName].gameObject.SetActive(!state);

            Manager.nui.landscape.fourth.func.ShowPos(state);

            UITweenPosition.Begin(room.gameObject, 0.5f, data.position);
            UITweenEulerAngles.Begin(room.gameObject, 0.5f, data.eulerAngle);
        }

        public static void Active(int index)
        {
            bool state = (index != -1);
            Room room = Manager.activeRoom;
            room.controls.StopMoveTo();

            if (state)
            {
                room.SetCameraLayer(Room.CameraLayer.Walk_InOut);
            }
            else
            {
                room.SetCameraLayer(Room.CameraLayer.Walk_In);
            }

            if (state)
            {
                // Rooms of all units are flattened in unit order, so with units of 3 and 4 rooms,
                // index 4 is the second room of the second unit; an index past the total throws.
                var data = Manager.activeBuildDataOfRoomType
                    .units.SelectMany(u => u.rooms).ToList()[index];

                Manager.activeUnitName = data.unitName;
                Manager.activeRoomNumber = data.number;

                UITweenPosition.Begin(room.gameObject, 0.5f, data.position);
                UITweenEulerAngles.Begin(room.gameObject, 0.5f, data.eulerAngle);

                Manager.main.outMesh.build.ToList().ForEach(
                    kvp => kvp.value.gameObject.SetActive(true));
            }
            // Uses Manager.activeBuildName rather than a room's buildName, so index -1 still shows
            // the active building's shell again.
            Manager.main.outMesh.build[Manager.activeBuildName].gameObject.SetActive(!state);

            Manager.nui.landscape.fourth.func.ShowPos(state);

            // The title bar changes only in remote start mode and only for users other than
            // PropertyConsultant.
            if (Manager.startMode == StartMode.Remote)
            {
                if (Manager.userType != UserType.PropertyConsultant)
                {
                    if (state)
                    {
                        Manager.nui.remote.topbar.SetTitleOfChoose();
                    }
                    else
                    {
                        Manager.nui.remote.topbar.SetTitleOfRoomType();
                    }
                }
            }
        }

        public NUIRoomButton Clone(RoomData roomData, int index)
        {
            // The label is unitName-number, e.g. unit 2 room 301 gives 2-301; a unitName of "0"
            // keeps the bare number.
            string number = roomData.number;
            if (roomData.unitName != "0")
                number = roomData.unitName + '-' + roomData.number;

            NUIRoomButton clone = Instantiate(this);
            clone.index = index;
            clone.m_Text.text = number;
            clone.data = roomData;
            clone.gameObject.SetActive(true);
            // The clone is placed beside the template, then localScale is reset because SetParent
            // keeps world scale by default.
            clone.m_RectTransform.SetParent(m_RectTransform.parent);
            clone.m_RectTransform.localScale = Vector3.one;
            clone.name = number;
            return clone;
        }
    }
}
