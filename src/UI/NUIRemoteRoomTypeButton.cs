/*
 * A display-only copy of a room type button for the remote overlay, wrapping a toggle exposed
 * through isOn.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    public class NUIRemoteRoomTypeButton : MonoBehaviour
    {
        [SerializeField]
        private Toggle m_Toggle;
        [SerializeField]
        private LayoutElement m_LayoutElement;
        [SerializeField]
        private Text m_Text;
        [SerializeField]
        private GameObject m_Line;
        [SerializeField]
        private RectTransform m_RectTransform;

        public bool isOn
        {
            get { return m_Toggle.isOn; }
            set { m_Toggle.isOn = value; }
        }

        /// <summary>
        /// Copies this template and starts the copy off, labelled with the source data's name. Its
        /// minimum width is the text plus 100, so a text 60 wide gives 160. m_Line is shown only
        /// for the last button. The copy is placed beside the template at unit scale.
        /// </summary>
        public NUIRemoteRoomTypeButton Clone(NUIRoomTypeButton rtb)
        {
            NUIRemoteRoomTypeButton clone = Instantiate(this);

            clone.isOn = false;
            clone.m_Text.text = rtb.data.name;
            clone.m_LayoutElement.minWidth = clone.m_Text.preferredWidth + 100;
            clone.m_Line.SetActive(rtb.isLast);
            clone.gameObject.SetActive(true);
            clone.m_RectTransform.SetParent(m_RectTransform.parent);
            clone.m_RectTransform.localScale = Vector3.one;
            clone.gameObject.name = rtb.name;

            return clone;
        }
    }
}
