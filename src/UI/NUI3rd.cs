/*
 * Groups the third layer's top bar, buttons and floor list, and forwards Show and Active to all
 * three so they change together. The layer starts hidden.
 */
using UnityEngine;

namespace VELNELIA.VALDEZO.UI
{
    public class NUI3rd : NUIBase
    {
        public NUI3rdTopbar topbar;
        public NUI3rdButtons buttons;
        public NUI3rdFloors floors;

        #region ===================================== MONO函数 ======================================

        void Awake()
        {
            Show(false);
        }

        #endregion

        #region ===================================== PUBLIC函数 ======================================

        public void Show(bool state)
        {
            topbar.Show(state);
            buttons.Show(state);
            floors.Show(state);
        }

        public override void Active(bool state)
        {
            // The base state is applied first, then each child in turn.
            base.Active(state);
            topbar.Active(state);
            buttons.Active(state);
            floors.Active(state);
        }

        #endregion
    }
}
