/*
 * Drives one toggle button per room type, cloned from a template by Clone. Each clone gathers that
 * room type's active build objects, gives them a mesh collider and a double-click handler that
 * opens the detail view, and shows or hides them with the toggle. Turning the toggle on plays the
 * room type's view and records it in Manager.activeRoomTypeName, while turning it off clears that
 * name. Either change also updates the title and detail on the landscape second screen. Clone
 * expects its serialized references to be set, and it places each clone under the template's
 * parent.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using UnityEngine.UI;
using System.Linq;

namespace VELNELIA.VALDEZO.UI {
    public class NUIRoomTypeButton : MonoBehaviour {
        [SerializeField]private Toggle m_Toggle;
        [SerializeField]private LayoutElement m_LayoutElement;
        [SerializeField]private Text m_Text;
        [SerializeField]private GameObject m_Line;
        [SerializeField]private RectTransform m_RectTransform;
        /// <summary>
        /// Objects shown or hidden with the toggle; only Clone fills this list, so the template
        /// itself holds none.
        /// </summary>
        List<GameObject> m_TypeBoxs = new List<GameObject>();

        public RoomTypeData data;
        /// <summary>
        /// Stays -1 unless the button was made by Clone.
        /// </summary>
        public int index = -1;
        public bool isLast;

        public bool isOn {
            get {
                return m_Toggle.isOn;
            }
            set {
                // Assigning only on a real change keeps onValueChanged, and so ToggleValueChanged,
                // from firing when the state is already equal.
                if(m_Toggle.isOn != value) {
                    m_Toggle.isOn = value;
                }
            }
        }

        public Toggle.ToggleEvent onValueChanged {
            get {
                return m_Toggle.onValueChanged;
            }
        }

        private void Awake() {
            // Registered in Awake, so each instance made by Instantiate gets its own listener.
            m_Toggle.onValueChanged.AddListener(ToggleValueChanged);
        }

        void ToggleValueChanged(bool state) {
            ShowBox(state);
            if(state) {
                // Play runs only when the active type actually changes, so re-selecting the
                // already active type does not replay its view.
                if(data.name != Manager.activeRoomTypeName) {
                    Manager.main.roomGroup[data.name].typeView.Play();
                    Manager.activeRoomTypeName = data.name;
                }
            } else {
                Manager.activeRoomTypeName = string.Empty;
            }

            var second = Manager.nui.landscape.second;
            second.topbar.ShowTitle(state);
            second.func.ShowDetail(state);
        }

        public void ShowBox(bool state) {
            m_TypeBoxs.ForEach(b => {
                b.SetActive(state);
            });
        }

        public NUIRoomTypeButton Clone(RoomTypeData roomTypeData, bool showLine, int index) {
            var clone = Instantiate(this);
            clone.index = index;
            // isLast reuses the showLine flag that also shows the separator line.
            clone.isLast = showLine;
            clone.m_Text.text = roomTypeData.name;
            // Width follows the label: a preferred width of 60 gives a minWidth of 160, leaving
            // 100 units of padding.
            clone.m_LayoutElement.minWidth = clone.m_Text.preferredWidth + 100.0f;
            clone.data = roomTypeData;
            clone.m_Line.SetActive(showLine);
            clone.gameObject.SetActive(true);
            clone.m_RectTransform.SetParent(m_RectTransform.parent);
            // Reparenting keeps world scale and may change localScale, so it is reset to one.
            clone.m_RectTransform.localScale = Vector3.one;
            clone.gameObject.name = roomTypeData.name;
            Manager.main.roomGroup[roomTypeData.name].typeBox.ToList().ForEach(kvp=> {
                try {
                    if(kvp.value != null) {
                        // Only entries whose build data is active become clickable and toggled; an
                        // exception on any entry skips just that entry.
                        BuildData bdata = Data.GetBuildData(kvp.key);
                        if(bdata.active) {
                            // The checks keep a second clone for the same room type from adding a
                            // duplicate collider or click handler.
                            if(kvp.value.GetComponent<MeshCollider>() == null) {
                                kvp.value.AddComponent<MeshCollider>();
                            }

                            if(kvp.value.GetComponent<UIEventListener>() == null) {
                                kvp.value.AddComponent<UIEventListener>().onPointerClick += (GameObject go,PointerEventData ed) => {
                                    // Only a double click opens the detail; a single click does
                                    // nothing here.
                                    if(ed.clickCount == 2) {
                                        Manager.nui.landscape.second.func.detail.onClick.Invoke();
                                    }
                                };
                            }

                            clone.m_TypeBoxs.Add(kvp.value);
                        }
                    }
                } catch { }
            });

            return clone;
        }
    }
}
