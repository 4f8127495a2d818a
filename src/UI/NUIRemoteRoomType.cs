/*
 * Mirrors the landscape room type list in the remote overlay. Awake hides the button template.
 * Init shows the panel when the first screen's room type button is clicked and hides it on the
 * second screen's back button. Each room type button the second screen creates after Init gets a
 * cloned remote button whose toggle follows it; buttons created before Init get none.
 */
using UnityEngine;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.UI
{
    public class NUIRemoteRoomType : MonoBehaviour
    {
        [SerializeField]
        private NUIRemoteRoomTypeButton m_ButtonPrefab;
        [SerializeField]
        private UIPlayTween m_PlayTween;

        void Awake()
        {
            m_ButtonPrefab.gameObject.SetActive(false);
        }

        public void Init()
        {
            Manager.nui.landscape.first.buttons.roomType.onClick.AddListener(() =>
            {
                m_PlayTween.Play(true);
            });
            Manager.nui.landscape.second.topbar.back.onClick.AddListener(() =>
            {
                m_PlayTween.Play(false);
            });
            Manager.nui.landscape.second.buttons.onCreateButton += delegate (NUIRoomTypeButton button)
            {
                NUIRemoteRoomTypeButton btn = m_ButtonPrefab.Clone(button);
                button.onValueChanged.AddListener(delegate (bool state)
                {
                    btn.isOn = state;
                });
            };
        }
    }
}
