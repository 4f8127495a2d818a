/*
 * Builds a VR list of room-type toggles that mirrors the room-type buttons created in the
 * landscape UI. After RegistCallback subscribes, each onCreateButton event clones the prefab as a
 * sibling under the same parent. The clone is labelled with the button's data name, linked to that
 * button and recorded in listToggleRoomType. The grid, panel and collider are then resized to fit
 * the new count.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using VELNELIA.VALDEZO.UI;

namespace VELNELIA.VALDEZO.VR
{
    public class VR3DUI_MainRoomType : MonoBehaviour
    {
        public GameObject prefab;
        public VRToggleGroup togglesGroup;
        public VRButtonDetail vrButtonDetail;
        public VRButtonBack back;
        public GridLayoutGroup gridLayoutGroup;
        public BoxCollider boxCollider;

        public List<VRToggleRoomType> listToggleRoomType = new List<VRToggleRoomType>();

        private RectTransform rectTrans;

        void Awake()
        {
            rectTrans = GetComponent<RectTransform>();
        }

        public void RegistCallback()
        {
            // Fetched here too, so ResizeUILayout has it even when this runs before Awake, which
            // Unity does not call on inactive objects. Each call adds another handler to the
            // event.
            rectTrans = GetComponent<RectTransform>();
            Manager.nui.landscape.second.buttons.onCreateButton += OnCreateButtonEvent;
        }

        private void OnCreateButtonEvent(VELNELIA.VALDEZO.UI.NUIRoomTypeButton btn)
        {
            // The prefab serves only as a template. The clone goes under the prefab's parent, and
            // its local rotation, scale and position are reset after parenting.
            GameObject temp = Instantiate(prefab, Vector3.zero, Quaternion.identity);
            RectTransform tempRect = temp.GetComponent<RectTransform>();
            tempRect.SetParent(prefab.transform.parent);
            tempRect.localRotation = Quaternion.identity;
            tempRect.localScale = Vector3.one;
            tempRect.localPosition = Vector3.zero;
            temp.name = btn.data.name;
            temp.SetActive(true);

            VRToggleRoomType tempVRTRT = temp.GetComponent<VRToggleRoomType>();
            tempVRTRT.text.text = btn.data.name;
            tempVRTRT.button = btn;
            // The list count drives the layout band chosen in ResizeUILayout.
            listToggleRoomType.Add(tempVRTRT);
            ResizeUILayout();
        }


        /// <summary>
        /// Sizes in bands of eight entries, where the band is count/8 rounded up. constraintCount
        /// equals the band, the bottom offset drops 150 per band from -400, and the collider height
        /// grows 150 per band from 550. For 20 entries: band 3, constraintCount 3, offset -700,
        /// collider 1670 by 850. An empty list falls in the first band, and anything above 48 stays
        /// at band 7.
        /// </summary>
        void ResizeUILayout()
        {
            if (listToggleRoomType.Count <= 8)
            {
                gridLayoutGroup.constraintCount = 1;
                rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -400);
                boxCollider.size = new Vector3(1670, 550);
            }
            else if (listToggleRoomType.Count > 8 && listToggleRoomType.Count <= 16)
            {
                gridLayoutGroup.constraintCount = 2;
                rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -550);
                boxCollider.size = new Vector3(1670, 700);
            }
            else if (listToggleRoomType.Count > 16 && listToggleRoomType.Count <= 24)
            {
                gridLayoutGroup.constraintCount = 3;
                rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -700);
                boxCollider.size = new Vector3(1670, 850);
            }
            else if (listToggleRoomType.Count > 24 && listToggleRoomType.Count <= 32)
            {
                gridLayoutGroup.constraintCount = 4;
                rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -850);
                boxCollider.size = new Vector3(1670, 1000);
            }
            else if (listToggleRoomType.Count > 32 && listToggleRoomType.Count <= 40)
            {
                gridLayoutGroup.constraintCount = 5;
                rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -1000);
                boxCollider.size = new Vector3(1670, 1150); 
            }
            else if (listToggleRoomType.Count > 40 && listToggleRoomType.Count <= 48)
            {
                gridLayoutGroup.constraintCount = 6;
                rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -1150);
                boxCollider.size = new Vector3(1670, 1300);
            }
            else
            {
                gridLayoutGroup.constraintCount = 7;
                rectTrans.offsetMin = new Vector2(rectTrans.offsetMin.x, -1300);
                boxCollider.size = new Vector3(1670, 1450);
            }
        }
    }
}
