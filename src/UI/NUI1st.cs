/*
 * Groups the first-level landscape panel: Show and Active forward to the top bar and buttons, Init
 * prepares only the top bar, and Awake activates everything on load.
 */
using VELNELIA.VALDEZO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI1st : NUIBase
    {
        public NUI1stTopbar topbar;
        public NUI1stButtons buttons;

        void Awake()
        {
            Active(true);
        }

        public void Init()
        {
            topbar.Init();
        }

        public void Show(bool state)
        {
            topbar.Show(state);
            buttons.Show(state);
        }

        public override void Active(bool state)
        {
            base.Active(state);
            topbar.Active(state);
            buttons.Active(state);
        }
    }
}
