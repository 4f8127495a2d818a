/*
 * Binds the VR floor toggles to the floor buttons of the main UI and keeps them in step with the
 * active room type. Init runs once and pairs toggles with buttons by index. UpdateList then shows
 * only the floors in the active group, ticks the active floor and resizes the panel and its
 * collider to fit the floor count.
 */
using System.Collections.Generic;
using VELNELIA.VALDEZO.UI;
using UnityEngine;

namespace VELNELIA.VALDEZO.VR
{
	public class VR3DUI_RoomOverlook : MonoBehaviour
	{
		public BoxCollider boxCollider;
		public RectTransform rectTrans;
		public VRButtonSize size;
		public VRButtonRoaming roaming;
		public VRButtonBackToMainRoomType back;
		public List<VRToggleRoomFloor> listToggleRoomFloor = new List<VRToggleRoomFloor>();

		public void Init()
		{
			List<NUIRoomFloorButton> list = Manager.nui.landscape.third.floors.list;
			// Pairs by index, so listToggleRoomFloor needs at least as many entries as the button
			// list.
			for (int i = 0; i < list.Count; i++)
			{
				listToggleRoomFloor[i].button = list[i];
				listToggleRoomFloor[i].RegistCallback();
			}
		}

		public void UpdateList()
		{
			try
			{
				RoomGroup roomGroup = Manager.main.roomGroup[Manager.activeRoomTypeName];
				// A group with one floor or none hides every toggle.
				bool show = roomGroup.keys.Length > 1;
				listToggleRoomFloor.ForEach(delegate(VRToggleRoomFloor l)
				{
					l.gameObject.SetActive(show && roomGroup.ContainsKey(l.floor));
				});
				if (show)
				{
					foreach (VRToggleRoomFloor toggleRoomFloor in listToggleRoomFloor)
					{
						if (toggleRoomFloor.floor == Manager.activeFloor)
						{
							toggleRoomFloor.Value = true;
						}
						else
						{
							toggleRoomFloor.Value = false;
						}
					}
				}
				ResizeUILayout(roomGroup.keys.Length);
			}
			catch (System.Exception ex)
			{
				Debug.LogError("获取户型的分层列表出错！ " + ex.Message);
			}
		}

		private void ResizeUILayout(int floorCount)
		{
			// Floor counts fall into bands: 1 or fewer gives -270 and a collider 470 high, 2 to 7
			// gives -500 and 670, and 8 or more gives -650 and 820.
			if (floorCount <= 1)
			{
				rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -270f);
				boxCollider.size = new Vector3(1520f, 470f);
			}
			else if (floorCount <= 7)
			{
				rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -500f);
				boxCollider.size = new Vector3(1520f, 670f);
			}
			else
			{
				rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -650f);
				boxCollider.size = new Vector3(1520f, 820f);
			}
		}
	}
}
