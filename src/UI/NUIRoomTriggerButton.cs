/*
 * Animation list button: each clone made by Clone holds one UControlsSet and calls its Play when
 * the toggle turns on; turning it off plays nothing. The static Active plays a trigger of
 * Manager.activeRoom by index without going through a button.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUIRoomTriggerButton : MonoBehaviour
    {
        [SerializeField] private Toggle m_Toggle = default;
        [SerializeField] private LayoutElement m_LayoutElement = default;
        [SerializeField] private Text m_Text = default;
        [SerializeField] private RectTransform m_RectTransform = default;

        public int index = -1;
        /// <summary>
        /// Assigned only in Clone; ToggleValueChanged calls Play on it.
        /// </summary>
        private UControlsSet m_View;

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

        void ToggleValueChanged(bool state)
        {
            if (state)
            {
                m_View.Play();
            }
        }

        /// <summary>
        /// Index -1 means nothing to play; any other value indexes activeRoom.triggers directly.
        /// </summary>
        public static void Active(int index)
        {
            if (index != -1)
            {
                Manager.activeRoom.triggers[index].Play();
            }
        }

        public NUIRoomTriggerButton Clone(UControlsSet view, int index)
        {
            NUIRoomTriggerButton clone = Instantiate(this);
            clone.index = index;
            clone.m_Text.text = view.name;
            // Minimum width follows the label, e.g. text 180 wide gives 280, leaving 100 beyond
            // the text.
            clone.m_LayoutElement.minWidth = clone.m_Text.preferredWidth + 100;
            clone.m_View = view;
            clone.gameObject.SetActive(true);
            // Placed beside the template, then localScale is reset to one, since SetParent keeps
            // world scale by default.
            clone.m_RectTransform.SetParent(m_RectTransform.parent);
            clone.m_RectTransform.localScale = Vector3.one;
            clone.name = view.name;
            return clone;
        }
    }
}
