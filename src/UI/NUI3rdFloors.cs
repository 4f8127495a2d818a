/*
 * Shows or hides the floor selector, showing only the buttons for floors the active room group
 * has, and none when it has just one floor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI3rdFloors : NUIBase
    {
        [SerializeField] UIPlayTween m_PlayTween;
        public List<NUIRoomFloorButton> list = new List<NUIRoomFloorButton>();

        public override void Active(bool state)
        {
            gameObject.SetActive(state);
        }

        public void Show(bool state)
        {
            // If the lookup throws, the buttons keep their old state, but the tween still plays.
            try
            {
                RoomGroup roomGroup = Manager.main.roomGroup[Manager.activeRoomTypeName];
                var show = roomGroup.keys.Length > 1;
                list.ForEach(l => l.gameObject.SetActive(show && roomGroup.ContainsKey(l.floor)));
            }
            catch
            { }

            m_PlayTween.Play(state);
        }
    }
}
