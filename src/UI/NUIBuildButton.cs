/*
 * Turns a toggle into a button for one building, and copies it into a list with Clone. Clone gives
 * each copy its index, building data and label, and places it beside the template under the same
 * parent. When a copy is switched, or when the static Active(int) is called, the chosen building's
 * name goes to Manager.activeBuildName. The room list is then shown or hidden, and its unactive
 * toggle is switched on.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI{
    public class NUIBuildButton : NUIBase
    {
        [SerializeField] private Toggle m_Toggle = null;
        [SerializeField] private Text m_Text = null; 
        [SerializeField] private RectTransform m_RectTransform = null;
        /// <summary>
        /// Set by Clone and marked NonSerialized, so the Inspector never stores it.
        /// </summary>
        [NonSerialized] public BuildData data = null;
        public bool isOn {
            get { return m_Toggle.isOn; }
            set { m_Toggle.isOn = value; }
        }
        public Toggle.ToggleEvent onValueChanged {
            get { return m_Toggle.onValueChanged; }
        }
        /// <summary>
        /// -1 means no position; Clone sets the real position in the list.
        /// </summary>
        public int index = -1;
        private void Awake() {
            m_Toggle.onValueChanged.AddListener(ToggleValueChanged);
        }
        /// <summary>
        /// Runs on both on and off. The name is only written when the toggle turns on, so turning
        /// it off keeps the previous name.
        /// </summary>
        private void ToggleValueChanged(bool state){
            if(state){
                Manager.activeBuildName = data.name;
            }
            Manager.nui.landscape.fourth.roomList.Show(state);
            Manager.nui.landscape.fourth.roomList.unactive.isOn = true;
        }
        public static void Active(int index){
            // Index -1 hides the room list and keeps the current name. Any other index picks from
            // Manager.activeRoomTypeData.buildList, so 2 gives the third entry.
            bool state = !(index == -1);
            if(state){
                BuildData data = Manager.activeRoomTypeData.buildList[index];
                Manager.activeBuildName = data.name;
            }
            Manager.nui.landscape.fourth.roomList.Show(state);
            Manager.nui.landscape.fourth.roomList.unactive.isOn = true;
        }

        public NUIBuildButton Clone(BuildData buildData, int index){
            NUIBuildButton clone = Instantiate(this);
            clone.index = index;
            clone.m_Text.text = buildData.name;
            clone.data = buildData;
            clone.gameObject.SetActive(true);
            clone.m_RectTransform.SetParent(m_RectTransform.parent);
            // Reparenting keeps the world scale by default, so the local scale is reset to one to
            // match the template.
            clone.m_RectTransform.localScale = Vector3.one;
            clone.gameObject.name = buildData.name;
            return clone;
        }
    }
}
