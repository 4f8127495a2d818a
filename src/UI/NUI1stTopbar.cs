/*
 * Handles the first-level back button, which is hidden in remote mode. Pressing it re-issues the
 * Manager call for whichever of intro, supports or roads is on, defaulting to intro, and then
 * switches to portrait.
 */
using VELNELIA.VALDEZO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI1stTopbar : NUIBase
    {
        public Button back;

        public void Init()
        {
            back.gameObject.SetActive(Manager.startMode != StartMode.Remote);
            back.onClick.AddListener(BackEvent);
        }

        public void Show(bool state)
        {
            back.gameObject.SetActive(state && Manager.startMode != StartMode.Remote);
        }

        void BackEvent()
        {
            if (Manager.nui.landscape.first.buttons.intro.isOn)
            {
                Manager.CallIntro();
            }
            else if (Manager.nui.landscape.first.buttons.supports.isOn)
            {
                Manager.CallSupports();
            }
            else if (Manager.nui.landscape.first.buttons.roads.isOn)
            {
                Manager.CallRoads();
            }
            else
            {
                // With none of the three toggles on, intro is turned on first, which also runs its
                // handler through onValueChanged.
                Manager.nui.landscape.first.buttons.intro.isOn = true;
                Manager.CallIntro();
            }

            Manager.Portrait();
        }
    }
}
