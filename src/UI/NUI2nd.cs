/*
 * Groups the second-level panel's top bar, buttons and function area, and forwards Show and Active
 * to all three. Awake hides them, so the panel stays hidden until something calls Show(true), as
 * NUI1stButtons does for the room-type view.
 */
using VELNELIA.VALDEZO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI2nd : NUIBase
    {
        public NUI2ndTopbar topbar;
        public NUI2ndButtons buttons;
        public NUI2ndFunc func;

        void Awake()
        {
            Show(false);
        }

        public void Show(bool state)
        {
            buttons.Show(state);
            topbar.Show(state);
            func.Show(state);
        }

        public override void Active(bool state)
        {
            base.Active(state);
            topbar.Active(state);
            buttons.Active(state);
            func.Active(state);
        }
    }
}
