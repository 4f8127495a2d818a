/*
 * Drives the second layer's top bar, made up of a title sized to its text and a back button that
 * returns to the first layer. Back hides the second layer and shows the first. It also clears the
 * room-type choice, hides the room type and replays the default view.
 */
using UnityEngine;
using UnityEngine.UI;
using VELNELIA.VALDEZO;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI2ndTopbar : NUIBase
    {
        [SerializeField]
        private RectTransform m_TitleImage;
        [SerializeField]
        private Text m_TitleText;
        [SerializeField]
        private UIPlayTween m_TitlePlayTween;

        public Button back;

        #region ===================================== MONO函数 ======================================

        void Awake()
        {
            Show(false);

            back.onClick.AddListener(() =>
            {
                Manager.nui.landscape.second.Show(false);
                Manager.nui.landscape.first.Show(true);
                // Turning unactive on clears Manager.activeRoomTypeName through the listener in
                // NUI2ndButtons.
                Manager.nui.landscape.second.buttons.unactive.isOn = true;
                Manager.main.roomType.Show(false);
                Manager.main.defaultView.Play();
                Manager.nui.currentLayer = NUI.Layer.First;
            });
        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        public void Show(bool state)
        {
            back.gameObject.SetActive(state);
        }

        public void ShowTitle(bool state)
        {
            // The title text is refreshed only when showing, so a hide keeps the old text while
            // the tween plays out.
            if (state) SetTitle();
            m_TitlePlayTween.Play(state);
        }

        void SetTitle()
        {
            var info = Manager.activeRoomTypeData;

            m_TitleText.text = info.GetInfoString();
            // The background width is the text's preferred width plus 100. For example, a 120-wide
            // text gives 220.
            m_TitleImage.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_TitleText.preferredWidth + 100);
        }

        #endregion
    }
}
