using UnityEngine;
using UnityEngine.UI;

namespace VELNELIA.VALDEZO.UI
{
    /// <summary>
    /// Display-only copy of an apartment-type button for the remote panel.
    /// </summary>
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
        /// The copy starts off, is sized to its text plus 100 units, and sits beside this prefab
        /// under the same parent.
        /// </summary>
        public NUIRemoteRoomTypeButton Clone(NUIRoomTypeButton rtb)
        {
            NUIRemoteRoomTypeButton rtb2 = Instantiate(this);

            rtb2.isOn = false;
            rtb2.m_Text.text = rtb.data.name;
            rtb2.m_LayoutElement.minWidth = rtb2.m_Text.preferredWidth + 100;
            // The separator line shows only on the last button.
            rtb2.m_Line.SetActive(rtb.isLast);
            rtb2.gameObject.SetActive(true);
            rtb2.m_RectTransform.SetParent(m_RectTransform.parent);
            rtb2.m_RectTransform.localScale = Vector3.one;
            rtb2.gameObject.name = rtb.name;

            return rtb2;
        }
    }
}
